/*
 * Waits for the crew manager's HasClonedSpecialist event with a true value, then unsubscribes and
 * activates its strand. False values leave it listening.
 */
using UnityEngine;

public class ObjectiveEventStrandTriggerMalnourishedCrew : ObjectiveEventStrandTrigger
{
    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.crewManager.HasClonedSpecialist += CrewManagerOnHasClonedSpecialist;
    }

    private void CrewManagerOnHasClonedSpecialist(object sender, bool e)
    {
        if (e)
        {
            SceneReferenceController.SR.crewManager.HasClonedSpecialist -= CrewManagerOnHasClonedSpecialist;
            ActivateAssociatedEventStrand();
        }
    }
}
