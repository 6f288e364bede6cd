/*
 * Fills the cloning lab panel from the selected cloning lab module. UpdateCloningUI first toggles
 * the no-fauna cover by captured animal count. If a lab is selected, it rebuilds the genome
 * sequence bus, the success, mutation and lifespan bars, potency labels, clone time text, both
 * population displays and the bonus slots from cloning manager results. While enabled, the
 * component also listens for clone population changes and refreshes only the current population
 * display.
 */
using Assets.SimpleLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GeneticSequenceCanvas : MonoBehaviour
{
    public const float LowRiskMutationRange = 20f;
    public const float HighRiskMutationRange = 40f;
    public const float DangerousMutationRange = 40f; //60 - 100

    [SerializeField] private GameObject noFaunaObj;
    [SerializeField] private GameObject noFaunaCoverObj;
    [SerializeField] private GameObject tutorialObj;

    //Displays
    [SerializeField] private StackedProgressBar chanceOfSuccessBar;
    [SerializeField] private StackedProgressBar mutationBar;
    [SerializeField] private StackedProgressBar lifespanBar;

    [SerializeField] private GeneticSequencePopulation currentPopulationDisplay;
    [SerializeField] private GeneticSequencePopulation expectedPopulationDisplay;
    [SerializeField] private Text cloningTimeText;
    [SerializeField] private RepeatCloningButton singleButton;
    [SerializeField] private RepeatCloningButton repeatButton;

    [SerializeField] private GeneticSequenceStaffUI staffBonuses;
    [SerializeField] private CloneBonusUI buildingEfficiencyBonus;

    [SerializeField] private CloneBonusUI[] attachedModuleUI;

    [SerializeField] private ToolTipModule mutationBarTooltip;

    [SerializeField] private List<Color> mutationColours;
    [SerializeField] private Color lifespanDNABarColour;
    [SerializeField] private List<Graphic> mutationDisplayGfx;
    [SerializeField] private List<GeneicSequenceConnection> geneicSequenceBus;

    [SerializeField] private CrewOutcomeInventroy crewOutcomeInventroy;
    [SerializeField] private MutationOutcomeInventory traitOutcomeInventroy;

    [SerializeField] private GameObject lowRiskInfoHighlight;
    [SerializeField] private GameObject highRiskInfoHighlight;
    [SerializeField] private GameObject dangerousInfoHighlight;
    [SerializeField] private GameObject agelessHighlight;

    [SerializeField] private TMP_Text[] genomePotencyText;

	[SerializeField]
	private GameObject cloningPausedGameObject;

    private List<StackedProgressBar.StackedProgressBarValue> genomePotencyValues = new(6);
    private List<StackedProgressBar.StackedProgressBarValue> mutationValues = new(6);
    private List<CrewSpecialistType> busTypes = new();
    /// <summary>
    /// Per specialist type, the summed potency and genome count seen so far while building the bus;
    /// cleared on each UpdateCloningUI.
    /// </summary>
    private Dictionary<CrewSpecialistType, GeneicSequenceConnection.SequenceConnectionInfo> busTypeChance = new();

    private void OnEnable()
    {
        SceneReferenceController.SR.cloningManager.ClonePopulationUpdated += UpdateCloneLabPopulation;
    }

    /// <summary>
    /// Pairs with the subscription in OnEnable so a disabled canvas stops receiving population
    /// updates.
    /// </summary>
    private void OnDisable()
    {
        SceneReferenceController.SR.cloningManager.ClonePopulationUpdated -= UpdateCloneLabPopulation;
    }

    public void UpdateCloneLabPopulation()
    {
        if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule == null)
        {
            return;
        }

		CloningLabModule cloningLabModule = SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule;
        currentPopulationDisplay.UpdatePopulation(cloningLabModule.managedClones);
    }

    public void UpdateCloningUI()
    {
        // Without any captured animal the no-fauna cover shows and the tutorial hides; this runs
        // before the lab check, so it updates even with no lab selected.
        bool nofauna = SceneReferenceController.SR.wildlifeAcquisitionManager.capturedAnimalList.Count < 1;
        noFaunaObj.SetActive(nofauna);
        noFaunaCoverObj.SetActive(nofauna);
        tutorialObj.SetActive(!nofauna);

        if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule == null)
        {
            return;
        }

		CloningLabModule cloningLabModule = SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule;

        cloningPausedGameObject.SetActive(cloningLabModule.cloneProcessPaused);

        staffBonuses.UpdateStaff(cloningLabModule);
        
        busTypes.Clear();
        busTypeChance.Clear();

        // Builds busTypes step by step: connection i gets the list as it stands after genome i, so
        // later connections show more types. A repeated type is inserted at its first occurrence
        // to keep copies together. A new type with positive potency goes to the front on even
        // indices and the back on odd ones. For example, Engineer, Scientist, Engineer give
        // [Engineer], then [Engineer, Scientist], then [Engineer, Engineer, Scientist].
        for (int i = 0; i < geneicSequenceBus.Count; i++)
        {
            if (i < cloningLabModule.genomesInBatch.Count)
            {
                CrewSpecialistType newType = cloningLabModule.genomesInBatch[i].genomeSpecialistType;

                if (busTypeChance.ContainsKey(newType))
                {
                    GeneicSequenceConnection.SequenceConnectionInfo seqInfo = busTypeChance[newType];
                    seqInfo.chance += cloningLabModule.genomesInBatch[i].GenomePotency;
                    seqInfo.count++;

                    // If a type's summed potency falls to zero or below, every copy of that type
                    // leaves the bus.
                    if (seqInfo.chance <= 0f)
                    {
                        //just in case
                        busTypeChance.Remove(newType);
                        busTypes.RemoveAll(crewType => crewType == newType);
                    }
                    else
                    {
                        busTypeChance[newType] = seqInfo;
                        busTypes.Insert(busTypes.IndexOf(newType), newType);
                    }
                }
                else
                {
                    // A first genome of a type with zero or negative potency adds nothing to the
                    // bus.
                    if (cloningLabModule.genomesInBatch[i].GenomePotency > 0)
                    {
                        busTypeChance.Add(newType, new GeneicSequenceConnection.SequenceConnectionInfo { chance = cloningLabModule.genomesInBatch[i].GenomePotency, count = 1 });

                        if (i % 2 == 0)
                        {
                            busTypes.Insert(0, newType);
                        }
                        else
                        {
                            busTypes.Add(newType);
                        }
                    }
                }
            }

            geneicSequenceBus[i].SetGenomeTypes(busTypes);
        }

        var genomeEffects = SceneReferenceController.SR.cloningManager.GenomeSpecialistEffect(cloningLabModule);
        var cloneOutcomes = SceneReferenceController.SR.cloningManager.CalculateMutations(cloningLabModule);
        var traitOutcomes = cloneOutcomes.Item2;

        // The sorted list feeds both the crew outcome inventory and the expected population
        // display.
        genomeEffects.Sort(new SpecialistEffectComparer());

        genomePotencyValues.Clear();
        genomePotencyValues.Add(new StackedProgressBar.StackedProgressBarValue() { value = cloningLabModule.chanceOfSuccess, colour = UIStyle.Instance.GetColour(UIColours.DAFFEA) });
        chanceOfSuccessBar.SetupBars(genomePotencyValues);

        crewOutcomeInventroy.SetCrewOutcomes(genomeEffects);

        for (int i = 0; i < genomePotencyText.Length; i++)
        {
            if (i < cloningLabModule.genomesInBatch.Count)
            {
                var potency = cloningLabModule.genomesInBatch[i].GenomePotency;

                // Only non-negative potencies get the lab's additionalPotency; negative ones show
                // unchanged. Slots past the batch are blanked.
                if (cloningLabModule.genomesInBatch[i].GenomePotency >= 0)
                {
					potency += cloningLabModule.additionalPotency;
				}

                genomePotencyText[i].text = $"{potency}%";
            }
            else
            {
                genomePotencyText[i].text = String.Empty;
            }
        }

        var mutationChance = cloneOutcomes.Item1;
        var actualMutationChance = SceneReferenceController.SR.cloningManager.CalculateActualMutationChance(mutationChance);

        mutationValues.Clear();
        var mutationTooltip = LocalizationManager.Localize("_MutationChance", actualMutationChance);

        bool cloneRisk3 = false;
        bool cloneRisk2 = false;
        bool cloneRisk1 = false;

        // Up to three stacked segments are added, dangerous first, each capped. For a chance of 75
        // they are min(40, 15) = 15, min(40, 55) = 40 and min(20, 75) = 20, totalling 75. For 30,
        // only the last two appear (10 and 20).
        if (mutationChance > 60f)
        {
            var risk = Mathf.Min(40f, mutationChance - 60);
            mutationValues.Add(new StackedProgressBar.StackedProgressBarValue() { value = risk, colour = mutationColours[2] });
            cloneRisk3 = true;
        }
        if (mutationChance > LowRiskMutationRange)
        {
            var risk = Mathf.Min(40f, mutationChance - LowRiskMutationRange);
            mutationValues.Add(new StackedProgressBar.StackedProgressBarValue() { value = risk, colour = mutationColours[1] });
            cloneRisk2 = !cloneRisk3;
        }
        if (mutationChance > 0)
        {
            var risk = Mathf.Min(LowRiskMutationRange, mutationChance);
            mutationValues.Add(new StackedProgressBar.StackedProgressBarValue() { value = risk, colour = mutationColours[0] });
            // For any positive chance exactly one flag ends true: above 60 sets risk3, above 20
            // sets risk2 unless risk3, and above 0 sets risk1 only if neither. A chance of 0 or
            // less sets none and leaves the low-risk colour.
            cloneRisk1 = mutationChance > 0 && !cloneRisk2 && !cloneRisk3;
        }

        if (cloneRisk3)
        {
            foreach (Graphic graphic in mutationDisplayGfx)
            {
                graphic.color = mutationColours[2];
            }
        }
        else if (cloneRisk2)
        {
            foreach (Graphic graphic in mutationDisplayGfx)
            {
                graphic.color = mutationColours[1];
            }
        }
        else
        {
            foreach (Graphic graphic in mutationDisplayGfx)
            {
                graphic.color = mutationColours[0];
            }
        }

        // Highlights are cumulative: risk3 shows all three, risk2 the low and high ones, and risk1
        // only the low one.
        lowRiskInfoHighlight.SetActive(cloneRisk1 || cloneRisk2 || cloneRisk3);
        highRiskInfoHighlight.SetActive(cloneRisk2 || cloneRisk3);
        dangerousInfoHighlight.SetActive(cloneRisk3);

        mutationBar.SetupBars(mutationValues);
        mutationBarTooltip.tooltipHeader = mutationTooltip;

        traitOutcomeInventroy.SetTraitOutcomes(traitOutcomes);

        var lifespanPercentage = SceneReferenceController.SR.cloningManager.lifespanPercentage;
		// A non-positive lifespan percentage clears the bar by passing an empty list.
		if (lifespanPercentage > 0)
        {
            lifespanBar.SetupBars(new() { new() { value = lifespanPercentage, colour = lifespanDNABarColour } });
        }
        else
        {
            lifespanBar.SetupBars(new());
        }

        var lifespanDays = SceneReferenceController.SR.cloningManager.CalculateCrewLifeSpan(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule);

        // A lifespan of -1 or below shows "N/A", and any negative value turns on the ageless
        // highlight.
        if (lifespanDays > -1)
        {
            lifespanBar.totalText.text = LocalizationManager.Localize("_LifespanDays", lifespanDays);
        }
        else
        {
            lifespanBar.totalText.text = "N/A";
        }

        agelessHighlight.SetActive(lifespanDays < 0);

        var cloneTime = SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.CalculateCloneTime();
        // Converts seconds to days and splits the result. With a 600 s day and 1050 s of cloning,
        // 1.75 days gives 1 day and 18 hours. The hours key is always plural, the day key is
        // singular only at exactly 1, and zero hours are dropped once there is a day.
        float cloneTimeInDays = cloneTime / (float)SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds;

        int days = Mathf.FloorToInt(cloneTimeInDays);
        int hours = Mathf.FloorToInt((cloneTimeInDays - days) * 24);

        if (days > 0)
        {
            if (hours > 0)
            {
                if (days > 1)
                {
                    cloningTimeText.text = $"{days} {LocalizationManager.Localize("_DaysText")} {hours} {LocalizationManager.Localize("_HoursText")}";
                }
                else
                {
                    cloningTimeText.text = $"{days} {LocalizationManager.Localize("_DayText")} {hours} {LocalizationManager.Localize("_HoursText")}";
                }
            }
            else
            {
                if (days > 1)
                {
                    cloningTimeText.text = $"{days} {LocalizationManager.Localize("_DaysText")}";
                }
                else
                {
                    cloningTimeText.text = $"{days} {LocalizationManager.Localize("_DayText")}";
                }
            }
        }
        else
        {
            cloningTimeText.text = $"{hours} {LocalizationManager.Localize("_HoursText")}";
        }

        UpdateCloneLabPopulation();
        expectedPopulationDisplay.UpdatePopulation(genomeEffects);
        buildingEfficiencyBonus.SetBonusValue((int)cloningLabModule.GetBuildingEfficiencyBonus());

        // Each bonus slot mirrors the attached module at the same index; slots without one reset
        // to 0 and BonusType.None.
        for (int i = 0; i < attachedModuleUI.Length; i++)
        {
            if (i < cloningLabModule.attachedModules.Count)
            {
                var attachedModule = cloningLabModule.attachedModules[i];
                attachedModuleUI[i].SetBonusValue(attachedModule.BonusAmount);
                attachedModuleUI[i].SetType(attachedModule.BonusType);
            }
            else
            {
                attachedModuleUI[i].SetBonusValue(0);
                attachedModuleUI[i].SetType(CloneBonusSettings.BonusType.None);
            }
        }
    }

    public void SetRepeat(bool repeat)
    {
        singleButton.SetState(!repeat);
        repeatButton.SetState(repeat);
    }

    /// <summary>
    /// Maps a type to its localization key; types not listed, such as Any, get an empty string.
    /// </summary>
    public static string GetSpecialistChanceTooltip(CrewSpecialistType type)
    {
        return type switch
        {
            CrewSpecialistType.Basic => "_BasicChance",
            CrewSpecialistType.Generalist => "_GeneralistChance",
            CrewSpecialistType.Engineer => "_EngineerChance",
            CrewSpecialistType.Scientist => "_ScientistChance",
            CrewSpecialistType.Explorer => "_ExplorerChance",
            CrewSpecialistType.Genius => "_GeniusChance",
            _ => String.Empty
        };
    }

    /// <summary>
    /// The integer from the UI is cast straight to CrewSpecialistType, so it must match the enum's
    /// values.
    /// </summary>
    public void SetFilterGroup(int group)
    {
        Debug.Log($"SetFilterGroup: {(CrewSpecialistType)group}");
        SceneReferenceController.SR.menuController.menuControllerCloning.SetFilterGroup((CrewSpecialistType)group);
    }
}
