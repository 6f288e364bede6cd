/*
 * Unlock effect that adds potencyAddition to the potency slot at the specialist type's enum value,
 * so the array must be at least that long.
 */
using UnityEngine;

public class SpecialistPotencyUpgrade : TechTreeUnlock {
    public CrewSpecialistType crewSpecialistType;
    public float potencyAddition = 1f;
    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.cloningPotencyUpgrades[(int)crewSpecialistType] += potencyAddition;
    }
}
