using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SetVariableResources : MonoBehaviour
{
    [SerializeField]
    private ToolTipModule attachedToolTipModule;

    public Button minusButton;              //		Button used to break off varying materials
    public TMP_InputField resourceAmount;   //		Input field displaying how many materials are breaking off
    public Button plusButton;               //		Button used to break off materials

    public void ChangeResourceAmount(int amount)
    {
        // Text that does not parse counts as 0, so an empty field plus 5 gives "5".
        int.TryParse(resourceAmount.text, out int currentAmount);
        // The result is kept in the range 0 to 100. For example, 98 + 5 = 103 becomes 100, and 2 -
        // 5 = -3 becomes 0.
        resourceAmount.text = (currentAmount + amount).ToString();

        if (int.Parse(resourceAmount.text) < 0)
        {
            resourceAmount.text = 0.ToString();
        }
        else if (int.Parse(resourceAmount.text) > 100)
        {
            resourceAmount.text = 100.ToString();
        }
    }

    public void RDAmountAdjust(int amount)
    {
        // Same steps as ChangeResourceAmount, except the upper limit is 10000. For example, 9990 +
        // 50 becomes 10000.
        int.TryParse(resourceAmount.text, out int currentAmount);
        resourceAmount.text = (currentAmount + amount).ToString();

        if (int.Parse(resourceAmount.text) < 0)
        {
            resourceAmount.text = 0.ToString();
        }
        else if (int.Parse(resourceAmount.text) > 10000)
        {
            resourceAmount.text = 10000.ToString();
        }
    }

    /// <summary>
    /// The module is fetched before activation, so the manager shows this module's tooltip.
    /// </summary>
    public void ActivateToolTip()
    {
        // initialize tooltipmanager
        attachedToolTipModule.GetToolTipModule();

        // set current tooltip as this tooltip's one
        attachedToolTipModule.toolTipManager.ActivateToolTip(); // activate tooltip
    }

    public void DeactivateToolTip()
    {
        attachedToolTipModule.toolTipManager.DeactivateToolTip();
    }
}
