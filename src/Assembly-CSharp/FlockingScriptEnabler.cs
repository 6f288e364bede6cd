/*
 * Each frame, applies the reactive-schools setting to the assigned AnimalFlocking, if one is set.
 */
using UnityEngine;

public class FlockingScriptEnabler : MonoBehaviour
{
    public AnimalFlocking animalFlocking;
    public void Update()
    {
        if (animalFlocking == null)
        {
            return;
        }
        animalFlocking.SetFlockingEnabled(SceneReferenceController.SR.persistantController.settingsManager.reactiveSchoolsEnabled, false);
    }
}
