/*
 * Completes once any captured animal has a rarity other than Abundant, checking on entry and again
 * each time the available animals change.
 */
using UnityEngine;

public class ProvideBaitTask : EventTaskBase
{
    public override void TaskEnter()
    {
        if (HasCapturedUncommonFauna())
        {
            TaskComplete();
            return;
        }
        SceneReferenceController.SR.wildlifeAcquisitionManager.OnAvailableAnimalsChanged += WildlifeAcquisitionManagerOnOnAvailableAnimalsChanged;
    }

    private void WildlifeAcquisitionManagerOnOnAvailableAnimalsChanged()
    {
        if (HasCapturedUncommonFauna())
        {
            SceneReferenceController.SR.wildlifeAcquisitionManager.OnAvailableAnimalsChanged -= WildlifeAcquisitionManagerOnOnAvailableAnimalsChanged;
            TaskComplete();
        }
    }

    /// <summary>
    /// One non-Abundant animal among many Abundant ones is enough to return true; an empty capture
    /// list returns false.
    /// </summary>
    private bool HasCapturedUncommonFauna()
    {
        foreach (var animals in SceneReferenceController.SR.wildlifeAcquisitionManager.capturedAnimalList)
        {
            if (animals.animalDefinition.animalRarity != AnimalRarity.Abundant)
            {
                return true;
            }
        }
        return false;
    }

}
