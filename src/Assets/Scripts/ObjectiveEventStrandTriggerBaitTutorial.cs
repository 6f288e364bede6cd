/*
 * Activates its strand once, when the wildlife acquisition manager reports that a bait-requiring
 * genome hunting module has finished construction.
 */
using UnityEngine;

public class ObjectiveEventStrandTriggerBaitTutorial : ObjectiveEventStrandTrigger
{
    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.wildlifeAcquisitionManager.OnGenomeHuntingModuleRequiringBaitFinishedConstruction += WildlifeAcquisitionManagerOnOnGenomeHuntingModuleRequiringBaitFinishedConstruction;
    }

    void WildlifeAcquisitionManagerOnOnGenomeHuntingModuleRequiringBaitFinishedConstruction()
    {
        ActivateAssociatedEventStrand();
        // The base activation does not unsubscribe, so this handler removes itself to make sure it
        // fires only once.
        SceneReferenceController.SR.wildlifeAcquisitionManager.OnGenomeHuntingModuleRequiringBaitFinishedConstruction -= WildlifeAcquisitionManagerOnOnGenomeHuntingModuleRequiringBaitFinishedConstruction;
    }
}
