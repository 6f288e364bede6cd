/*
 * Backs one vehicle button in a manufacturing menu. Clicks check the tech tree by vehicleID and
 * forward spawn or cancel requests to the manufacturing module of the building currently selected.
 * Hovering shows the submarine cost only when the associated sub-factory allows it.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

public class VehicleSelectionBehaviour : MonoBehaviour
{
    [SerializeField] private SubFactoryConstruction associatedSubFactory;

    [Header("Vehicle Name")] public string vehicleSelectionName;
    [Header("Vehicle Name Text Object")] public Text vehicleSelectionNameText; //hold text obj
    public int vehicleID;
   
    [Header("Vehicle Selection Highlight Object")]
    public GameObject buildingHighlightImageBackground; //hold ref to the background highlight objects

    [Header("Locked / Unlock")] public Image lockedOverlayImage; //object to activate locked overlay
    public VehicleSelectionUIState vehicleSelectionUIState;


    public void SetSpawnVehicle()
    {
        if (SceneReferenceController.SR.techTreeController.isVehicleUnlocked(vehicleID))
        {
            // The target building comes from whichever building the clickable-object menu
            // currently has selected, not from this button.
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentVehicleManufacturingBuilding
                .vehicleManufacturingModule.ClickSpawnDrone(vehicleID);
        }
        else
        {
            string alertMessage = LocalizationManager.Localize("_LockedItemText");
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(alertMessage,
                OutcomePanels.Invalid);
        }
    }

    public void CancelSpawnVehicle()
    {
        SceneReferenceController.SR.menuController.menuControllerClickableObject.currentVehicleManufacturingBuilding
            .vehicleManufacturingModule.CancelDroneProduction(vehicleID);
    }

    public void HoverFunctionality(bool activateHover)
    {
        if (activateHover == true)
        {
            // When the sub-factory cannot display cost, hovering shows nothing, but leaving still
            // hides the cost panel.
            if (!associatedSubFactory.canDisplayCost)
            {
                return;
            }
            
            // The cost is looked up by vehicleID; the name is only passed along for display.
            SceneReferenceController.SR.menuController.menuControllerBuilding.ShowSubmarineCost(vehicleID, vehicleSelectionName);

        }

        if (activateHover == false)
        {
            SceneReferenceController.SR.menuController.menuControllerBuilding.HideBuildingCost();
        }
    }
}
