/*
 * Shows a total population plus a count on each specialist icon, in three ways. The int overload
 * prints a positive total, blanks zero and shows "∞" for a negative value. The HashSet overload
 * counts existing crew per type. The SpecialistEffect overload predicts what the selected cloning
 * lab will produce: it caps the combined shares at 100. It then estimates per-type clones from
 * success chance, lifespan and clone time when repeating, or the odds for a single clone
 * otherwise, and writes these to the icons.
 */
using Assets.SimpleLocalization;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GeneticSequencePopulation : MonoBehaviour
{
    [SerializeField] private TMP_Text populationText;
    /// <summary>
    /// Indexed by (int)CrewSpecialistType throughout, so entry order must follow the enum.
    /// </summary>
    [SerializeField, EnumListLookup(typeof(CrewSpecialistType))] private List<CrewIcon> crewPopulation;

    private List<SpecialistEffect> crewOutput = new();
    private List<int> crewCounts = new(7);

    private int totalPopulation;

    public void UpdatePopulation(int population)
    {
        totalPopulation = population;
        UpdatePopulationText();
    }

    private void UpdatePopulationText()
    {
        if (totalPopulation > 0)
        {
            populationText.text = $"{totalPopulation}";
        }
        else if (totalPopulation == 0)
        {
            populationText.text = "";
        }
        else
        {
            populationText.text = "∞";
        }
    }

    public void UpdatePopulation(HashSet<Crew> crew)
    {
        crewCounts.Clear();

        foreach(var item in crewPopulation)
        {
            crewCounts.Add(0);
        }

        foreach(var c in crew)
        {
            // Types whose index lies beyond the icon list are not counted.
            if ((int)c.crewSpecialistType < crewCounts.Count)
            {
                crewCounts[(int)c.crewSpecialistType]++;
            }
        }

        UpdatePopulation(crew.Count);

        for (int i = 0; i < crewCounts.Count; i++)
        {
            var populationText = crewCounts[i] > 0 ? $"{crewCounts[i]}" : "";
            crewPopulation[i].SetText(populationText);
        }
    }

    public void UpdatePopulation(List<SpecialistEffect> cloneSuccessRates)
    {
        crewOutput.Clear();
        CloningLabModule cloningLabModule = SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule;

        // The lab's real success chance is a percentage, turned here into a 0–1 fraction.
        var actualCloneSuccessRate = Mathf.Clamp01(SceneReferenceController.SR.cloningManager.GetRealCloningLabSuccessChance(cloningLabModule) / 100f);
        var totalChance = 0f;

        foreach (var item in cloneSuccessRates)
        {
            if (item.crewSpecialistType == CrewSpecialistType.Any)
            {
                continue;
            }

            // Shares are capped cumulatively and written back into the caller's entries: 70 then
            // 50 become 70 then 30, and any later entry becomes 0.
            if (totalChance + item.specialistChance > 100f)
            {
                item.specialistChance = 100f - totalChance;
            }

            totalChance += item.specialistChance;
        }

        if (totalChance > 100f)
        {
            totalChance = 100f;
        }

        var lifespan = SceneReferenceController.SR.cloningManager.CalculateCrewLifeSpan(cloningLabModule);

        if (cloningLabModule.repeatCloning)
        {
            if (cloneSuccessRates.Count == 0)
            {
                UpdatePopulation(0);
            }

            // A negative lifespan passes -1 so the header shows "∞".
            if (lifespan < 0)
            {
                UpdatePopulation(-1);
            }
            else
            {
                var cloneProcessSpeed = cloningLabModule.CalculateCloneTime();
                cloneProcessSpeed /= (float)SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds;
                var expectedPopulationTotal = 0f;

                foreach (var item in cloneSuccessRates)
                {
                    if (item.crewSpecialistType == CrewSpecialistType.Any)
                    {
                        continue;
                    }

                    // Expected clones of a type over one lifespan: with success 0.8, share 0.5,
                    // lifespan 20 and a clone time of 2 days, 0.8 × 0.5 × 20 / 2 = 4. The header
                    // total is rounded up.
                    var trueChance = totalChance > 0f ? Mathf.Clamp01(item.specialistChance / totalChance) : 0f;

                    //ave output = success rate * organ success of the crew * crewtime / actual cloning duration
                    var crewCount = actualCloneSuccessRate * trueChance * lifespan / cloneProcessSpeed;
                    expectedPopulationTotal += crewCount;

                    crewOutput.Add(new SpecialistEffect()
                    {
                        crewSpecialistType = item.crewSpecialistType,
                        specialistChance = crewCount,
                    });
                }

                UpdatePopulation(Mathf.CeilToInt(expectedPopulationTotal));
            }
        }
        else
        {
            // One run yields one clone, so each type's value is the odds of that clone being this
            // type: success 0.8 and share 0.25 give 0.2.
            UpdatePopulation(1);

            foreach (var item in cloneSuccessRates)
            {
                if (item.crewSpecialistType == CrewSpecialistType.Any)
                {
                    continue;
                }

                var trueChance = item.specialistChance / totalChance;
                var crewCount = actualCloneSuccessRate * trueChance;

                crewOutput.Add(new SpecialistEffect()
                {
                    crewSpecialistType = item.crewSpecialistType,
                    specialistChance = crewCount,
                });
            }
        }

        // Icon labels are cleared first, and any exception while filling them is logged rather
        // than thrown.
        try
        {
            bool cloningForever = lifespan > 0f && cloningLabModule.repeatCloning && crewOutput.Count > 0;   //Will go forever

            for (int i = 0; i < crewPopulation.Count; i++)
            {
                crewPopulation[i].SetText("");
            }
			
            // Per-type counts are rounded. With a single type, the header total is reused so both
            // figures match, and a positive chance that rounds to zero still shows 1.
            if (cloningForever)
            {
                for (int i = 0; i < crewOutput.Count; i++)
                {
                    var crewTypeAmount = Mathf.RoundToInt(crewOutput[i].specialistChance);

                    if (crewOutput.Count == 1)
                    {
                        crewTypeAmount = totalPopulation;
                    }
                    if (crewOutput[i].specialistChance > 0f && crewTypeAmount == 0)
                    {
                        crewTypeAmount = 1;
                    }

                    var populationText = $"{crewTypeAmount}";

                    crewPopulation[(int)crewOutput[i].crewSpecialistType].SetText(populationText);
                }
            }
            else if (cloningLabModule.repeatCloning && lifespan < 0f)
            {
                // With no lifespan limit, every type with a positive chance shows "∞".
                foreach (var item in cloneSuccessRates)
                {
                    crewOutput.Add(new SpecialistEffect()
                    {
                        crewSpecialistType = item.crewSpecialistType,
                        specialistChance = item.specialistChance,
                    });
                }

                for (int i = 0; i < crewOutput.Count; i++)
                {
                    if (crewOutput[i].specialistChance <= 0f)
                    {
                        continue;
                    }

                    crewPopulation[(int)crewOutput[i].crewSpecialistType].SetText("∞");
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
