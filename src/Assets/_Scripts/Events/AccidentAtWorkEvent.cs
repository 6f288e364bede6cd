/*
 * An emergent event that wrecks one building of a chosen kind and incapacitates everyone working
 * in it. EventSpecificConditionsMet picks the weakest eligible building and stores it in
 * associatedBuilding, which ActivateEvent then reads, so the check must run first. Candidates come
 * from three filters that differ only in which generator or research module a building must have.
 */
using System.Collections.Generic;
using System.Linq;

public class AccidentAtWorkEvent : EmergentEvent
{
    [UnityEngine.Header("Event Specific Properties")]
    public int numberOfBuildingsAffected;
    public MalfunctionBuildingType malfunctionBuildingType = MalfunctionBuildingType.PowerGen;

    public override bool EventSpecificConditionsMet()
    {
        // The event is refused outright when the base has two or fewer building modules.
        if (SceneReferenceController.SR.buildingManager.buildingModules.Count <= 2) return false;
        List<BuildingModule> possibleBuildings = new List<BuildingModule>();
        // A type value outside these three cases leaves the list empty, so the count check below
        // returns false.
        switch (malfunctionBuildingType)
        {
            case MalfunctionBuildingType.PowerGen:
                possibleBuildings = ReturnPowerGens();
                break;
            case MalfunctionBuildingType.OxygenGen:
                possibleBuildings = ReturnOxygenGens();
                break;
            case MalfunctionBuildingType.ResearchLab:
                possibleBuildings = ReturnResearchLabs();
                break;

        }
        if (possibleBuildings.Count <= 0) return false;
        // OrderBy sorts ascending by efficiency score and keeps list order for ties; for example,
        // scores 40, 25, 25 select the first building scored 25.
        List<BuildingModule> targetBuilding = possibleBuildings.OrderBy(x => x.buildingEfficiencyScore).ToList();

        if (targetBuilding.Count == 0) return false;

        associatedBuilding = targetBuilding[0];

        return true;
    }

    public override void ActivateEvent()
    {
        BuildingModule tempBuildingModule = associatedBuilding;

        // Integrity drops to zero before the crew is harmed.
        tempBuildingModule.BuildingIntegrity = 0;

        for (int i = 0; i < tempBuildingModule.buildingRoles.Count; i++)
        {

            if (tempBuildingModule.buildingRoles[i].crewMemberInRole != null)
            {
                tempBuildingModule.buildingRoles[i].crewMemberInRole.vitalValues.TryGetValue(CrewVitalEnum.Health, out VitalInstance health);
                // Health is set one below the incapacitation threshold, so a threshold of 20
                // leaves each crew member in a role at 19.
                health.currentValue = SceneReferenceController.SR.crewManager.crewIncapacitatedHealthThreshold - 1;
            }
        }

        // Finishes the event straight after its effects are applied.
        EventComplete();
    }


    public List<BuildingModule> ReturnPowerGens()
    {
        // A building qualifies only if it is not the central hub, has normal integrity, is fully
        // functional and scores under 100 on efficiency.
        return SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType != BuildingTypesEnum.CentralHub && x.powerGeneratorModule != null && x.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Normal && x.buildingEfficiencyScore < 100 && x.FullyFunctional).ToList();
    }


    public List<BuildingModule> ReturnOxygenGens()
    {
        return SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType != BuildingTypesEnum.CentralHub && x.oxygenGeneratorModule != null && x.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Normal && x.buildingEfficiencyScore < 100 && x.FullyFunctional).ToList();
    }


    public List<BuildingModule> ReturnResearchLabs()
    {
        return SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType != BuildingTypesEnum.CentralHub && x.researchModule != null && x.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Normal && x.buildingEfficiencyScore < 100 && x.FullyFunctional).ToList();
    }

    public enum MalfunctionBuildingType
    {
        PowerGen,
        OxygenGen,
        ResearchLab
    }
}
