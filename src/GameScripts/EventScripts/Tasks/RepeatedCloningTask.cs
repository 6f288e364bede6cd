/// <summary>
/// Completes when a cloning lab has repeat cloning on and at least 3 genomes in its batch.
/// TaskEnter reads each lab's current state and completes at once if one lab already qualifies.
/// Otherwise it hooks each lab's repeat and genome-count events. These events set two flags shared
/// by all labs and recheck them. TaskComplete unhooks every lab.
/// </summary>
public class RepeatedCloningTask : EventTaskBase
{
    private bool isRepeating = false;
    private bool hasGenomes = false;

    public override void TaskEnter()
    {
        foreach (BuildingModule module in SceneReferenceController.SR.cloningManager.cloningLabModules)
        {
            // Entries without a cloning lab component are skipped, both here and in TaskComplete.
            if (module.cloningLabModule == null)
            {
                continue;
            }

            CloningLabModule labModule = module.cloningLabModule;
            isRepeating = labModule.repeatCloning;
            hasGenomes = labModule.genomesInBatch.Count >= 3;

            if (isRepeating && hasGenomes)
            {
                TaskComplete();
                return;
            }

            labModule.IsRepeating += SetRepeating;
            labModule.HasPresetGenomeCount += SetGenomeRequirement;
        }
    }

    private void SetGenomeRequirement(object sender, int e)
    {
        // Uses the same threshold of 3 genomes as TaskEnter.
        if (e >= 3)
        {
            hasGenomes = true;
        }
        else
        {
            hasGenomes = false;
        }

        EventUpdate();
    }

    private void SetRepeating(object sender, bool e)
    {
        isRepeating = e;
        EventUpdate();
    }

    public void EventUpdate()
    {
        // Stops events that arrive after completion from completing the task again.
        if (IsTaskComplete)
        {
            return;
        }

        if (isRepeating && hasGenomes)
        {
            TaskComplete();
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        foreach (BuildingModule module in SceneReferenceController.SR.cloningManager.cloningLabModules)
        {
            if (module.cloningLabModule == null)
            {
                continue;
            }

            CloningLabModule labModule = module.cloningLabModule;
            labModule.IsRepeating -= SetRepeating;
            labModule.HasPresetGenomeCount -= SetGenomeRequirement;

        }
    }
}
