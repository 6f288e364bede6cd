/*
 * Emergent event targeting the first non-null building module that has a research module, or null
 * if there is none.
 */
using System.Linq;
using UnityEngine;

public class ResearchEmergentEvent : EmergentEvent
{
    public override BuildingModule GetTargetBuilding()
    {
        return SceneReferenceController.SR.buildingManager.buildingModules.FirstOrDefault(x => x != null && x.researchModule != null);
    }
}
