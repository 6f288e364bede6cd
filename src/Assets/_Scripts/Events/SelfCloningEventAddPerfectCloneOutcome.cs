/*
 * An outcome that adds a copy of the chosen clone in the clone's current building, using that
 * building's cloning lab module. The copy keeps the clone's specialist type and names but has no
 * lifespan, and a cloning alert is shown for it.
 */
using Assets.SimpleLocalization;
using UnityEngine;

public class SelfCloningEventAddPerfectCloneOutcome : EventOutcome
{
    [HideInInspector]
    public Crew cloneToRecreate;
    Crew clonedCrew;
    public override void TriggerOutcome(string eventName)
    {
        // Without a clone set by SelfCloningEvent, the outcome does nothing and leaves its
        // description unset.
        if(cloneToRecreate == null) { return; }
        outcomeDescription = LocalizationManager.Localize("_CloneAddedReward");
        clonedCrew = SceneReferenceController.SR.cloningManager.crewManager.AddedGeneticallyModifiedCrew(cloneToRecreate, SceneReferenceController.SR.cloningManager.GenomeSpecialistEffect(cloneToRecreate.currentBuildingModule.cloningLabModule), cloneToRecreate.currentBuildingModule, false);
        clonedCrew.crewSpecialistType = cloneToRecreate.crewSpecialistType;
        clonedCrew.crewFirstName = cloneToRecreate.crewFirstName;
        clonedCrew.crewLastName = cloneToRecreate.crewLastName;
        // With hasLifespan false, the copy is skipped by the lifespan checks in SelfCloningEvent
        // and CloneDeathEventTrigger.
        clonedCrew.crewLifespan = -1;
        clonedCrew.hasLifespan = false;
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(clonedCrew, OutcomePanels.Cloning);
    }
}
