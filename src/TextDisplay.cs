/*
 * Sizes a text panel's RectTransform to fit the string in a child Text, using a fixed width per
 * character and fixed spacing between characters.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextDisplay : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update () 
    {

	}

    public void Resize()
    {
        Text text = GetComponentInChildren<Text>();

        if (text)
        {
            text.transform.localScale = new Vector3(1.1125f, 0.9544668f, 1f);

            float charWidth = 31f;
            // Width is 31 per character plus 25, plus 6.5 per gap: "ABC" gives 93 + 25 + 13 = 131,
            // and an empty string gives 25.
            float totalWidth = text.text.Length * charWidth;

            float letterSpacing = 6.5f;

            totalWidth += 25;

            if (text.text.Length > 1)
            {
                totalWidth += letterSpacing * (text.text.Length - 1);
            }

            text.GetComponent<RectTransform>().anchoredPosition = new Vector2(9.4f, -2.6f);

            GetComponent<RectTransform>().sizeDelta = new Vector2(totalWidth, 69);
        }
    }
}
