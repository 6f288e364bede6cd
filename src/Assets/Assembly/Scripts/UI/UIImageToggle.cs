/*
 * Swaps one Image between an on and an off sprite according to a boolean.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageToggle : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private Sprite on;
    [SerializeField] private Sprite off;

    public void SetValue(bool value)
    {
        image.sprite = value ? on : off;
    }
}
