using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works out daily research output: a base rate times the attachment multipliers, plus a flat rate,
/// then scaled by the efficiency-score band.
/// </summary>
public class ResearchModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    public BuildingModule buildingModule;

    [HideInInspector]
    public float maxSciencePerDay = 1;

    #region BASON RESEARCH
    [Header("Basic Variables")]

    [SerializeField]
    private float baseSciencePerDay;
    private int currentScienceOutput;
    public float BaseSciencePerDay
    {
        get
        {
            return baseSciencePerDay;
        }
    }
    public int CurrentScienceOutput
    {
        get
        {
            // the CurrentScienceOutput is *copied* by some external scripts; 
            // so we have to make sure that we are getting an up-to-date version whenever accessed.
            CalculateScienceGenerationFromScore(this, null);
            // Because the getter recalculates, a read can itself raise OnRDOutputChange when the
            // value has moved.
            return currentScienceOutput;
        }
        set
        {
            // Listeners are notified only when the value actually changes.
            if (value == currentScienceOutput)
            {
                return;
            }
            currentScienceOutput = value;
            OnRDOutputChange?.Invoke(this, buildingModule);
        }
    }
    #endregion

    #region RESEARCH ATTACHMENT MODULES

    [Header("External Attachment Modules")]
    public float baseResearchMultiplier;
    public float attachmentFlatRate;
    public float moduleMultiplier;
    public List<BiomeTypes> listOfAccessibleBiomes;

    [System.Serializable]
    public class AttachmentSlot
    {
        public GameObject snapPoint;
        public ResearchAttachmentModule attachedModule;
        public bool hasSnapped;
    }

    public List<AttachmentSlot> attachmentSlots;

    #endregion

    public event EventHandler<BuildingModule> OnRDOutputChange;

    #region RESEARCH ATTACHMENT FUNCTIONS

    /// <summary>
    /// Mathf.Round sends .5 to the even integer. For example, 7.5 at score 65 gives 7.5 * 0.8 = 6,
    /// 3 at score 50 gives 1.8 and rounds to 2, and 2.5 at score 90 gives 2.
    /// </summary>
    public void CalculateScienceGenerationFromScore(object sender, EventArgs args)
    {
        CalculateMaxSciencePerDay();
        float newSciencePerDay = Mathf.Round(maxSciencePerDay * BuildingScoreMultiplier());
        CurrentScienceOutput = (int)newSciencePerDay;
    }

    /// <summary>
    /// Building Score multiplier
    /// </summary>
    /// <returns>the multiplier based on this module's BuildingModule's score</returns>
    public float BuildingScoreMultiplier()
    {
        // Each band includes its lower edge: 80 gives 1.0, 60 gives 0.8 and 59.9 gives 0.6. A
        // score of 0 or below gives 0.
        float score = buildingModule.buildingEfficiencyScore;
        if (score >= 80 && score <= 100)
        {
            return 1.0f;
        }
        if (score >= 60 && score < 80)
        {
            return 0.8f;
        }
        if (score >= 40 && score < 60)
        {
            return 0.6f;
        }
        if (score >= 20 && score < 40)
        {
            return 0.4f;
        }
        if (score > 0 && score < 20)
        {
            return 0.2f;
        }
        return 0.0f;
    }

    /// <summary>
    /// maximum research output per day.
    /// Note this is before multiplied by the score multiplier.
    /// </summary>
    public void CalculateMaxSciencePerDay()
    {
        // A score at or below 0.1 stops output entirely and skips the upgrade step.
        if (buildingModule.buildingEfficiencyScore <= (0.1f))
        {
            maxSciencePerDay = 0;
            return;
        }
        float internalModuleMultiplier = 1;
        // A moduleMultiplier below 1 is treated as 1, so it can never reduce output.
        if (moduleMultiplier >= 1)
        {
            internalModuleMultiplier = moduleMultiplier;
        }
        // baseResearchMultiplier is a bonus on top of 1; 0.5 means x1.5.
        float researchMultiplier = baseResearchMultiplier + 1;
        float newMultiplier;
        if ((researchMultiplier * internalModuleMultiplier) <= 0)
        {
            newMultiplier = 1;
        }
        else
        {
            newMultiplier = (researchMultiplier * internalModuleMultiplier);
        }

        // The flat rate is added after multiplying. For example, base 10, bonus 0.5, module 2 and
        // flat 3 give 10 * 1.5 * 2 + 3 = 33, which is then passed through the LabPointCap upgrade
        // check.
        maxSciencePerDay = SceneReferenceController.SR.upgradeController.CheckUpgradeUnlockedAndApply((baseSciencePerDay * newMultiplier) + attachmentFlatRate, (int)UpgradeableValuesType.LabPointCap);
    }

    /// <summary>
    /// Attaches the research module
    /// </summary>
    /// <param name="attachment"></param>
    public void AddResearchModule(ResearchAttachmentModule attachment)
    {
        // Takes the first free slot. When every slot is occupied, the attachment is neither
        // recorded nor moved.
        for (int i = 0; i < attachmentSlots.Count; i++)
        {
            if (attachmentSlots[i].hasSnapped == false)
            {
                attachmentSlots[i].hasSnapped = true;
                attachmentSlots[i].attachedModule = attachment;

                attachment.transform.position = attachmentSlots[i].snapPoint.transform.position;
                break;
            }
        }
    }

    /// <summary>
    /// Method that checks to see if the connection slot in the machine are still available
    /// </summary>
    /// <returns></returns>
    public int GetEmptyAttachmentSlot()
    {
        // Returns 0 both when slot 0 is free and when no slot is free.
        int slotAvailable = 0;
        for (int i = 0; i < attachmentSlots.Count; i++)
        {
            if (attachmentSlots[i].hasSnapped == false)
            {
                slotAvailable = i;
                break;
            }
        }
        return slotAvailable;
    }

    /// <summary>
    /// Method that returns the index of the attachment we are looking for within the decoder
    /// </summary>
    /// <param name="module"></param>
    /// <returns></returns>
    public int ReturnIndexOfAttachment(ResearchAttachmentModule module)
    {
        // The last matching slot wins. If nothing matches, the result is 0.
        int slotIndex = 0;
        for (int i = 0; i < attachmentSlots.Count; i++)
        {
            if (attachmentSlots[i].attachedModule == module)
            {
                slotIndex = i;
            }
        }
        return slotIndex;
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }

    public void OnConnectionCompleteFemale(BuildingModule connectingBuildingModule)
    {
        ResearchAttachmentModule[] researchAttachment;
        // Every ResearchAttachmentModule component on the connecting building is snapped, and then
        // output is recalculated.
        researchAttachment = connectingBuildingModule.GetComponents<ResearchAttachmentModule>();

        for (int i = 0; i < researchAttachment.Length; i++)
        {
            AddResearchModule(researchAttachment[i]);
        }

        CalculateScienceGenerationFromScore(this, null);
    }

    /// <summary>
    /// Get the next slot index from researchModuleSnapBuildingModules by its count.
    /// </summary>
    public int GetNextSlotIndex()
    {
        // Counts researchModuleSnapBuildingModules, not attachmentSlots.
        return researchModuleSnapBuildingModules.Count;
    }

    #endregion

    #region FRAMEWORK INHERITANCE METHODS

    /// <summary>
    /// Check if the desired attachment module is valid. We do not allow more than 1 multiplier module and we have no attachment slots remaining.
    /// </summary>
    /// <param name="attachmentBase">attachment base</param>
    /// <returns>true if the attachment module is valid.</returns>
    public bool IsModulePlacementValid(AttachmentBase attachmentBase)
    {
        // A multiplier attachment is a ResearchAttachmentModule with baseResearchMultiplier above
        // 0. Null slots are skipped but still count in attachmentSlots.Count, so they count as
        // free. With no slots at all, the result is false.
        int attachmentSlotCount = 0;

        bool desiredAttachmentIsMultiplier = IsMultiplierAttachment(attachmentBase);

        for (int i = 0; i < attachmentSlots.Count; ++i)
        {
            if (attachmentSlots[i] == null)
            {
                continue;
            }

            // The module already has an attachment.
            if (attachmentSlots[i].hasSnapped == true)
            {
                if (desiredAttachmentIsMultiplier)
                {
                    // If the desired attachment module is multiplier and there is one attachmed already, we cannot accept the attchment module.
                    if (IsMultiplierAttachment(attachmentSlots[i].attachedModule) == true)
                    {
                        return false;
                    }
                }

                attachmentSlotCount++;
            }
        }

        // If every attachment slot is already occupied.
        if (attachmentSlotCount >= attachmentSlots.Count)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// This method check if the desired attachment module is multiplier attachment.
    /// </summary>
    /// <param name="attachmentBase">attachment base.</param>
    /// <returns>true if the attachment is multiplier.</returns>
    private bool IsMultiplierAttachment(AttachmentBase attachmentBase)
    {
        ResearchAttachmentModule researchAttachment = attachmentBase as ResearchAttachmentModule;
        if (researchAttachment == null)
        {
            return false;
        }

        return researchAttachment.baseResearchMultiplier > 0;
    }

    public void OnPrePlacement()
    {
       
    }


    public void OnCancelPrePlacement()
    {
    }

    public void OnPlacementComplete()
    {

    }

    public void OnConstructionComplete()
    {
        // Output follows score changes only after construction; OnDestroyBuilding unsubscribes.
        buildingModule.OnBuildingEfficiencyScoreChange += CalculateScienceGenerationFromScore;

        SceneReferenceController.SR.techTreeController.CalculateResearchDataEarnedPerDay();
    }

    public void OnFunctional()
    {
        for (int i = 0; i < researchModuleSnapBuildingModules.Count; ++i)
        {
            if (researchModuleSnapBuildingModules[i].attachmentBuildingModule.childBuildingPrefab != null && researchModuleSnapBuildingModules[i].attachmentBuildingModule.childBuildingPrefab.animationController != null)
            {
                researchModuleSnapBuildingModules[i].attachmentBuildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, true);
            }
        }
    }

    public void OnSelect()
    {

    }


    public void OnDeselect()
    {

    }

    public void OnDestroyBuilding()
    {
        // The loop body never removes element 0 itself. The destroy calls must take it out of the
        // list, or the loop never ends.
        while(researchModuleSnapBuildingModules.Count > 0)
        {
            ResearchAttachmentModule researchAttachment = researchModuleSnapBuildingModules[0];
            researchAttachment.OnDestroyAttachmentModule();
            SceneReferenceController.SR.buildingManager.DestroyBuilding(researchAttachment.attachmentBuildingModule,false);
        }

        SceneReferenceController.SR.techTreeController.CalculateResearchDataEarnedPerDay();

        CalculateMaxSciencePerDay();
        buildingModule.OnBuildingEfficiencyScoreChange -= CalculateScienceGenerationFromScore;
    }

    public void OnNoEnergy()
    {
    }

    public void OnNoOxygen()
    {
    }

    public void OnManualPowerToggle(bool toggle)
    {

    }

    public void OnNonFunctional()
    {
        for (int i = 0; i < researchModuleSnapBuildingModules.Count; ++i)
        {
            if (researchModuleSnapBuildingModules[i].attachmentBuildingModule.childBuildingPrefab != null && researchModuleSnapBuildingModules[i].attachmentBuildingModule.childBuildingPrefab.animationController != null)
            {
                researchModuleSnapBuildingModules[i].attachmentBuildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, false);
            }
        }
    }

    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }
    #endregion

    /// <summary>
    /// Apply the save data.
    /// </summary>
    /// <param name="loadData">save data of the research module.</param>
    public void LoadData(object loadData)
    {
        SavableEntityData loadedData = (SavableEntityData)loadData;

        maxSciencePerDay = loadedData.maxScienceProductionPerDay;

        SceneReferenceController.SR.techTreeController.allResearchAndDevelopmentBuildingModules.Add(buildingModule);
    }

    /// <summary>
    /// Saving the necessary data inside the research module.
    /// </summary>
    /// <returns>save data of the research module.</returns>
    public object SaveData()
    {
        return new SavableEntityData()
        {
            maxScienceProductionPerDay = maxSciencePerDay
        };
    }

    [Header("Research Snap Points")]
    public List<ResearchAttachmentModule> researchModuleSnapBuildingModules = new List<ResearchAttachmentModule>();

    /// <summary>
    /// Hashed once so the Animator calls do not hash the string each time.
    /// </summary>
    private int onHash = Animator.StringToHash("On");

    [Serializable]
    public struct SavableEntityData
    {
        public float maxScienceProductionPerDay;
    }
}
