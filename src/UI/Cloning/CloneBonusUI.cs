/*
 * Shows one clone bonus value, taking its colours, icon, text format and tooltip from the shared
 * settings asset for its bonus type. Start applies the serialized type, SetType switches to
 * another type, and SetBonusValue writes the number. For a zero, negative or None-typed value it
 * falls back to the None look and a dash.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CloneBonusUI : MonoBehaviour
{
    [SerializeField]
    private CloneBonusSettings settings;
    
    [SerializeField]
    private CloneBonusSettings.BonusType type;

    [SerializeField]
    private Text valueText;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Image frameImage;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private ToolTipModule toolTipModule;
    
    public string slotLocalisedId;
    
    private string format;

    private void Start()
    {
        ApplySettings(type);
    }

    /// <summary>
    /// The parameter hides the field, so the Slots font size of 11 follows the type passed in; the
    /// None fallback gets 14.
    /// </summary>
    private void ApplySettings(CloneBonusSettings.BonusType type)
    {
        CloneBonusSettings.BonusSettings bonusSettings = settings.GetSetting(type);
        
        valueText.color = bonusSettings.Colour;
        backgroundImage.color = bonusSettings.Colour;
        frameImage.color = bonusSettings.Colour;
        iconImage.sprite = bonusSettings.Icon;
        iconImage.rectTransform.sizeDelta = new Vector2(bonusSettings.IconSize, bonusSettings.IconSize);
        format = bonusSettings.TextFormat;
        toolTipModule.tooltipHeader = bonusSettings.Tooltip;
        toolTipModule.tooltipBody = bonusSettings.Tooltip;
        valueText.fontSize = type == CloneBonusSettings.BonusType.Slots ? 11 : 14;
    }
    
    public void SetBonusValue(int value)
    {
        if (value > 0 && type != CloneBonusSettings.BonusType.None)
        {
            // Applied again because an earlier empty value may have switched the visuals to the
            // None settings.
            ApplySettings(type);

            if (type == CloneBonusSettings.BonusType.Slots)
            {
                // Slots text reads as, for example, +2 followed by the localised slot label; other
                // types use the cached format, so {0}% with 15 gives 15%.
                valueText.text = $"+{value} {LocalizationManager.Localize(slotLocalisedId)}";
            }
            else
            {
                valueText.text = string.Format(format, value);
            }
        }
        else
        {
            ApplySettings(CloneBonusSettings.BonusType.None);
            valueText.text = "-";
        }
    }

    public void SetType(CloneBonusSettings.BonusType bonusType)
    {
        type = bonusType;
        ApplySettings(type);
    }
}
