/*
 * Shows the chance of each crew specialist outcome as percentage badges. SetCrewOutcomes reverses
 * the caller's list in place and dims every badge. It then keeps a running total of the chances
 * and trims any entry that pushes the total past 100. Badges and tooltips are found by casting the
 * type to a list index, so both lists must follow the enum order.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;

public class CrewOutcomeInventroy : MonoBehaviour
{
    public GameObject crewIconPrefab;

    [SerializeField]
    [EnumListLookup(typeof(CrewSpecialistType))]
    private List<CrewIcon> crewIcons;

    [SerializeField]
    [EnumListLookup(typeof(CrewSpecialistType))]
    private List<ToolTipModule> crewIconTooltips;

    public void SetCrewOutcomes(List<SpecialistEffect> possibleCrew)
    {
        possibleCrew.Reverse();
        float runningPercent = 0f;
        foreach (var crewicon in crewIcons)
        {
            crewicon.SetInactive();
        }

        for (int i = 0; i < possibleCrew.Count; i++)
        {
            runningPercent += possibleCrew[i].specialistChance;
            var percent = possibleCrew[i].specialistChance;

            if (runningPercent > 100f)
            {
                // For example, chances of 60, 30 and 25 give totals of 60, 90 and 115, so the
                // third is cut by 15 to 10%. A fourth chance of 20 gives 20 − 35 = −15 and is
                // skipped, so its badge stays dimmed.
                var adjustment = runningPercent - 100f;
                percent -= adjustment;
            }

            if (percent <= 0)
                continue;
            
            CrewSpecialistType type = possibleCrew[i].crewSpecialistType;
            crewIcons[(int)type].SetCrewType(type);
            crewIcons[(int)type].SetText(string.Format("{0}%", Mathf.FloorToInt(percent)));

            crewIconTooltips[(int)type].tooltipHeader = LocalizationManager.Localize(GeneticSequenceCanvas.GetSpecialistChanceTooltip(type), percent);
        }
    }
}
