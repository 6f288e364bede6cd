/*
 * Fires its associated event the first time a crew member with a lifespan dies, unsubscribing
 * beforehand so it fires only once. The event targets the first building that has a research
 * module.
 */
using System.Linq;
using UnityEngine;

public class CloneDeathEventTrigger : EmergentEventTrigger
{
    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.crewManager.crewDeathManager.OnCrewDeath += OnCrewDeath;
    }

    public override BuildingModule GetTargetBuilding()
    {
        return SceneReferenceController.SR.buildingManager.buildingModules.Where(x=>x != null && x.researchModule != null).FirstOrDefault();
    }

    private void OnCrewDeath(Crew crew)
    {
        if(crew.hasLifespan == true)
        {
            SceneReferenceController.SR.crewManager.crewDeathManager.OnCrewDeath -= OnCrewDeath;
            ActivateAssociatedEvent();
        }
    }
}
