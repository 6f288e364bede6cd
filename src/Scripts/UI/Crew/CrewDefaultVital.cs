/*
 * Holds the image, texts, slider and integer minimum and maximum for showing one crew vital.
 */
using Assets.SimpleLocalization;
using PrimeTween;
using UnityEngine;
using UnityEngine.UI;

public class CrewDefaultVital : MonoBehaviour
{
    public Image vitalImage;
    public Text vitalNameText;
    public Text vitalCurrentAmountText;
    public Slider vitalSlider;
    public int vitalMinAmount;
    public int vitalMaxAmount;
}
