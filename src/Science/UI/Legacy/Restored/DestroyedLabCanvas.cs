/*
 * Drives the panel for a destroyed lab building. UpdateDestroyedLabUI shows either the repair
 * view, with idle or in-progress objects and a repair slider, or, once the lab is repaired, the
 * research view with one slot per sample, the research goal icons and a shared progress fill. It
 * also remembers the lab so the sample picker can hand the chosen animal to it: AssignSample fills
 * the picker from the wildlife acquisition listings, and SelectSample closes the picker and
 * assigns the animal.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public class DestroyedLabCanvas : MonoBehaviour
{
    //Repair Stage
    [Header("Repair Stage")]
    [SerializeField] private GameObject repairCanvas = null;
    [SerializeField] private GameObject[] repairLabInactiveObjs = null;
    [SerializeField] private GameObject[] repairLabInProgressObjs = null;
    [SerializeField] private Slider repairLabProgress = null;

    //Reasearch Stage
    [Header("Research Stage")]
    [SerializeField] private GameObject researchCanvas = null;
    [SerializeField] private DestroyedLabSampleItem[] sampleItems = null;
    [SerializeField] private GameObject unknownResearchObj = null;
    [SerializeField] private GameObject virusResearchObj = null;
    [SerializeField] private Image[] researchProgressFill = null;
    [SerializeField] private Image completeIcon = null;
    [SerializeField] private Color researchInProgressIconColor;
    [SerializeField] private Color researchCompleteIconColor;

    //Sample Canvas
    [Header("Sample Canvas")]
    [SerializeField] private GameObject assignSampleCanvas = null;
    [SerializeField] private GameObject noSamplesCanvas = null;
    [SerializeField] private RestoredLabSampleInventory inventory = null;
    
    
    /// <summary>
    /// Reused buffer for the picker's listings; it is cleared on each AssignSample, so reopening
    /// the picker never doubles the entries.
    /// </summary>
    private List<AnimalTypeListing> _availableSampleList = new List<AnimalTypeListing>();

    /// <summary>
    /// Set by UpdateDestroyedLabUI and read by SelectSample; it stays null until the first update.
    /// </summary>
    private DestroyedLabModule destroyedLab;

    public void UpdateDestroyedLabUI(BuildingModule currentBuildingModule)
    {
        destroyedLab = currentBuildingModule.destroyedLab;
        
        bool isRepaired = currentBuildingModule.destroyedLab.IsRepaired;

        // Exactly one of the repair and research canvases is active, chosen by the repaired flag.
        repairCanvas.SetActive(!isRepaired);
        researchCanvas.SetActive(isRepaired);
        
        if (isRepaired)
        {
            bool hasSampleAssigned = currentBuildingModule.destroyedLab.HasSample;
            int completedSamples = currentBuildingModule.destroyedLab.SamplesComplete;

            // Stays true until one slot has been marked available, so at most one empty slot
            // offers a new sample.
            bool showNoSamplesObject = true;
            
            for (int i = 0; i < sampleItems.Length; ++i)
            {
                bool completed = i < completedSamples;

                // A slot shows a sample if it is completed, or if it is the slot right after the
                // completed ones while a sample is assigned. Example: with 2 completed and a
                // sample assigned, slots 0 and 1 show as done at progress 1, slot 2 shows the
                // current sample with its progress, and slots from 3 onward are disabled as in
                // progress.
                if (hasSampleAssigned ? i < completedSamples + 1 : completed)
                {
                    sampleItems[i].SetActive();
                    
                    if (completed)
                    {
                        sampleItems[i].SetAnimal(currentBuildingModule.destroyedLab.GetCompletedSampleDisplayName(i));
                        sampleItems[i].SetProgress(1.0f);
                    }
                    else
                    {
                        sampleItems[i].SetAnimal(currentBuildingModule.destroyedLab.CurrentSample.animalDefinition.GetNameLocalisationKey());
                        sampleItems[i].SetProgress(currentBuildingModule.destroyedLab.ResearchProgress);
                    }
                }
                else
                {
                    // While a sample is under research, the remaining slots cannot take another
                    // one.
                    if (currentBuildingModule.destroyedLab.HasSample)
                    {
                        sampleItems[i].SetDisabledInProgress();
                    }
                    else
                    {
                        bool samplesWereCollected = false;
                        
                        // Looks for a captured animal that the lab can use and has not yet
                        // researched. If one is found, this slot becomes available; otherwise the
                        // slot shows the no-samples state, and the search repeats for the next
                        // slot.
                        if (showNoSamplesObject)
                        {
                            foreach (AnimalInstance animal in SceneReferenceController.SR.wildlifeAcquisitionManager.capturedAnimalList.Where(x => x.animalDefinition.genomeData.CanBeUsedByRestoredLab))
                            {
                                if (!destroyedLab.HasResearchedSample(animal))
                                {
                                    samplesWereCollected = true;
                                    break;
                                }
                            }
                        }

                        if (samplesWereCollected)
                        {
                            showNoSamplesObject = false;
                            sampleItems[i].SetAvailable();
                        }
                        else
                        {
                            sampleItems[i].SetDisabledNoSamples();
                        }
                    }
                }
            }
            
            bool researchComplete = currentBuildingModule.destroyedLab.ResearchComplete;
            bool researchGoalKnown = currentBuildingModule.destroyedLab.ResearchGoalKnown;
            unknownResearchObj.SetActive(!researchGoalKnown);
            virusResearchObj.SetActive(researchGoalKnown);
            completeIcon.color = researchComplete ? researchCompleteIconColor : researchInProgressIconColor;

            // Overall progress counts each completed sample as 1 and adds the current sample's
            // fraction, over a goal of 3: 2 completed and 0.4 progress gives 2.4 / 3 = 0.8 in
            // every fill image.
            float researchProgress = completedSamples;
            float researchGoal = 3f;

            if (currentBuildingModule.destroyedLab.HasSample)
            {
                researchProgress += currentBuildingModule.destroyedLab.ResearchProgress;
            }
            
            float fillAmount = Mathf.Clamp(researchProgress / researchGoal, 0f, researchGoal);
            
            foreach (Image progressFill in researchProgressFill)
            {
                progressFill.fillAmount = fillAmount;
            }
        }
        else
        {
            // A positive efficiency bonus switches the repair view from its idle objects to its
            // in-progress objects.
            float efficiencyBonus = currentBuildingModule.destroyedLab.GetBuildingEfficiencyBonus();

            foreach (GameObject repairObject in repairLabInactiveObjs)
            {
                repairObject.SetActive(efficiencyBonus <= 0f);
            }

            foreach (GameObject repairObject in repairLabInProgressObjs)
            {
                repairObject.SetActive(efficiencyBonus > 0f);
            }
            
            repairLabProgress.value = currentBuildingModule.destroyedLab.repairProgress;
        }
    }

    public void AssignSample()
    {
        assignSampleCanvas.SetActive(true);
        _availableSampleList.Clear();
        _availableSampleList.AddRange(SceneReferenceController.SR.wildlifeAcquisitionManager.availableAnimalTypeListings.animalListings.Where(x => x.animalDefinition.genomeData.CanBeUsedByRestoredLab));
        _availableSampleList.AddRange(SceneReferenceController.SR.wildlifeAcquisitionManager.usedAnimalTypeListings.animalListings.Where(x => x.animalDefinition.genomeData.CanBeUsedByRestoredLab));
        
        // With no usable listings, the inventory is emptied and the no-samples panel is shown in
        // its place.
        if (_availableSampleList.Count > 0)
        {
            inventory.CreateInventory(_availableSampleList);
            noSamplesCanvas.SetActive(false);
        }
        else
        {
            inventory.inventoryBase.ClearInventory();
            noSamplesCanvas.SetActive(true);   
        }
    }

    public void CloseSamplePanel()
    {
        assignSampleCanvas.SetActive(false);
    }

    public void SelectSample(AnimalInstance newAnimal)
    {
        assignSampleCanvas.SetActive(false);
        
        // If no lab has been shown yet, this only closes the picker.
        if (destroyedLab != null)
        {
            destroyedLab.AssignSample(newAnimal);
        }
    }
}
