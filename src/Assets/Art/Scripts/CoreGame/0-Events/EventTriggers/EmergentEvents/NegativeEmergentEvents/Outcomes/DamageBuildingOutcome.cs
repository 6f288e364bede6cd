using Assets.SimpleLocalization;
using UnityEngine;

[CreateAssetMenu(fileName = "DamageBuildingOutcome", menuName = "ScriptableObjects/Events/Emergent_Events/Outcomes/DamageBuildingOutcome")]
public class DamageBuildingOutcome : EventOutcome
{
    [HideInInspector] public BuildingModule targetBuilding;

    public override void TriggerOutcome(string eventName)
    {
        // With no target this does nothing and leaves outcomeDescription unchanged.
        if (targetBuilding == null) { return; }

        targetBuilding.BuildingIntegrity = 0; // just killing the building causes a chain reaction to be started. No need to adjust everything manually yet.

        //descriptors
        string buildingName = $"{LocalizationManager.Localize(targetBuilding.objectName)} {SceneReferenceController.SR.buildingManager.GetBuildingNumber(targetBuilding)}";
        outcomeDescription = LocalizationManager.Localize("_DamagedBuildingReward", buildingName);
    }
}
