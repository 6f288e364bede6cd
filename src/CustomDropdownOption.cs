/*
 * Holds one dropdown row's images and texts; CustomDropdown collects one per created item and
 * colours its rarity, name and amount backgrounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomDropdownOption : MonoBehaviour
{
    public Image rarity_BG;
    public Text amountText;
    public Image name_BG;
    public Image amount_BG;
    public Image targetRarity_BG;
    public Image targetSprite;

    public Text baitAmountText;
    public Image baitRaritySprite;
    public Image baitRarityBG;
    public Image crewTypeSprite;
    public Text potentyPercentText;
    public Text usesText;
    public Text mutationPerccentText;
}
