/*
 * On gives a light background with dark text, and off swaps the two colours.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RepeatCloningButton : MonoBehaviour
{
    public Image background;
    public TMP_Text text;
    public Color light;
    public Color dark;

    public void SetState(bool on)
    {
        background.color = on ? light : dark;
        text.color = on ? dark : light;
    }
}
