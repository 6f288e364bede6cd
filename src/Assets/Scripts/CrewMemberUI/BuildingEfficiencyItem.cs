/*
 * Fills one building efficiency row with a localized grade label, the percentage followed by a
 * percent sign, and an icon picked by letter grade from the serialized sprite list.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

public class BuildingEfficiencyItem : MonoBehaviour
{
    [SerializeField] private List<Sprite> efficiencyIcons;
    [SerializeField] private Image effectImage;
    [SerializeField] private Text effectNameText;
    [SerializeField] private Text effectPercentageText;

    public void ShowEffectInfo(int percentage, string grade)
    {
        effectNameText.text = string.Format(LocalizationManager.Localize("_Grade"), grade);
        effectPercentageText.text = string.Format("{0}%", percentage);

        // Grades E, D, C, B and A map to efficiencyIcons[0] through [4], so the list needs at
        // least five sprites. Any other grade string leaves whatever sprite the image already had.
        if (grade == "E")
        {
            effectImage.sprite = efficiencyIcons[0];
        }
        else if (grade == "D")
        {
            effectImage.sprite = efficiencyIcons[1];
        }
        else if (grade == "C")
        {
            effectImage.sprite = efficiencyIcons[2];
        }
        else if (grade == "B")
        {
            effectImage.sprite = efficiencyIcons[3];
        }
        else if (grade == "A")
        {
            effectImage.sprite = efficiencyIcons[4];
        }
    }
}
