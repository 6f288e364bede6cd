/*
 * Activates its strand on a threat wave attack reported as true, provided the tech tree item
 * sharing requiredUnlock's itemID is Unlocked.
 */
using System.Linq;

public class ObjectiveEventStrandTriggerNextThreatAttackAfterUVModeUnlock : ObjectiveEventStrandTrigger
{
    public TechTreeItem requiredUnlock;
    
    public override void SubscribeTrigger()
    {

    }

    public void ThreatAttackAfterUVModeUnlocked(object sender, bool value)
    {
        // The live item is matched by itemID in allTechTreeItems. A true attack before the unlock
        // leaves the handler attached for the next attack.
        if (value && SceneReferenceController.SR.techTreeController.allTechTreeItems.Where(x => x.itemID == requiredUnlock.itemID).FirstOrDefault().itemState == ItemState.Unlocked)
        {
            SceneReferenceController.SR.threatManager.OnThreatWaveAttack -= ThreatAttackAfterUVModeUnlocked;
            ActivateAssociatedEventStrand();
        }
    }

    public override void ActivateAssociatedEventStrand()
    {
        base.ActivateAssociatedEventStrand();
    }
}
