/*
 * Fills the crew management inventory with crew from the crew manager, narrowed to one specialist
 * category and ordered by the sort chosen in the dropdown. The chosen category is kept in the
 * category field, where -1 means all crew. Opening the panel and changing the dropdown both
 * rebuild the listing with the stored category, and only UpdateCrewListing called with a new group
 * changes it. Hover handlers show the localised name of a hovered category button and restore the
 * stored one on exit.
 */
using Assets.SimpleLocalization;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class MenuControllerCrewManagement : MonoBehaviour
{
    public GameObject crewManagementCanvasGO;
    public CrewManagementInventory crewManagementInventory;
    public TMP_Dropdown crewFilter;

    [SerializeField] private List<GameObject> selectedButtonHighlights;

    [SerializeField] TextMeshProUGUI categoryText;

    /// <summary>
    /// -1 stands for all crew. Other values are compared with the integer value of
    /// CrewSpecialistType and also pick the highlight at category + 1.
    /// </summary>
    private int category = -1;
    private List<Crew> crewList = new List<Crew>();

    public void ToggleCrewManagementPanel()
    {
        crewManagementCanvasGO.SetActive(true);
        UpdateCrewListing(category);
    }

    public void ApplyDropdownFilter()
    {
        UpdateCrewListing(category);
    }

    public void UpdateCrewListing(int group = -1)
    {
        this.category = group;

        crewManagementInventory.inventoryBase.ClearInventory();
        for (int i = 0; i < crewFilter.options.Count; i++)
        {
            crewFilter.options[i].text = LocalizationManager.Localize(crewFilter.options[i].text);
        }

        // The caption is refreshed from the option at the current dropdown value, so it matches
        // the rewritten option text.
        crewFilter.captionText.text = crewFilter.options[crewFilter.value].text;

        crewList.Clear();
        if (group > -1)
        {
            crewList = SceneReferenceController.SR.crewManager.allCrew.Where(x => (int)x.crewSpecialistType == group).ToList();
        }
        else
        {
            crewList = SceneReferenceController.SR.crewManager.allCrew.ToList();
        }

        SetHighlight(); 

        crewList = FilterCrew(crewList);
        crewManagementInventory.inventoryBase.CreateInventory(FilterCrew(crewList));
    }

    private void SetHighlight()
    {
        for (int i = 0; i < selectedButtonHighlights.Count; i++)
        {
            selectedButtonHighlights[i].SetActive(false);
        }

        // Highlights are indexed by category + 1, so entry 0 belongs to the all-crew button and
        // entry n + 1 to specialist type n. The list needs one more entry than the highest group
        // passed in.
        selectedButtonHighlights[category + 1].SetActive(true);
    }

    //Filter by last name is default
    List<Crew> FilterCrew(List<Crew> crewList)
    {
        List<Crew> tempCrewList;

        switch (crewFilter.value)
        {
            case 0:
                tempCrewList = crewList.OrderBy(x => x.crewLastName).ToList();
                break;
            case 1:
                tempCrewList = crewList.OrderBy(x => x.GetCrewVitalValue(1)).ToList();
                break;
            case 2:
                tempCrewList = crewList.OrderByDescending(x => x.GetCrewVitalValue(1)).ToList();
                break;
            case 3:
                tempCrewList = crewList.OrderBy(x => x.GetCrewVitalValue(2)).ToList();
                break;
            case 4:
                tempCrewList = crewList.OrderBy(x => x.GetCrewVitalValue(3)).ToList();
                break;
            case 5:
                tempCrewList = crewList.OrderBy(x => x.crewLifespan).ToList();
                break;
            case 6:
                tempCrewList = crewList.OrderBy(x => x.GetCrewAilments()).ToList();
                break;
            case 7:
                tempCrewList = crewList.OrderBy(x => x.crewWorkplaceRole != null).ToList();
                break;
            default:
                tempCrewList = crewList;
                break;
        }

        // Whatever the dropdown sort, Basic crew come first, then Generalist, then the rest by
        // ascending specialist type. OrderBy is stable, so the dropdown order is kept within each
        // type. For example, case 7 sorts false before true, which puts crew without a workplace
        // role first inside each type.
        return tempCrewList.OrderByDescending(x => x.crewSpecialistType == CrewSpecialistType.Basic).ThenByDescending(x => x.crewSpecialistType == CrewSpecialistType.Generalist).ThenBy(x => (int)x.crewSpecialistType).ToList();
    }

    public void OnHoverEnter(int group) 
    {
        if (group == -1)
        {
            categoryText.text = LocalizationManager.Localize("_All");
            return;
        }
        // The key is an underscore followed by the enum name for the group number. A number with
        // no matching enum member is formatted as its digits instead.
        categoryText.text = LocalizationManager.Localize($"_{(CrewSpecialistType)group}");
    }

    public void OnHoverExit()
    {
        if (this.category == -1)
        {
            categoryText.text = LocalizationManager.Localize("_All");
            return;
        }
        categoryText.text = LocalizationManager.Localize($"_{(CrewSpecialistType)this.category}");
    }
}
