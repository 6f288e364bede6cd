/*
 * Draws one building function row. The description and the raw amount string are shown first. Then
 * the function type picks the background colour, the icon sprite, the icon tint and the text
 * colour. AirQuality switches to red tones when its parsed amount is not positive. Positive power
 * and oxygen amounts are then rescaled by upgrade, research and scenario multipliers. Any positive
 * amount gains a leading plus, and percentage items get a trailing percent sign.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This is similiar to the task entity type. Essentially we require a buildingfunctionitem to populate the building function items.
/// Basically a struct wrapper.
/// </summary>
public class BuildingFunctionUIItem : MonoBehaviour
{
    public Image background;
    public Image icon;

    public TextMeshProUGUI effectText;
    public TextMeshProUGUI effectAmount;

    private UIStyle style;

    public void SetUpBuildingFunctionUIITem(BuildingFunctionItem buildingFunctionItem, BuildingModule module)
    {
        // The style is cached before the colour and sprite switches below read from it.
        style = UIStyle.Instance;

        //Set the details
        effectText.text = buildingFunctionItem.description;
        // The amount stays 0 when parsing is skipped or fails, which sends AirQuality to its red
        // colours and skips the positive-amount block.
        int amount = 0;

        // Extract number unless this is a produced resource
        if (buildingFunctionItem.buildingFunctionType != BuildingFunctionType.Resource || module.productionModule == null)
        {
            // Resource rows on a module with a production module skip parsing and keep an amount
            // of 0. All other rows parse the amount string; TryParse leaves 0 for text such as
            // "x2".
            int.TryParse(buildingFunctionItem.amount, out amount);
        }

        // An empty amount string hides the amount text; otherwise the raw string is shown until
        // the scaling below replaces it.
        if (buildingFunctionItem.amount != "")
        {
            effectAmount.gameObject.SetActive(true);
            effectAmount.text = buildingFunctionItem.amount.ToString();
        }
        else
        {
            effectAmount.gameObject.SetActive(false);
        }

        //Colour It
        background.color = buildingFunctionItem.buildingFunctionType switch
        {
            BuildingFunctionType.AirQuality         => amount > 0 ? style.GetColour(UIColours.Blue) : style.GetColour(UIColours.DarkRed),
            BuildingFunctionType.CrewHousing        => style.GetColour(UIColours.Green),
            BuildingFunctionType.GeneralAbility     => style.GetColour(UIColours.Grey),
            BuildingFunctionType.OxygenOutput       => style.GetColour(UIColours.Blue),
            BuildingFunctionType.PowerOutput        => style.GetColour(UIColours.PowerYellow),
            BuildingFunctionType.ResearchData       => style.GetColour(UIColours.Grey),
            BuildingFunctionType.Resource           => style.GetColour(UIColours.ResourceOrange),
            BuildingFunctionType.AttachmentFunctions => style.GetColour(UIColours.Grey),
            BuildingFunctionType.Submarines         => style.GetColour(UIColours.Grey),
            BuildingFunctionType.Prison             => style.GetColour(UIColours.Grey),
            _                                       => style.GetColour(UIColours.Green)
        };

        //Sprite Icon
        icon.sprite = buildingFunctionItem.buildingFunctionType == BuildingFunctionType.Resource         
            ? SceneReferenceController.SR.prefabManager.GetResourceSprite(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(buildingFunctionItem.resourceType)) 
            : buildingFunctionItem.buildingFunctionType == BuildingFunctionType.AirQuality                  
                ? style.GetSprite(UISprites.Air) : buildingFunctionItem.buildingFunctionType == BuildingFunctionType.Submarines 
                    ? style.GetSprite(UISprites.SubCommand) : SceneReferenceController.SR.prefabManager.GetBuildingSprite(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(module.buildingType));

        // Icons on grey backgrounds are tinted DAFFEA. AirQuality turns red when its amount is not
        // positive, and every other type is black.
        icon.color = buildingFunctionItem.buildingFunctionType switch
        {
            BuildingFunctionType.ResearchData       => style.GetColour(UIColours.DAFFEA),
            BuildingFunctionType.GeneralAbility     => style.GetColour(UIColours.DAFFEA),
            BuildingFunctionType.AttachmentFunctions => style.GetColour(UIColours.DAFFEA),
            BuildingFunctionType.Submarines => style.GetColour(UIColours.DAFFEA),
            BuildingFunctionType.AirQuality         => amount > 0 ? style.GetColour(UIColours.Black) : style.GetColour(UIColours.Red),
            _                                       => style.GetColour(UIColours.Black)
        };

        // The chained assignment gives the description and the amount the same colour.
        effectText.color = effectAmount.color = buildingFunctionItem.buildingFunctionType switch
        {
            BuildingFunctionType.AirQuality     => amount > 0 ? style.GetColour(UIColours.Black) : style.GetColour(UIColours.Red),
            BuildingFunctionType.PowerOutput    => style.GetColour(UIColours.Black),
            BuildingFunctionType.OxygenOutput   => style.GetColour(UIColours.Black),
            BuildingFunctionType.CrewHousing    => style.GetColour(UIColours.Black),
            BuildingFunctionType.Resource       => style.GetColour(UIColours.Black),
            _                                   => style.GetColour(UIColours.DAFFEA)
        };

        // Only positive amounts get scaled and prefixed. A power output of 10 with multipliers of
        // 1.5, 1.2 and 1 gives (int)18, which is shown as "+18".
        if (amount > 0)
        {
            float lengthOfDay = SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds;

            switch (buildingFunctionItem.buildingFunctionType)
            {
                case BuildingFunctionType.PowerOutput:
                    // The product of the upgrade, research and scenario multipliers is truncated
                    // to an int before display.
                    amount = (int)(amount * SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(module.buildingType).PowerGeneratorUpgrades.maxPowerOutputMult * SceneReferenceController.SR.researchManager.powerMultiplier * Game.current.scenarioSettings.powerOutputMult);
                    effectAmount.text = amount.ToString();
                    break;
                case BuildingFunctionType.OxygenOutput:
                    // The result is truncated to an int, so 7 × 1.5 × 1 = 10.5 is shown as 10.
                    amount = (int)((int)((amount * SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(module.buildingType).oxygenGeneratorUpgrades.oxygenOutputMult) * (Game.current.scenarioSettings.oxygenOxygenMult)));
                    effectAmount.text = amount.ToString();
                    break;
                case BuildingFunctionType.Resource:
                    if (module.productionModule == null) break;
                    float baseProductionTime = module.productionModule.BaseProductionTime;
                    effectAmount.text = string.Format("+{0} per day", module.productionModule.productionRate * (lengthOfDay / baseProductionTime));
                    break;
                case BuildingFunctionType.GeneralAbility:
                    break;
                case BuildingFunctionType.AttachmentFunctions:
                    break;
                case BuildingFunctionType.Submarines:
                    break;
                case BuildingFunctionType.Prison:
                    break;
            }
            // The plus is added for every positive type, including those whose case does nothing,
            // so GeneralAbility 5 reads "+5".
            effectAmount.text = "+" + effectAmount.text;
        }

        // The percent sign goes after any plus sign, giving "+12%", and is added whatever the
        // amount's sign.
        if (buildingFunctionItem.isPercentage)
            effectAmount.text += "%";
    }
}
