using UnityEngine;
using UnityEngine.UI;

public class ReviveManager : MonoBehaviour
{
    public BakingCatManager _srM;
    public Text timerText;
    public int timerNum;

    float currentTime;
    public float targetTime = 10f;

    float reviveSelectTime = 10;

    private void OnEnable()
    {
        targetTime = 6; //원래 10초 -> 1 사용에 의한 -4 초 = 6초
        timerNum = (int)targetTime;
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        targetTime -= Time.deltaTime;

        // The display drops one whole second each time targetTime passes below timerNum. 5.99
        // shows 5 and 0.99 shows 0. Once below zero with timerNum at 0, the result panel is shown.
        if(targetTime < timerNum)
        {
            if(timerNum <= 0)
            {
                _srM.showResultPanel();
                return;
            }

            timerNum = (int)targetTime;

            timerText.text = timerNum.ToString();
        }
    }
}
