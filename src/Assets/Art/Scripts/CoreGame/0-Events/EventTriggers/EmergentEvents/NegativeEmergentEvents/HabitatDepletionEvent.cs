/*
 * Emergent event eligible when any genome hunter or advanced fauna trap targets a habitat with a
 * population of zero or less. The first such building in buildingModules order becomes
 * associatedBuilding, which EmergentEvent.ActivateEventTag tags instead of calling
 * GetTargetBuilding.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "HabitatDepletionEvent", menuName = "ScriptableObjects/Events/Emergent_Events/NegativeEmergentEvents/HabitatDepletionEvent")]
public class HabitatDepletionEvent : EmergentEvent
{
    public override bool EventSpecificConditionsMet()
    {
        List<BuildingModule> tempScanners = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.GenomeHunter || x.buildingType == BuildingTypesEnum.AdvancedFaunaTrap).ToList();
        
        tempScanners = tempScanners.Where(x => x.genomeHuntingModule.targetHabitat.habitant.Population <= 0).ToList();

        if (tempScanners.Count > 0)
        {
            associatedBuilding = tempScanners[0];
            return true;
        }
        return false;
    }
}
