/*
 * Spawns a random bread on a timer while play is on, puts it at the left or right edge one step
 * above the last one, and slides it to x = 0 with iTween. The slide time and the wait before the
 * next bread are rolled again for each bread, and InitScene clears the stack and spawn heights.
 */
using System;
using UnityEngine;

public class BreadManager : MonoBehaviour
{
    public GameObject[] breadPrefabs;
    public Transform breadStackTr;

    bool playState = false;
    private float cTime = 0;
    private float tTime = 0.89f;
    private int breadCnt;
    private float bspeed = 0;

    public float makingYPos = -1f;
    public float makingZPos = 8;
    public Vector3 makingPos = new Vector3(10, 0, 8);

    void Start()
    {
    }

    void Update()
    {
        if(playState)
        {
            cTime += Time.deltaTime;

            if(cTime > tTime)
            {
                cTime = 0;
                GameObject BI = (GameObject)Instantiate(breadPrefabs[UnityEngine.Random.Range(0, breadPrefabs.Length)]);
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    makingPos.x = -10;
                else
                    makingPos.x = 10;
                makingPos.y = makingYPos;
                makingPos.z = makingZPos;
                BI.transform.position = makingPos;
                makingYPos += 1.5f;
                makingZPos -= 0.01f; //빵 쌓이면서 코의 사이즈가 커지므로 빵생상의 y값만 바궈주면 빵 쌓일때 정각을 이루지 못하고, Angular Drag를 엄청 높히고 낮추고 하면 짜증난다 - > z값을 조금씩 멀게 해줌으로써 뎁스를 조금씩 줄이고 Angular Drag로 최대한 빨리 회전 멈추게 해서 해결
                BI.transform.parent = breadStackTr;

                // Slide time is a roll from 1 to 1.8, minus 0.005 per bread (clamped to
                // 0.005–0.5), then kept within 0.89–2. At 40 breads, a roll of 1.3 gives 1.3 − 0.2
                // = 1.1 seconds.
                bspeed = Mathf.Clamp(UnityEngine.Random.Range(1f, 1.8f) - Mathf.Clamp(breadCnt * 0.005f, 0.005f, 0.5f), 0.89f, 2f);

                if(tTime < 0.5f && bspeed < 1f)
                {
                    bspeed += 0.35f;
                }

                iTween.MoveTo(BI, iTween.Hash("x", 0f, "easetype", iTween.EaseType.linear, "time", bspeed));
                // The next spawn waits for the slide time plus −0.25 to 0.5 seconds.
                tTime = bspeed + UnityEngine.Random.Range(-0.25f, 0.5f);
                ++breadCnt;
            }
        } 
    }

    public void InitScene()
    {
        for (int i = 0; i < breadStackTr.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed while this
            // loop runs.
            Destroy(breadStackTr.GetChild(i).gameObject);
        }

        makingYPos = -1f;
        makingZPos = 8;

        cTime = 0;
        breadCnt = 0;
    }

    public void CreateBread()
    {
        if(playState)
        {
            
        }
    }

    public void PlayGame()
    {
        playState = true;
    }

    public void ReviveGame()
    {
		cTime = 0;
		tTime = 2.3f;
        playState = true;
    }

    public void GameOver()
    {
        playState = false;
    }
}
