/*
 * Drives the player cat: taps make it jump, and its collisions decide whether a sliding bread is
 * caught, scored or ends the game. Landing airborne on a bread's Top collider moves that bread
 * into the stack, pauses its slide and raises the camera. A bread resting exactly at x = 0 counts
 * as a perfect catch and grows a bonus streak, and a Left or Right hit pushes the cat off and
 * reports game over to the manager once. The jump input and the collision handler share the
 * isGround state. The code assumes this child order under playerTr: idle sprite, jump sprite,
 * accessory container, and a child shown after a side hit.
 */
using UnityEngine;
using UnityEngine.UI;

public class CatManager : MonoBehaviour
{
    public SaveLoad saveLoad;
	public BakingCatManager _bcM;

	public GameObject bonusScoreObj;
    public GameObject landingEffect;
    public GameObject bonusEffect;

    public AudioSource jumpSound;
    public AudioSource scoreSound;
    public AudioSource[] bonusSound;

    public Image accCatImg;
    public Text scoreText;
    public Transform playerTr;
    public SpriteRenderer shareSpR;
    public Transform shareAccTr;

    public Transform breadStackDid;

    public Sprite[] playerIdleSpArray;
    public Sprite[] playerJumpSpArray;

    public int score = 0;

    /// <summary>
    /// Cached in Start, and InitScene and RevivePlayer use it, so neither may run before Start.
    /// </summary>
    Rigidbody2D myRig;

    bool gameOverFlag = false;
    bool playState = false;
    /// <summary>
    /// Count of perfect catches in a row, capped at 4. Each scored bread adds 1 + this value.
    /// </summary>
    int stackCnt;
    /// <summary>
    /// Index into bonusSound for the next perfect catch, capped at its last element.
    /// </summary>
    int soundCnt;

    /// <summary>
    /// True while standing. A jump clears it, and only a landing made while it is false scores.
    /// </summary>
    bool isGround = true;

    public bool pauseFlag;
    /// <summary>
    /// Root of the bread last landed on, whose iTween slide is paused. A side hit resumes it.
    /// </summary>
    GameObject currentCollision;

