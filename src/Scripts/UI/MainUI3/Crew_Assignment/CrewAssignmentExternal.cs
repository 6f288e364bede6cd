using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

/// <summary>
/// Crew assignment management script that only controls crew assignment after selecting a crew member from the 'Crew_Management' panel.  
/// Associated to 'Crew_Assignment' panel.
/// 
/// The 'Crew_Manangement' UI screen is accessible from three locations, the External ship interface (here), the Space Station (CrewManageScreenController),
/// and the Interplanetary Menu.
/// </summary>
public class CrewAssignmentExternal : MonoBehaviour
{
    public GameObject hoverPanel; // Main hover panel to deactivate/activate when not interacting

    // Crew specialisation buttons
    [SerializeField]
    private int currentCategory = -1;
    public List<GameObject> crewCategories = new List<GameObject>(0);

    public List<GameObject> buttonHighlights = new List<GameObject>(0); // The panel below a category button, signals hover
    public List<GameObject> selectedButtonHighlights = new List<GameObject>(0); // The panel below a category button, signals that is is selected

    // UI Text Fields (crew resources)
    [SerializeField]
    private Text crewCategoryText; // The crew category title text (will change between categories)
    [Header("Crew Hover Panel")]
    public Text crewSpecialist; // The crew member specialization text field
    public Text crewName; // The crew member name text field
    public Text crewWorkplace; // The crew member workplace text field
    public Text crewHealth; // The crew member health text field 
    public Text crewLifespan; // The crew member lifespan text field 
    public Text crewHunger; // The crew member hunger text field
    public Text crewOxygen; // The crew member oxygen text field

    // UI Slider Bar Fields
    public Slider sliderHealth; // Health slider control
    public Slider sliderHunger; // Hunger slider control
    public Slider sliderOxygen; // Oxygen slider control

    public Image TraitBG;
    public Image TraitFrame;
    public Image TraitIcon;
    public Text TraitTextTMP;

    public CrewIcon crewNameIcon;
    public CrewIcon roleIcon;

    public string[] TraitLocalizedStrings;

    // Called externally to switch between crew categories
    public void SwapCrewCategory(int category)
    {
        // Reselecting the current category does nothing. currentCategory starts at -1, so the
        // first call always applies.
        if (category != currentCategory)
        {
            // swap to panel number minimum value is 0
            for (int i = 0; i < buttonHighlights.Count; i++) { buttonHighlights[i].SetActive(false); } // deactivate the rest
            // category must be a valid index here, and in both highlight lists used below, or an
            // ArgumentOutOfRangeException is thrown.
            buttonHighlights[category].SetActive(true); // Activate category panel
            currentCategory = category; // Update the category number / indicator
            ActivateButtonHighlightOnSelect(category); // Set the border highlight around the category button
        }
    }

    // Set the highlight panel color above the category if chosen, in a hierarchal manner
    /// <summary>
    /// Activate the 'selected' crew category button panel highlights.  Also changes the UI
    /// Text field in the crew categories panel.  Target button matching the supplied category index
    /// will have its highlight activated.
    /// </summary>
    /// <param name="category">The crew category index</param>
    public void ActivateButtonHighlightOnSelect(int category)
    {
        // This already leaves selectedButtonHighlights[category] on, so the switch below mainly
        // picks the title text.
        DeactivateOtherButtonHighlights(category); // turn off the other highlights

        // Determine this highlight to activate
        switch (category)
        {
            // The button lists must be ordered to match these indices: 0 all crew, 1 generalist, 2
            // scientist, 3 engineer, 4 explorer, 5 basic, 6 upgraded.
            case 0: // All crew
                selectedButtonHighlights[0].SetActive(true); // Allows us to highlight a category button specifically by number
                crewCategoryText.text = LocalizationManager.Localize("_AllCrewCrewAssignment");
                break;

            case 1: // Generalist
                selectedButtonHighlights[1].SetActive(true);  // Allows us to highlight a category button specifically by number
                crewCategoryText.text = LocalizationManager.Localize("_GeneralistCrewAssignment");
                break;

            case 2: // Scientist
                selectedButtonHighlights[2].SetActive(true);
                crewCategoryText.text = LocalizationManager.Localize("_ScientistCrewAssignment");
                break;

            case 3: // Engineer
                selectedButtonHighlights[3].SetActive(true);
                crewCategoryText.text = LocalizationManager.Localize("_EngineerCrewAssignment");
                break;

            case 4: // Explorer (Driver)
                selectedButtonHighlights[4].SetActive(true);
                crewCategoryText.text = LocalizationManager.Localize("_ExplorerCrewAssignment");
                break;


            case 5: // Basic Specialization (Brand New Coyote)
                selectedButtonHighlights[5].SetActive(true);
                crewCategoryText.text = LocalizationManager.Localize("_BasicCrewAssignment");
                break;


            case 6: // Upgraded
                selectedButtonHighlights[5].SetActive(true);
                crewCategoryText.text = LocalizationManager.Localize("_UltimateCrewAssignment");
                break;

            // Only reached if the list has more than seven entries, since the call above indexes
            // by category first; the title text is left unchanged.
            default: // same as 0
                selectedButtonHighlights[0].SetActive(true);
                break;
        }
    }

    // Simple turning off other highlights (only keeping one highlight per category change active)
    public void DeactivateOtherButtonHighlights(int category)
    {
        // Everything is hidden first and then only the chosen entry is shown, so exactly one
        // highlight stays active.
        for (int i = 0; i < selectedButtonHighlights.Count; i++)
        {
            selectedButtonHighlights[i].SetActive(false);
        }
        // If category is out of range, this throws after every highlight has already been turned
        // off.
        selectedButtonHighlights[category].SetActive(true);
    }

    // pops open the larger crew managemnet panel for more detailed information and crew assignment
    public void ActivateHoverPanel()
    {
        hoverPanel.SetActive(true);
    }

    // Called externally to deactivate the hover panel when not interacting
    public void DeactivateHoverPanel()
    {
        hoverPanel.SetActive(false);
    }

    /// <summary>
    /// Colours, icon and text all come from the trait manager on each call. The text colour is
    /// always black, whatever the trait.
    /// </summary>
    public void SetHoverPanelTrait(ECATrait crewTrait)
    {
        // set background and frame colours
        TraitBG.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(crewTrait);
        TraitFrame.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(crewTrait);

        // update sprite icon
        TraitIcon.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(crewTrait);
        TraitIcon.sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(crewTrait);

        // text string
        TraitTextTMP.text = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitText(crewTrait);
        // text colour
        TraitTextTMP.color = UIStyle.Instance.GetColour(UIColours.Black);
    }

}
