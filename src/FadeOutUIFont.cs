/*
 * Fades a UI Text out each time it is enabled. The text stays fully opaque for delayTime seconds,
 * then its alpha falls linearly to zero, and the object then disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeOutUIFont : MonoBehaviour
{
    public float hideTime = 1;
    public float delayTime = 3.5f;

    float cTime = 0;
    Text myText;

	// Use this for initialization
	void Start ()
    {
        // hideTime becomes the end time: the defaults give 1 + 3.5 = 4.5, so the fade runs from
        // 3.5 to 4.5 seconds.
        hideTime += delayTime;
    }

    private void OnEnable()
    {
        cTime = 0;
        myText = GetComponent<Text>();
        myText.color = new Color(myText.color.r, myText.color.g, myText.color.b, 1);
    }

    // Update is called once per frame
    void Update ()
    {
        cTime += Time.deltaTime;

        if (cTime < delayTime)
            return;

        myText.color = new Color(myText.color.r, myText.color.g, myText.color.b, 1 - ((cTime - delayTime) / (hideTime - delayTime)));

        if(cTime >= hideTime)
        {
            gameObject.SetActive(false);
        }
	}

    private void OnDisable()
    {
        gameObject.SetActive(false);
    }
}