    // Start is called before the first frame update
    void Start()
    {
        myRig = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (!playState || pauseFlag)
                return;


            // Taps in the top 17% of the screen are ignored.
            if (Input.mousePosition.y > Screen.height * 0.83f)
                return;

            // The grounded check blocks a second jump in mid-air, and OnCollisionEnter2D sets
            // isGround back on landing.
            if (isGround && !gameOverFlag)
            {
                SetJumpMotion();
                myRig.AddForce(new Vector2(0, 3553));
            }
        }
    }

    /// <summary>
    /// Returns the cat and stack to the start state. The stacked breads are destroyed, the body is
    /// upright with rotation frozen and gravity 3, score and streaks are zero, and jumping stays
    /// off until PlayGame.
    /// </summary>
    public void InitScene()
    {
        for (int i = 0; i < breadStackDid.childCount; i++)
        {
            Destroy(breadStackDid.GetChild(i).gameObject);
        }
        transform.position = new Vector3(0, -0.98f, 0);
        playState = false;
        gameOverFlag = false;
        transform.eulerAngles = Vector3.zero;
        myRig.velocity = Vector2.zero;
        myRig.freezeRotation = true;
        score = 0;
        stackCnt = 0;
        soundCnt = 0;
        scoreText.text = score.ToString();
        SetIdleMotion();
        playerTr.GetChild(3).gameObject.SetActive(false);
        myRig.gravityScale = 3;
    }

    /// <summary>
    /// Stores the chosen character index, then shows its idle and jump sprites on the player, the
    /// accessory preview image and the share sprite. The index must be valid for both sprite
    /// arrays.
    /// </summary>
    public void SetPlayer(int playerNum)
    {
        saveLoad.currentPlayer = playerNum;
        playerTr.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = playerIdleSpArray[saveLoad.currentPlayer];
        playerTr.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = playerJumpSpArray[saveLoad.currentPlayer];

        accCatImg.sprite = playerIdleSpArray[saveLoad.currentPlayer];

        shareSpR.sprite = playerIdleSpArray[saveLoad.currentPlayer];
    }

    /// <summary>
    /// Reapplies the sprites for the index already held in saveLoad.
    /// </summary>
    public void SetPlayer()
    {
        playerTr.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = playerIdleSpArray[saveLoad.currentPlayer];
        playerTr.GetChild(1).GetChild(0).GetComponent<SpriteRenderer>().sprite = playerJumpSpArray[saveLoad.currentPlayer];

        accCatImg.sprite = playerIdleSpArray[saveLoad.currentPlayer];

        shareSpR.sprite = playerIdleSpArray[saveLoad.currentPlayer];
    }

    /// <summary>
    /// Stores and saves the chosen accessory, then turns on only that index under the player, the
    /// preview image and the share transform. The loop length comes from the player's accessory
    /// container, so the other two need at least as many children. An index past the count leaves
    /// every accessory hidden.
    /// </summary>
    public void SetAcc(int accNum)
    {
        saveLoad.currentAcc = accNum;
        saveLoad.Save();

        for(int i = 0; i< playerTr.GetChild(2).childCount; i++)
        {
            if(i == saveLoad.currentAcc)
            {
                playerTr.GetChild(2).GetChild(i).gameObject.SetActive(true);
                accCatImg.transform.GetChild(i).gameObject.SetActive(true);
                shareAccTr.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                playerTr.GetChild(2).GetChild(i).gameObject.SetActive(false);
                accCatImg.transform.GetChild(i).gameObject.SetActive(false);
                shareAccTr.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Does the same as SetAcc(int), without changing or saving the stored index.
    /// </summary>
    public void SetAcc()
    {
        for (int i = 0; i < playerTr.GetChild(2).childCount; i++)
        {
            if (i == saveLoad.currentAcc)
            {
                playerTr.GetChild(2).GetChild(i).gameObject.SetActive(true);
                accCatImg.transform.GetChild(i).gameObject.SetActive(true);
                shareAccTr.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                playerTr.GetChild(2).GetChild(i).gameObject.SetActive(false);
                accCatImg.transform.GetChild(i).gameObject.SetActive(false);
                shareAccTr.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    public void SetJumpMotion()
    {
        if(saveLoad.soundOn)
            jumpSound.Play();

        isGround = false;
        playerTr.GetChild(0).gameObject.SetActive(false);
        playerTr.GetChild(1).gameObject.SetActive(true);
    }

    public void SetIdleMotion()
    {
        isGround = true;
        playerTr.GetChild(0).gameObject.SetActive(true);
        playerTr.GetChild(1).gameObject.SetActive(false);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // A Left or Right hit ends the run. The cat is pushed toward that side, rotation is
        // unfrozen and gravity is cut to 0.05 so it drifts away slowly, and the last paused bread
        // resumes its slide.
        if (collision.gameObject.tag == "Left" || collision.gameObject.tag == "Right")
        {
            if (collision.gameObject.tag == "Left")
                myRig.AddForce(new Vector2(-3553, 0));
            else
                myRig.AddForce(new Vector2(3553, 0));

            GameOver();

            myRig.freezeRotation = false;
            myRig.gravityScale = 0.05f;

            playerTr.GetChild(3).gameObject.SetActive(true);

            iTween.Resume(currentCollision);
        }
        else if(collision.gameObject.tag == "Untagged")
        {
            // Landing on any untagged collider, including tops already scored, only ends the jump
            // and gives no points.
            if (!isGround)
            {
                landingEffect.SetActive(false);
                landingEffect.SetActive(true);
                collision.gameObject.tag = "Untagged";
                SetIdleMotion();
            }
        }
        else if(collision.gameObject.tag == "Top")
        {
            if (gameOverFlag)
                return;

            // Only an airborne landing scores. A grounded contact skips straight to the pause and
            // camera steps below.
            if (!isGround)
            {
                // Puts the bread root (the collider's parent) under the stack so InitScene and
                // BlingStackBread find it. Retagging keeps the same top from scoring twice.
                collision.transform.parent.parent = breadStackDid;
                collision.gameObject.tag = "Untagged";
                SetIdleMotion();

                // An exact x of 0 means the bread had already finished its slide to the centre
                // when the cat landed.
                if (collision.transform.position.x == 0f)
                {
                    bonusEffect.SetActive(false);
                    bonusEffect.SetActive(true);

                    BlingStackBread();

                    if (saveLoad.soundOn)
                    {
                        //기본 소리
                        bonusSound[soundCnt].Play();
                    }

                    // In a run of perfect catches the score adds 2, 3, 4, 5 and then 5 each time.
                    // Any other landing resets the run so it adds 1.
                    if (stackCnt < 4)
                        ++stackCnt;

                    if (soundCnt < bonusSound.Length - 1)
                        ++soundCnt;

                    // Switching it off and then on re-enables the popup even while it is still
                    // showing, so any OnEnable on it runs again.
                    if (bonusScoreObj.activeSelf)
                    {
                        bonusScoreObj.SetActive(false);
                    }

                    bonusScoreObj.SetActive(true);

                    // Shows the same 1 + stackCnt that is added to the score below.
                    bonusScoreObj.GetComponent<BonusScore>().SetScore(stackCnt + 1);
                }
                else
                {
                    if (saveLoad.soundOn)
                        scoreSound.Play();

                    stackCnt = 0;
                    soundCnt = 0;

                    landingEffect.SetActive(false);
                    landingEffect.SetActive(true);
                }

                score += (1 + stackCnt); //스택카운트를 올리고 연속점수 올리면서 1 < 1+1(2) < 1+2(3) ....

                scoreText.text = score.ToString();

				// Coins earned match the points for this landing.
				_bcM.CoinUp(1 + stackCnt);
            }


            // Runs for every Top contact while the game is not over, airborne or not. The bread
            // stops sliding, and the camera rises to the bread's height if the bread is above it.
            currentCollision = collision.transform.parent.gameObject;

            iTween.Pause(currentCollision);

            if (Camera.main.transform.position.y < collision.transform.parent.transform.position.y)
            {
                iTween.MoveTo(Camera.main.gameObject, iTween.Hash("y", collision.transform.parent.transform.position.y, "time" , 0.5f));
            }
        }
    }

    void BlingStackBread()
    {
        // Plays the Animation on the top ten stacked breads, or on all of them if there are fewer.
        // With 25 children, i runs from 24 down to 15; with 3, from 2 down to 0. Each stacked
        // bread needs an Animation component.
        for (int i = breadStackDid.childCount - 1; i >= Mathf.Clamp(breadStackDid.childCount - 10, 0, breadStackDid.childCount - 1); i--)
        {
            breadStackDid.GetChild(i).GetComponent<Animation>().Play();
        }
    }

    /// <summary>
    /// Reports game over to the manager only once per run. InitScene and RevivePlayer clear the
    /// flag.
    /// </summary>
    void GameOver()
    {
        if (!gameOverFlag)
        {
            gameOverFlag = true;
            _bcM.GameOver();
        }
    }

    public void PlayGame()
    {
        playState = true;
    }

    /// <summary>
    /// Drops the cat from 5.3 above the camera centre in the jump pose with isGround false, so its
    /// next Top landing scores. Physics and game-over state are reset, and playState is left as it
    /// was.
    /// </summary>
    public void RevivePlayer()
    {
        transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + 5.3f, transform.position.z);
        transform.eulerAngles = Vector3.zero;
        myRig.velocity = Vector2.zero;
        myRig.freezeRotation = true;
        myRig.gravityScale = 3;
        isGround = false;
        playerTr.GetChild(0).gameObject.SetActive(false);
        playerTr.GetChild(1).gameObject.SetActive(true);
        playerTr.GetChild(3).gameObject.SetActive(false);
        gameOverFlag = false;
    }
}
