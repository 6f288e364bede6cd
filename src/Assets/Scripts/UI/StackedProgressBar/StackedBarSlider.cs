/*
 * Tints one stacked-bar segment and gives its background the same hue at the fixed BGAlpha, and
 * sets the segment's tooltip header.
 */
using UnityEngine;
using UnityEngine.UI;

public class StackedBarSlider : MonoBehaviour
{
    public Slider slider;
    public Image image;
    public Image bg;
    public ToolTipModule toolTipModule;
    private const float BGAlpha = 0.1764706f;
    public void SetColor(Color color)
    {
        image.color = color;
        bg.color = new Color(color.r, color.g, color.b, BGAlpha);
    }

    public void SetTooltip(string text)
    {
        toolTipModule.tooltipHeader = text;
    }
}
