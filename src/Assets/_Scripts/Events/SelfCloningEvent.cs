/*
 * Builds a decision event around a clone that has a lifespan. The conditions check needs at least
 * one successful clone, a crew member with a lifespan, and a fully functional cloning lab, which
 * becomes associatedBuilding. Activation picks the clone, injects its names into the messages, and
 * hands it to both outcome components, so whichever decision is taken acts on the same crew
 * member.
 */
using System.Linq;
using UnityEngine;

public class SelfCloningEvent : EmergentEvent
{
    /// <summary>
    /// Stays null until ActivateEvent finds a crew member with a lifespan.
    /// </summary>
    Crew mutatedClone;
    [SerializeField] SelfCloningEventKillCrewOutcome killOutcome;
    [SerializeField] SelfCloningEventAddPerfectCloneOutcome cloneOutcome;
    public override bool EventSpecificConditionsMet()
    {
        if (SceneReferenceController.SR.cloningManager.sucessfulClones >= 1)
        {
            for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
            {
                if (SceneReferenceController.SR.crewManager.allCrew[i].hasLifespan)
                {                    
                    // The lab lookup is the same for every crew member, so the result is settled
                    // at the first crew member with a lifespan.
                    associatedBuilding = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.CloningLab && x.FullyFunctional).FirstOrDefault();
                    if(associatedBuilding != null)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public override void ActivateEvent()
    {
        for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
        {
            if (SceneReferenceController.SR.crewManager.allCrew[i].hasLifespan)
            {
                // There is no break, so the last crew member with a lifespan is chosen; with such
                // crew at indexes 2 and 5, index 5 wins.
                mutatedClone = SceneReferenceController.SR.crewManager.allCrew[i];
            }
        }
        if (mutatedClone == null)
        {
            return;
        }
        else
        {
            // The activation message gets the first name, the last name and the localized
            // specialist type, looked up by the type name with an underscore in front.
            eventActivateMessage.messageBodyTextValuesForInjection = new string[] {mutatedClone.crewFirstName, mutatedClone.crewLastName, Assets.SimpleLocalization.LocalizationManager.Localize("_" + mutatedClone.crewSpecialistType.ToString()) };

            // decisions must hold at least two entries; this success message takes only the two
            // names.
            decisions[1].successMessage.messageBodyTextValuesForInjection = new string[] { mutatedClone.crewFirstName, mutatedClone.crewLastName };

            cloneOutcome.cloneToRecreate = mutatedClone;
            killOutcome.targetClone = mutatedClone;
        }

    }
}
