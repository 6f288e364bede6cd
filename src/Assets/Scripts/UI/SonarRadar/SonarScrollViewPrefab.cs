/*
 * Holds the icon and text references for one resource row; only the icon is set here, through
 * SetResourceImage, and callers fill the text fields directly.
 */
using SubnauticaRadar;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

public class SonarScrollViewPrefab : MonoBehaviour
{
    public List<Sprite> resourceSprites;

    public Image resourceImage;
    public Text resourceNameText;
    public Text resourceRarityText;
    public Text resourceAmountText;

    public void SetResourceImage(Sprite currentResourceSprite)
    {
        resourceImage.sprite = currentResourceSprite;
    }
}
