/*
 * Fades a bonus score label's text and outline from full alpha to zero over tTime seconds after
 * enabling, then deactivates the object; OnEnable captures starting colours and resets the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusScore : MonoBehaviour
{
    private float cTime;
    private Text myText;
    private Outline myOutline;
    private Color txtColor;
    private Color olColor;
    public int bonusScore = 1;
    public float tTime = 1f;     //애니메이션 지속시간...
    
    void OnEnable()
    {
        myText = GetComponent<Text>();
        myOutline = GetComponent<Outline>();
        txtColor = myText.color;
        olColor = myOutline.effectColor;
        cTime = 0f;
    }

    public void SetScore(int m_score)
    {
        myText = GetComponent<Text>();
        myText.text = "+" + m_score.ToString() + " PURRFECT";
    }

    void Update()
    {
        cTime += Time.deltaTime;
        // Linear fade, e.g. tTime 1 and cTime 0.25 give alpha 0.75.
        txtColor.a = (tTime - cTime) / tTime;
        olColor.a = (tTime - cTime) / tTime;
        myText.color = txtColor;
        myOutline.effectColor = olColor;

        if (cTime > tTime)
        {
            gameObject.SetActive(false);
        }
    }
}
