using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resource Sink turns resoruces into nothing, and in turn delivers more Research.
/// </summary>
public class ResourceSinkModule : ResearchAttachmentModule, ISaveable
{
    /// <summary>
    /// Data that we need to save for the resource sink.
    /// </summary>
    [System.Serializable]
    public struct SaveEntityData
    {
        public bool isActive;
        public int currentProgressTime;
    }

    #region Basic Variables
    [Header("Basic Variables")]
    public List<ResourceCapacity> inputResource = new List<ResourceCapacity>();
    /// <summary>
    /// The amount of the research data we generate per tick.
    /// </summary>
    public int researchDataPerTick;
    /// <summary>
    /// The progress time, which is incremented by 1 every tick. On each tick, we need to check if
    /// our progress time has reached to the maximum progress time.
    /// </summary>
    public int currentProgressTime;
    /// <summary>
    /// Amount of time required in seconds to complete progress. If we reach the max progress time, 
    /// we need to be able to give player some researchData.
    /// </summary>
    public int maxProgressTime;

    /// <summary>
    /// Holds the most recent run, because each run starts its successor.
    /// </summary>
    private Coroutine processCoroutine;
    #endregion


    #region Framework inheritance methods

    /// <summary>
    /// This method is call after the attachment complete.
    /// </summary>
    public override void OnAttachmentComplete()
    {
    }

    /// <summary>
    /// Activate this Resource Sink Module.
    /// </summary>
    protected override void OnAttachmentActivate()
    {
        // The flag must be set before starting, since each run checks it to decide whether to
        // restart.
        attachmentActive = true;
        processCoroutine = StartCoroutine(ProcessResource());
    }

    /// <summary>
    /// Deactivate this Resource Sink Module.
    /// </summary>
    protected override void OnAttachmentDeactivate()
    {
        // Guards against stopping when the loop was never started.
        if (attachmentActive == true)
        {
            attachmentActive = false;
            StopCoroutine(processCoroutine);
        }
    }

    #endregion

    /// <summary>
    /// Process the input resource. Once per second, we need to remove those resources.
    /// Before the actual process, we need to see if there are enough resources to process.
    /// </summary>
    public IEnumerator ProcessResource()
    {
        // Progress advances only in seconds when the required resources are present; nothing is
        // consumed until progress completes. For example, with maxProgressTime 10, one completion
        // happens after 10 such seconds.
        if (SceneReferenceController.SR.resourceController.HasRequiredResources(inputResource))
        {
            currentProgressTime++;

            if (currentProgressTime >= maxProgressTime)
            {
                CompleteProgress();
            }
        }

        yield return new WaitForSeconds(1);

        if (attachmentActive == true)
        {
            // Each run starts a fresh coroutine and stores it, so StopCoroutine always targets the
            // live one.
            processCoroutine = StartCoroutine(ProcessResource());
        }
    }

    /// <summary>
    /// Complete the progress. Will take x resource and produce y research data where x
    /// and y are the variable of inputResources and researchDataPerTick respectively.
    /// </summary>
    public void CompleteProgress()
    {
        // Consumes only the first entry of inputResource, which must exist. It awards flatRate
        // truncated to int, so 2.9 gives 2.
        currentProgressTime = 0;

        SceneReferenceController.SR.resourceController.AddResource((int)inputResource[0].resourceType, -inputResource[0].amount);

        SceneReferenceController.SR.techTreeController.AddResearchData((int)flatRate);
    }

    /// <summary>
    /// Save all current data for this resource sink.
    /// </summary>
    /// <returns>Current data of Resource Sink Module.</returns>
    object SaveData()
    {
        return new SaveEntityData
        {
            isActive = attachmentActive,
            currentProgressTime = currentProgressTime
        };
    }

    /// <summary>
    /// Apply load data in this resource sink. 
    /// </summary>
    /// <param name="loadData">Save data of the resource sink.</param>
    private void LoadData(object loadData)
    {
        SaveEntityData data = (SaveEntityData)loadData;

        attachmentActive = data.isActive;
        currentProgressTime = data.currentProgressTime;

        // A sink saved as active resumes its loop on load, keeping its saved progress.
        if (attachmentActive == true)
        {
            processCoroutine = StartCoroutine(ProcessResource());
        }
    }
}
