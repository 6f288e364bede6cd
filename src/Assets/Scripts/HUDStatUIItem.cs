/*
 * Drives one HUD resource or stat readout. It writes a number into statText and picks its colour
 * from a threshold or from days-remaining figures read off scene managers. It also drives a
 * low-stock warning animation, a storage fill bar and a floating consumption number. Consumption
 * goes to the HUD menu controller through RequestFloatingNumber along with this item's id, while
 * the Activate, Update and Deactivate floating-number methods drive the floating child directly.
 * The ResourceType SetText overload also refreshes the storage bar; the other only compares
 * against lowThresold. Hovering shows or hides the tooltip found on this GameObject in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.SimpleLocalization;

public class HUDStatUIItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Sent as this item's identifier with every floating-number request.
    /// </summary>
    [SerializeField]
    public int id;
    public Text statText;
    public FloatingNumberUIItem floatingNumberUIItem;
    /// <summary>
    /// Values at or below this count as low in the threshold SetText overload. A deficit call
    /// overwrites it with 0, and it stays 0 for later calls.
    /// </summary>
    public int lowThresold;
    public bool isPercentage;

    /// <summary>
    /// Hashed once per instance so the Animator boolean is set by id rather than by string on every
    /// update.
    /// </summary>
    private int warningHash = Animator.StringToHash("Warning");

    [Header("Text Colours")]
    public Color normalColour;
    public Color lowAmountColour;

    public Gradient maxStorageGradientColor;

    public Image maxStorageGradientImage;

    public Material UIHighlightMaterial;
    public Material UIDefaultMaterial;

    public Animator stockpileLimitAnimator;
    public Animator lowWarningAnimator;

    private ToolTipModule toolTipModule;

    private void Start()
    {
        toolTipModule = GetComponent<ToolTipModule>();
    }

    public void RequestFloatingNumber(float amountConsumed)
    {
        // The zero check is on the float, so a value such as 0.4 passes here and is then sent as
        // 0. The int cast truncates toward zero: 2.7 becomes 2 and -2.7 becomes -2.
        if (amountConsumed == 0)
        { return; }
        SceneReferenceController.SR.menuController.menuControllerHUD.RequestFloatingNumber(id, (int)amountConsumed);
    }

    public void ActivateFloatingNumber(int amount)
    {
        // The text is written before the object is enabled, so the animation starts with the new
        // amount.
        floatingNumberUIItem.numberText.text = amount.ToString();
        floatingNumberUIItem.gameObject.SetActive(true);
        floatingNumberUIItem.animator.PlayAnim("floatingResourceConsumptionAnim");
    }

    public void UpdateFloatingNumber(int amount)
    {
        floatingNumberUIItem.numberText.text = amount.ToString();
    }

    public void DeactivateFloatingNumber()
    {
        floatingNumberUIItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Formats the number first, then chooses the colour or warning per resource type, and
    /// refreshes the storage bar last for every type.
    /// </summary>
    public void SetText(int newValue, ResourceType resourceType)
    {
        if (isPercentage)
            statText.text = $"{newValue}%";
        else
            statText.text = newValue.ToString();
        if (resourceType == ResourceType.LowQualityFood)
        {
            // Days remaining are recalculated before being read, so the check below uses current
            // stock. At one day or fewer the text turns lowAmountColour.
            SceneReferenceController.SR.productionManager.CalculateFoodDaysRemaining();
            if (SceneReferenceController.SR.productionManager.FoodDaysRemaining <= 1)
            {
                statText.color = lowAmountColour;
            }
            else
            {
                statText.color = normalColour;
            }
        }
        else
        if (resourceType == ResourceType.Coal)
        {
            int coalDaysRemaining = SceneReferenceController.SR.powerPriorityManager.GetCoalDaysRemaining();
            // A result of -1 skips the whole block, leaving colour, warning animation and
            // emergency flags as they were.
            if (coalDaysRemaining != -1)
            {
                // Above five days, the warning is cleared, the colour reset and the FuelLow flag
                // removed. At five or fewer only the warning is raised, and the text colour is
                // left as it was. For example, 6 days clears the warning and 5 raises it.
                if (coalDaysRemaining > 5)
                {
                    lowWarningAnimator.SetBoolParam(warningHash, false);
                    statText.color = normalColour;
                    SceneReferenceController.SR.resourceController.RemoveEmergencyModeFlag(ResourceController.EmergencyModeFlags.FuelLow);
                }
                else
                    lowWarningAnimator.SetBoolParam(warningHash, true);
            }
        }
        else
        if (resourceType == ResourceType.Oil)
        {
            // Same rules as coal: -1 is ignored, more than five days clears the warning and
            // removes FuelLow, and five or fewer raises the warning.
            int oilDaysRemaining = SceneReferenceController.SR.powerPriorityManager.GetOilDaysRemaining();
            if (oilDaysRemaining != -1)
            {
                if (oilDaysRemaining > 5)
                {
                    lowWarningAnimator.SetBoolParam(warningHash, false);
                    statText.color = normalColour;
                    SceneReferenceController.SR.resourceController.RemoveEmergencyModeFlag(ResourceController.EmergencyModeFlags.FuelLow);
                }
                else
                    lowWarningAnimator.SetBoolParam(warningHash, true);
            }
        }
        else
        if (resourceType == ResourceType.Uranium)
        {
            int uraniumDaysRemaining = SceneReferenceController.SR.powerPriorityManager.GetUraniumDaysRemaining();
            if (uraniumDaysRemaining != -1)
            {
                // Same five-day boundary as coal and oil with the branches the other way round.
                // All three fuels clear the same FuelLow flag.
                if (uraniumDaysRemaining <= 5)
                {
                    lowWarningAnimator.SetBoolParam(warningHash, true);
                }
                else
                {
                    lowWarningAnimator.SetBoolParam(warningHash, false);
                    statText.color = normalColour;
                    SceneReferenceController.SR.resourceController.RemoveEmergencyModeFlag(ResourceController.EmergencyModeFlags.FuelLow);
                }
            }
        }
        else
            statText.color = normalColour;
        UpdateMaxStorageUI(resourceType);
    }

    /// <summary>
    /// The colour is decided from newValue even when newText replaces the displayed string.
    /// </summary>
    public void SetText(int newValue, bool isDeficit = false, string newText = null)
    {
        // This changes the field itself, so every later call on this item compares against 0 even
        // without isDeficit.
        if (isDeficit)
        { lowThresold = 0; }

        // Equal counts as low: with lowThresold 10, a value of 10 gets lowAmountColour and 11 gets
        // normalColour.
        if (newValue <= lowThresold)
        {
            statText.color = lowAmountColour;
        }
        else
        {
            statText.color = normalColour;
        }
        if (newText != null)
        {
            statText.text = newText;
        }
        else
        {
            if (isPercentage)
                statText.text = $"{newValue}%";
            else
                statText.text = newValue.ToString();
        }
    }

    public void UpdateMaxStorageUI(ResourceType resourceType)
    {
        // The ratio is this resource's current amount over its maximum storage, both read from
        // ResourceController arrays indexed by the enum's integer value.
        float fillAmount = SceneReferenceController.SR.resourceController.allResources[(int)resourceType] / SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)resourceType];
        // A negative ratio leaves the bar's colour and fill untouched.
        if (fillAmount >= 0)
        {
            maxStorageGradientImage.color = maxStorageGradientColor.Evaluate(fillAmount);
            maxStorageGradientImage.fillAmount = fillAmount;
        }
    }

    public void SetPopulationText(int unemployedCrew, int totalCrew)
    {
        // For example, 3 unemployed out of 25 shows "3/25" in normalColour, because 25 is above
        // the limit of 20. A total of 20 or less uses lowAmountColour.
        statText.text = string.Format("{0}/{1}", unemployedCrew.ToString(), totalCrew.ToString());
        // This local limit is separate from the lowThresold field and ignores it.
        int lowThreshold = 20;
        if (totalCrew <= lowThreshold)
        {
            statText.color = lowAmountColour;
        }
        else
        {
            statText.color = normalColour;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        toolTipModule.ActivateToolTip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        toolTipModule.DeactivateToolTip();
    }
}
