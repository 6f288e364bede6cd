/*
 * Holds Inspector-set image and TextMeshPro references for one tooltip info row; it has no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToolTipInfoUIItem : MonoBehaviour
{

    public Image image;
    public TextMeshProUGUI infoText;
    public TextMeshProUGUI infoAmount;

    public Image[] toolTipItemImageItem;
    public TextMeshProUGUI[] toolTipTextItem;
}
