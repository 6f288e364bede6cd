/*
 * Positions one segment of a 0–100 stacked bar by its anchors and labels it, either with its width
 * as a percentage or with a given label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StackedBarInfo : MonoBehaviour
{
    public RectTransform ourTransform;
    public Image image;
    public TMP_Text text;

    public void SetValueAndColour(float min, float max, Color colour)
    {
        // Percentages become horizontal anchors: min 10 and max 30 give anchors 0.1 to 0.3 and the
        // text "20%".
        ourTransform.anchorMin = new Vector2(min / 100f, 0);
        ourTransform.anchorMax = new Vector2(max / 100f, 1);
        ourTransform.anchoredPosition = Vector2.zero;

        text.text = string.Format("{0}%", Mathf.RoundToInt(max - min));

        image.color = colour;
        text.color = colour;
    }
    public void SetLabel(string label)
    {
        text.text = label.ToUpper();
    }
}
