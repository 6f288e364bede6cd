/*
 * Drives the menu's lens key panels and lens button highlights, and forwards lens and grid
 * requests to the scene's controllers and managers, all reached through
 * SceneReferenceController.SR. Each parameterless Toggle method reads the matching flag on
 * LensController and calls its bool overload with the opposite value. Enabling a lens clears every
 * highlight and key panel, shows the chosen lens's highlight and panel, switches off any lens
 * LensController still reports active, and only then switches the new lens on; disabling touches
 * only that lens. SetLensKeyInfoPanels fills each panel from manager data, and for the crew,
 * resource and fuel lenses it adds or removes event handlers so the key refreshes while shown. The
 * resourceCategory field set there decides which resources are subscribed and which key rows are
 * visible.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.SimpleLocalization;

public class MenuControllerLenses : MonoBehaviour
{
    [SerializeField]
    private MenuController menuController;

    /// <summary>
    /// Shared background used by the resource, fuel, air quality and recreation keys;
    /// SetLensKeyInfoPanels hides it at the start of every call, and only those four enable
    /// branches show it again.
    /// </summary>
    public GameObject persistentLensBackground;
    /// <summary>
    /// Title shown on the shared background, overwritten with a fixed string whenever one of those
    /// four keys is enabled.
    /// </summary>
    public Text persistentTitleText;

    public SharedButtonBehaviour o2LensButton;
    public SharedButtonBehaviour fuelLensButton;
    public SharedButtonBehaviour biomeLensButton; 
    public SharedButtonBehaviour crewLensButton;
    public SharedButtonBehaviour powerLensButton;
    public SharedButtonBehaviour resourceLensButton;
    public SharedButtonBehaviour airQualityLensButton;
    public SharedButtonBehaviour recreationLensButton;
    public SharedButtonBehaviour habitatLensButton;


    [Header("Resources Available Key references")]
    public GameObject resourceLensKeyPanel;

    /// <summary>
    /// Key rows for the resource and fuel lenses; SetResourceLensKeyValues pairs row i with
    /// resourceTypes[i], so resourceTypes needs at least as many entries as this list.
    /// </summary>
    public List<ResourceLensInfo> resourceLensInfos;
    /// <summary>
    /// Resource type for each key row, by position; it is copied onto the row's resourceType on
    /// every refresh.
    /// </summary>
    public List<ResourceType> resourceTypes;
    public List<ResourceType> fuelTypes;

    public Color fuelColor;
    public Color resourceColor;

    public Color resourceBackgroundColour;
    public Color fuelBackgroundColour;

    /// <summary>
    /// Shown only while the O2 lens key is enabled; its counts are filled by SetOxygenLensTexts
    /// when it opens.
    /// </summary>
    [SerializeField]
    [Header("Oxygen Key")]
    private GameObject oxygenLensKeyPanel;
    //oxygen grids references
    public OxygenGridInventory oxygenGridInventory;

    /// <summary>
    /// These five counters are written only by SetOxygenLensTexts, so they hold the values from the
    /// moment the O2 key was last opened.
    /// </summary>
    public TextMeshProUGUI oxygenGeneratorsCount;

    public TextMeshProUGUI oxygenatedBuildingsCount;

    public TextMeshProUGUI unoxygenatedBuildingsCount;

    public TextMeshProUGUI unsafeAirQualityCount;

    public TextMeshProUGUI dangerousAirQualityCount;


    /// <summary>
    /// Crew key panel; while it is shown, the three CrewLensInfo entries below receive crew manager
    /// events.
    /// </summary>
    [Header("Crew Key")]
    public GameObject crewLensKeyPanel;
    /// <summary>
    /// UpdateAmount on each of these is attached to a crewManager event when the crew key opens and
    /// detached when it closes; SetCrewLensTexts reads their amount fields.
    /// </summary>
    public CrewLensInfo totalCrewInfo;
    public CrewLensInfo employedCrewInfo;
    public CrewLensInfo unemployedCrewInfo;
    /// <summary>
    /// Filled directly from the crew list when the crew key opens, and again from the CrewLensInfo
    /// amounts by SetCrewLensTexts.
    /// </summary>
    public TextMeshProUGUI totalCrewCountTMP;
    public TextMeshProUGUI employedCrewCountTMP;
    public TextMeshProUGUI unemployedCrewCountTMP;

    /// <summary>
    /// Power key panel, filled once by SetPowerLensTexts each time the power lens is enabled.
    /// </summary>
    [Header("Power Key")]
    [SerializeField]
    private GameObject powerLensKeyPanel;
    [SerializeField]
    private TextMeshProUGUI powerGeneratorsTMP;
    [SerializeField]
    private TextMeshProUGUI poweredBuildingsTMP;
    [SerializeField]
    private TextMeshProUGUI unpoweredBuildingsTMP;

    //power grids references
    public PowerGridInventory powerGridInventory;

    /// <summary>
    /// Biome key panel; the biome case only shows or hides it, with no title or counts.
    /// </summary>
    [SerializeField]
    [Header("Biome Key")]
    private GameObject biomePanel;

    /// <summary>
    /// Air quality key panel, shown together with the shared background and its title.
    /// </summary>
    [Header("Air Quality Key")]
    [SerializeField]
    private GameObject airQualityKeyPanel;

    /// <summary>
    /// Recreation key panel, filled once by UpdateRecreationLensUI each time the recreation lens is
    /// enabled.
    /// </summary>
    [SerializeField]
    [Header("Recreation Key")]
    private GameObject recreationLensKeyPanel;
    /// <summary>
    /// Holds the percentage from the crew manager, suffixed with "%".
    /// </summary>
    [SerializeField]
    public Text crewRecreationPercentageText;
    /// <summary>
    /// Holds "recreation crew/total crew", built from the crew list.
    /// </summary>
    [SerializeField]
    public Text crewRecreationBreakdownText;

    /// <summary>
    /// Set to Resource or Fuel when the matching lens is enabled; it filters which lit resources
    /// get a change handler and which key rows stay visible, and the disable branch reuses whatever
    /// value is still stored here.
    /// </summary>
    private ResourceCategory resourceCategory;

    /// <summary>
    /// Habitat key panel, refilled by UpdateHabitatLensUI each time the habitat lens is enabled.
    /// </summary>
    [Header("Habitat Key")]
    [SerializeField]
    private GameObject habitatKeyPanel;

    /// <summary>
    /// Row showing used over discovered habitats across every biome.
    /// </summary>
    [SerializeField]
    private ResourceLensInfo habitatsInUseItem;
    /// <summary>
    /// Fixed slots by biome type: 0 SeaGrassDunes, 1 KelpForest, 2 CoralReef, 3 Anomalous, 4
    /// DarkGlows, 5 Volcanic, so at least six entries are needed once those types are generated.
    /// </summary>
    public List<ResourceLensInfo> biomeHabitatListingItems;

    /// <summary>
    /// These per-biome counters are reset and rebuilt inside UpdateHabitatLensUI, so they only
    /// carry meaning right after that call.
    /// </summary>
    private int SeaGrassDunesTotalHabs = 0;
    private int SeaGrassDunesUsedHabs = 0;

    private int KelpForestTotalHabs = 0;
    private int KelpForestUsedHabs = 0;

    private int CoralReefTotalHabs = 0;
    private int CoralReefUsedHabs = 0;

    private int AnomalousTotalHabs = 0;
    private int AnomalousUsedHabs = 0;

    private int DarkGlowsTotalHabs = 0;
    private int DarkGlowsUsedHabs = 0;

    private int VolcanicTotalHabs = 0;
    private int VolcanicUsedHabs = 0;

    /// <summary>
    /// Indexed by fixed position in SetLensButtonLockHighlights: 0 resource, 1 fuel, 2 power, 3 O2,
    /// 4 biome, 5 habitat, 6 crew, 7 recreation, so at least eight entries are required.
    /// </summary>
    [SerializeField]
    private List<GameObject> lensSelectedHighlights;

    /// <summary>
    /// Button entry: if LensController reports the O2 lens off, this enables it; if on, it disables
    /// it.
    /// </summary>
    public void ToggleO2Lens()
    {
        ToggleO2Lens(SceneReferenceController.SR.lensController.o2LensActive == false);
    }
    public void ToggleO2Lens(bool enable)
    {
        if (enable == true)
        {
            // Clearing all highlights and panels first means only the chosen lens's marker and key
            // remain, whichever lens was shown before.
            SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
            SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);

            SetLensButtonLockHighlights(LensController.Lenses.o2, true);
            SetLensKeyInfoPanels(LensController.Lenses.o2, true);

            // This switches off every lens LensController still reports active, including O2
            // itself when the bool overload is called with true while it is already on, so the
            // following call always starts from off.
            TurnAllActiveLensesOff();
            SceneReferenceController.SR.lensController.ToggleOxygenLens(true);
        }
        else if (enable == false)
        {
            // The disable path leaves other lenses' highlights, panels and LensController state
            // untouched.
            SetLensButtonLockHighlights(LensController.Lenses.o2, false);
            SetLensKeyInfoPanels(LensController.Lenses.o2, false);
            SceneReferenceController.SR.lensController.ToggleOxygenLens(false);
        }
    }

    /// <summary>
    /// Flips the crew lens using LensController's crewLensActive flag.
    /// </summary>
    public void ToggleCrewLens()
    {
        ToggleCrewLens(SceneReferenceController.SR.lensController.crewLensActive == false);
    }

    public void ToggleCrewLens(bool enable)
    {
        if (enable == true)
        {
            SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
            SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);

            SetLensButtonLockHighlights(LensController.Lenses.crew, true);
            // Opening the crew key also attaches the three crew event handlers, so it stays live
            // until the disable branch removes them.
            SetLensKeyInfoPanels(LensController.Lenses.crew, true);

            TurnAllActiveLensesOff();
            SceneReferenceController.SR.lensController.ToggleCrewLens(true);
        }
        else if (enable == false)
        {
            SetLensButtonLockHighlights(LensController.Lenses.crew, false);
            // Closing the crew key here is what detaches its crewManager handlers.
            SetLensKeyInfoPanels(LensController.Lenses.crew, false);
            SceneReferenceController.SR.lensController.ToggleCrewLens(false);
        }
    }

    /// <summary>
    /// Flips the power lens using LensController's powerLensActive flag.
    /// </summary>
    public void TogglePowerLens()
    {
        TogglePowerLens(SceneReferenceController.SR.lensController.powerLensActive == false);
    }
    public void TogglePowerLens(bool enable)
    {
        if (enable == true)
        {
            SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
            SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);

            SetLensButtonLockHighlights(LensController.Lenses.power, true);
            // The power key counts are read once here and are not refreshed while the panel stays
            // open.
            SetLensKeyInfoPanels(LensController.Lenses.power, true);

            TurnAllActiveLensesOff();
            SceneReferenceController.SR.lensController.TogglePowerLens(true);
        }
        else if (enable == false)
        {
            SetLensButtonLockHighlights(LensController.Lenses.power, false);
            SetLensKeyInfoPanels(LensController.Lenses.power, false);
            SceneReferenceController.SR.lensController.TogglePowerLens(false);
        }
    }

    /// <summary>
    /// Flips the resource lens using LensController's resourceLensActive flag.
    /// </summary>
    public void ToggleResourceLens()
    {
        ToggleResourceLens(SceneReferenceController.SR.lensController.resourceLensActive == false);
    }

    public void ToggleResourceLens(bool enable)
    {
        if (enable == true)
        {
            SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
            SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);

            SetLensButtonLockHighlights(LensController.Lenses.resource, true);
            // Sets resourceCategory to Resource, refreshes the rows, then subscribes to lit
            // resources of that category.
            SetLensKeyInfoPanels(LensController.Lenses.resource, true);

            TurnAllActiveLensesOff();
            SceneReferenceController.SR.lensController.ToggleResourceLens(true);
        }
        else if (enable == false)
        {
            SetLensButtonLockHighlights(LensController.Lenses.resource, false);
            SetLensKeyInfoPanels(LensController.Lenses.resource, false);
            SceneReferenceController.SR.lensController.ToggleResourceLens(false);
        }
    }

    /// <summary>
    /// Flips the fuel lens using LensController's fuelLensActive flag.
    /// </summary>
    public void ToggleFuelLens()
    {
        ToggleFuelLens(SceneReferenceController.SR.lensController.fuelLensActive == false);
    }

    public void ToggleFuelLens(bool enable)
    {
        if (enable == true)
        {
            SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
            SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);

            SetLensButtonLockHighlights(LensController.Lenses.fuel, true);
            // Fuel reuses the resource key panel and rows; only resourceCategory, now Fuel, and
            // the title differ.
            SetLensKeyInfoPanels(LensController.Lenses.fuel, true);

            TurnAllActiveLensesOff();
            SceneReferenceController.SR.lensController.ToggleFuelLens(true);
        }
        else if (enable == false)
        {
            SetLensButtonLockHighlights(LensController.Lenses.fuel, false);
            SetLensKeyInfoPanels(LensController.Lenses.fuel, false);
            SceneReferenceController.SR.lensController.ToggleFuelLens(false);
        }
    }
    /// <summary>
    /// Flips the biome lens using LensController's biomeLensActive flag.
    /// </summary>
    public void ToggleBiomeLens()
    {
        ToggleBiomeLens(SceneReferenceController.SR.lensController.biomeLensActive == false);
    }

    public void ToggleBiomeLens(bool enable)
    {
        if (enable == true)
        {
            SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
            SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);

            SetLensButtonLockHighlights(LensController.Lenses.biome, true);
            SetLensKeyInfoPanels(LensController.Lenses.biome, true);

            TurnAllActiveLensesOff();
            SceneReferenceController.SR.lensController.ToggleBiomeLens(true);
            // Only the biome enable path also closes the clickable object panels, after the lens
            // is switched on.
            SceneReferenceController.SR.menuController.menuControllerClickableObject.CloseAllPanels();
        }
        else if (enable == false)
        {
            SetLensButtonLockHighlights(LensController.Lenses.biome, false);
            SetLensKeyInfoPanels(LensController.Lenses.biome, false);
            SceneReferenceController.SR.lensController.ToggleBiomeLens(false);
        }
    }

    /// <summary>
    /// Flips the recreation lens using LensController's recreationLensActive flag.
    /// </summary>
    public void ToggleRecreationLens()
    {
        ToggleRecreationLens(SceneReferenceController.SR.lensController.recreationLensActive == false);
    }

    /// <summary>
    /// Unlike the crew key, the recreation key gets no event handlers, so its texts stay as
    /// computed when it opened.
    /// </summary>
    public void ToggleRecreationLens(bool enable)
    {
        if (enable == true)
        {
            SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
            SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);

            SetLensButtonLockHighlights(LensController.Lenses.recreation, true);
            SetLensKeyInfoPanels(LensController.Lenses.recreation, true);

            TurnAllActiveLensesOff();
            SceneReferenceController.SR.lensController.ToggleRecreationLens(true);
        }
        else if (enable == false)
        {
            SetLensButtonLockHighlights(LensController.Lenses.recreation, false);
            SetLensKeyInfoPanels(LensController.Lenses.recreation, false);
            SceneReferenceController.SR.lensController.ToggleRecreationLens(false);
        }
    }

    /// <summary>
    /// Flips the habitat lens using LensController's habitatLensActive flag.
    /// </summary>
    public void ToggleHabitatLens()
    {
        ToggleHabitatLens(SceneReferenceController.SR.lensController.habitatLensActive == false);
    }

    public void ToggleHabitatLens(bool enable)
    {
        if (enable == true)
        {
            SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
            SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);

            SetLensButtonLockHighlights(LensController.Lenses.habitat, true);
            // Per-biome habitat counts are rebuilt from scratch inside this call.
            SetLensKeyInfoPanels(LensController.Lenses.habitat, true);

            TurnAllActiveLensesOff();
            SceneReferenceController.SR.lensController.ToggleHabitatLens(true);
        }
        else if (enable == false)
        {
            SetLensButtonLockHighlights(LensController.Lenses.habitat, false);
            SetLensKeyInfoPanels(LensController.Lenses.habitat, false);
            SceneReferenceController.SR.lensController.ToggleHabitatLens(false);
        }
    }

    /// <summary>
    /// Maps a lens to a fixed index in lensSelectedHighlights; airQuality has no case and changes
    /// nothing, while allLenses sets every entry in the list.
    /// </summary>
    private void SetLensButtonLockHighlights(LensController.Lenses lens, bool enabled)
    {
        switch (lens)
        {
            case LensController.Lenses.o2:
                lensSelectedHighlights[3].SetActive(enabled);
                break;
            case LensController.Lenses.power:
                lensSelectedHighlights[2].SetActive(enabled);
                break;
            case LensController.Lenses.resource:
                lensSelectedHighlights[0].SetActive(enabled);
                break;
            case LensController.Lenses.crew:
                lensSelectedHighlights[6].SetActive(enabled);
                break;
            case LensController.Lenses.recreation:
                lensSelectedHighlights[7].SetActive(enabled);
                break;
            case LensController.Lenses.fuel:
                lensSelectedHighlights[1].SetActive(enabled);
                break;
            case LensController.Lenses.biome:
                lensSelectedHighlights[4].SetActive(enabled);
                break;
            case LensController.Lenses.habitat:
                lensSelectedHighlights[5].SetActive(enabled);
                break;
            case LensController.Lenses.allLenses:
                for (int i = 0; i < this.lensSelectedHighlights.Count; i++)
                {
                    lensSelectedHighlights[i].SetActive(enabled);
                }
                break;
        }
    }

    /// <summary>
    /// Deselects the clicked object first, then asks LensController to switch off each of eight
    /// lenses whose flag is true; airQuality is not checked. It calls LensController directly, so
    /// highlights, key panels and event handlers here are left for the caller.
    /// </summary>
    private void TurnAllActiveLensesOff()
    {
        SceneReferenceController.SR.clickController.DeselectClickedObject();
        if (SceneReferenceController.SR.lensController.o2LensActive == true)
        {
            SceneReferenceController.SR.lensController.ToggleOxygenLens(false);
        }
        if (SceneReferenceController.SR.lensController.powerLensActive == true)
        {
            SceneReferenceController.SR.lensController.TogglePowerLens(false);
        }
        if (SceneReferenceController.SR.lensController.resourceLensActive == true)
        {
            SceneReferenceController.SR.lensController.ToggleResourceLens(false);
        }
        if (SceneReferenceController.SR.lensController.crewLensActive == true)
        {
            SceneReferenceController.SR.lensController.ToggleCrewLens(false);
        }
        if (SceneReferenceController.SR.lensController.recreationLensActive == true)
        {
            SceneReferenceController.SR.lensController.ToggleRecreationLens(false);
        }
        if (SceneReferenceController.SR.lensController.biomeLensActive == true)
        {
            SceneReferenceController.SR.lensController.ToggleBiomeLens(false);
        }
        if (SceneReferenceController.SR.lensController.fuelLensActive == true)
        {
            SceneReferenceController.SR.lensController.ToggleFuelLens(false);
        }
        if (SceneReferenceController.SR.lensController.habitatLensActive == true)
        {
            SceneReferenceController.SR.lensController.ToggleHabitatLens(false);
        }

    }

    /// <summary>
    /// Hides every highlight and key panel and switches off all active lenses without enabling
    /// another one.
    /// </summary>
    public void ResetAllLensUI()
    {
        SetLensButtonLockHighlights(LensController.Lenses.allLenses, false);
        SetLensKeyInfoPanels(LensController.Lenses.allLenses, false);
        TurnAllActiveLensesOff();
    }

    /// <summary>
    /// Shows or hides one lens's key and fills it. Because the shared background is hidden on every
    /// call, disabling any single lens also hides it, and only the resource, fuel, air quality and
    /// recreation enable branches turn it back on.
    /// </summary>
    private void SetLensKeyInfoPanels(LensController.Lenses lens, bool enabled)
    {
        persistentLensBackground.SetActive(false);
        switch (lens)
        {
            case LensController.Lenses.o2:
                if (enabled == true)
                {                  
                    oxygenLensKeyPanel.SetActive(true);
                    SetOxygenLensTexts();
                }
                else
                {
                    oxygenLensKeyPanel.SetActive(false);
                }
                break;

            case LensController.Lenses.power:
                if (enabled == true)
                {
                    powerLensKeyPanel.SetActive(true);
                    SetPowerLensTexts();
                }
                else
                {
                    powerLensKeyPanel.SetActive(false);
                }
                break;

            case LensController.Lenses.resource:
                if (enabled == true)
                {
                    persistentTitleText.text = "RESOURCES";
                    // resourceCategory has to be set before the refresh and subscriptions below,
                    // since both filter on it.
                    resourceCategory = ResourceCategory.Resource;
                    persistentLensBackground.SetActive(true);
                    resourceLensKeyPanel.SetActive(enabled);
                    // The sender and value passed here are placeholders; SetResourceLensKeyValues
                    // overwrites value with a freshly computed total for every row.
                    SetResourceLensKeyValues(new object(), 0);
                    // Runs after the refresh above, which rewrites each row's resourceType from
                    // resourceTypes, so subscriptions use the current types.
                    for (int i = 0; i < resourceLensInfos.Count; i++)
                    {
                        SetResourceLensSubscriptions(resourceLensInfos[i].resourceType, enabled);
                    }
                }
                else
                {
                    // Unsubscribes using the resourceCategory still stored from enabling, so the
                    // same category of lit resources is filtered.
                    resourceLensKeyPanel.SetActive(enabled);
                    for (int i = 0; i < resourceLensInfos.Count; i++)
                    {
                        SetResourceLensSubscriptions(resourceLensInfos[i].resourceType, enabled);
                    }
                }
                break;

            case LensController.Lenses.fuel:
                if (enabled == true)
                {
                    persistentTitleText.text = "FUEL";
                    // Fuel shares the resource panel and rows; setting the category to Fuel makes
                    // the refresh hide non-fuel rows and subscribe only to fuel resources.
                    resourceCategory = ResourceCategory.Fuel;
                    persistentLensBackground.SetActive(true);
                    resourceLensKeyPanel.SetActive(enabled);
                    SetResourceLensKeyValues(new object(), 0);
                    for (int j = 0; j < resourceLensInfos.Count; j++)
                    {
                        SetResourceLensSubscriptions(resourceLensInfos[j].resourceType, enabled);
                    }
                }
                else
                {
                    resourceLensKeyPanel.SetActive(enabled);
                    for (int j = 0; j < resourceLensInfos.Count; j++)
                    {
                        SetResourceLensSubscriptions(resourceLensInfos[j].resourceType, enabled);
                    }
                }
                break;

            case LensController.Lenses.crew:
                if (enabled == true)
                {
                    // Counts come straight from the crew list. Employed means a non-null workplace
                    // role, and unemployed means no role and not incapacitated. Example: 10 crew,
                    // 6 with a role, 1 incapacitated without a role gives 10, 6 and 3.
                    totalCrewCountTMP.text = SceneReferenceController.SR.crewManager.allCrew.Count.ToString();
                    employedCrewCountTMP.text = SceneReferenceController.SR.crewManager.allCrew.Where(x => x.crewWorkplaceRole != null).Count().ToString();
                    unemployedCrewCountTMP.text = SceneReferenceController.SR.crewManager.allCrew.Where(x => x.crewWorkplaceRole == null && x.IsCrewMemberIncapacitated == false).Count().ToString();
                    crewLensKeyPanel.SetActive(true);

                    // Each += adds one handler, so every enable needs a matching disable to avoid
                    // doubled updates.
                    SceneReferenceController.SR.crewManager.EmployedCrewEventHandler += employedCrewInfo.UpdateAmount;
                    SceneReferenceController.SR.crewManager.UnemployedCrewEventHandler += unemployedCrewInfo.UpdateAmount;
                    SceneReferenceController.SR.crewManager.TotalCrewEventHandler += totalCrewInfo.UpdateAmount;
                }
                else
                {
                    crewLensKeyPanel.SetActive(false);

                    // These removals mirror the three subscriptions in the enable branch.
                    SceneReferenceController.SR.crewManager.EmployedCrewEventHandler -= employedCrewInfo.UpdateAmount;
                    SceneReferenceController.SR.crewManager.UnemployedCrewEventHandler -= unemployedCrewInfo.UpdateAmount;
                    SceneReferenceController.SR.crewManager.TotalCrewEventHandler -= totalCrewInfo.UpdateAmount;
                }
                break;

            case LensController.Lenses.airQuality:
                if (enabled == true)
                {
                    // Air quality only shows its panel with a title; no counts are filled and no
                    // handlers are attached.
                    persistentTitleText.text = "AIR QUALITY";
                    persistentLensBackground.SetActive(true);
                    airQualityKeyPanel.SetActive(true);
                }
                else
                {
                    airQualityKeyPanel.SetActive(false);
                }
                break;

            case LensController.Lenses.biome:
                if (enabled == true)
                {
                    // The biome key is a static panel with nothing to fill.
                    biomePanel.SetActive(true);
                }
                else
                {
                    biomePanel.SetActive(false);
                }
                break;

            case LensController.Lenses.recreation:
                if (enabled == true)
                {
                    persistentTitleText.text = "RECREATION";
                    persistentLensBackground.SetActive(true);
                    recreationLensKeyPanel.SetActive(true);
                    // Filled once on opening; this case attaches no event handler.
                    UpdateRecreationLensUI();
                }
                else
                {
                    recreationLensKeyPanel.SetActive(false);
                }
                break;

            case LensController.Lenses.habitat:
                if (enabled == true)
                {
                    habitatKeyPanel.SetActive(true);
                    // Counts are recomputed from the biome and habitat lists on every opening.
                    UpdateHabitatLensUI();
                }
                else
                {
                    habitatKeyPanel.SetActive(false);
                }
                break;

            case LensController.Lenses.allLenses:
                // Only the false case does anything: it hides every panel and the shared
                // background, but removes no event handlers, which are detached only by the crew
                // and resource or fuel disable branches.
                if (enabled == false)
                {
                    oxygenLensKeyPanel.SetActive(false); 
                    powerLensKeyPanel.SetActive(false);
                    crewLensKeyPanel.SetActive(false);
                    resourceLensKeyPanel.SetActive(false);
                    airQualityKeyPanel.SetActive(false);
                    recreationLensKeyPanel.SetActive(false);
                    biomePanel.SetActive(false);
                    persistentLensBackground.SetActive(false);
                    habitatKeyPanel.SetActive(false);
                }
                break;
         }
    }

    /// <summary>
    /// Only clears highlights in the power grid inventory; it selects no grid itself.
    /// </summary>
    public void SelectPowerGridOnOpen()
    {
        powerGridInventory.inventoryBase.ResetAllHighlights();
    }

    /// <summary>
    /// Only clears highlights in the oxygen grid inventory; it selects no grid itself.
    /// </summary>
    public void SelectOxygenGridOnOpen()
    {
        oxygenGridInventory.inventoryBase.ResetAllHighlights();
    }

    #region Key sets
    /// <summary>
    /// Generator count comes from the list size; powered and unpowered counts come from power
    /// manager methods.
    /// </summary>
    public void SetPowerLensTexts()
    {
        powerGeneratorsTMP.text = SceneReferenceController.SR.powerManager.allPowerGenerators.Count().ToString();
        poweredBuildingsTMP.text = SceneReferenceController.SR.powerManager.GetPoweredBuildings().ToString();
        unpoweredBuildingsTMP.text = SceneReferenceController.SR.powerManager.GetUnpoweredBuildings().ToString();
    }

    public void SetOxygenLensTexts()
    {
        // Called before the oxygen manager fields are read below, so whatever it updates is in
        // place for the texts.
        SceneReferenceController.SR.oxygenManager.UpdateOxygenLensRelatedInformation();
        oxygenGeneratorsCount.text = SceneReferenceController.SR.oxygenManager.oxygenGenModules.Count().ToString();
        oxygenatedBuildingsCount.text = SceneReferenceController.SR.oxygenManager.oxygenatedBuildings.ToString();
        unoxygenatedBuildingsCount.text = SceneReferenceController.SR.oxygenManager.unoxygenatedBuildings.ToString();
        unsafeAirQualityCount.text = SceneReferenceController.SR.oxygenManager.buildingsWithUnsafeAir.ToString();
        dangerousAirQualityCount.text = SceneReferenceController.SR.oxygenManager.buildingsWithDangerousAir.ToString();
    }

    /// <summary>
    /// Uses the amounts cached in the CrewLensInfo entries by their event handlers, not a fresh
    /// scan of the crew list as the crew enable branch does.
    /// </summary>
    public void SetCrewLensTexts()
    {
        totalCrewCountTMP.text = totalCrewInfo.amount.ToString();
        employedCrewCountTMP.text = employedCrewInfo.amount.ToString();
        unemployedCrewCountTMP.text = unemployedCrewInfo.amount.ToString();
    }
    #endregion

    #region Resources key
    /// <summary>
    /// Sums ResourceAmount over resources of this type that are discovered or sonar-tagged,
    /// skipping null entries. Example: two such resources holding 30 and 50 give 80. For Unused6 it
    /// returns how many match instead, so two matches give 2.
    /// </summary>
    public int GetTotalResources(ResourceType type)
    {
        int total = 0;
        // Reads the full resourceList, while subscriptions use litResources, so totals can include
        // resources that never raise a change event here.
        List<Resource> resources = SceneReferenceController.SR.resourceManager.resourceList.Where(x => x.resourceType == type && (x.isDiscovered || x.IsTaggedBySonar == true)).ToList();
        if (type == ResourceType.Unused6)
            return resources.Count;
        for (int i = 0; i < resources.Count; i++)
        {
            if (resources[i] != null)
            {
                total += resources[i].ResourceAmount;
            }
        }

        return total;
    }

    /// <summary>
    /// Type arrives as an int and is compared to each lit resource's cast resourceType, together
    /// with the current resourceCategory. Every match gets SetResourceLensKeyValues added or
    /// removed as its change handler, so any single change rebuilds the whole key.
    /// </summary>
    public void SetResourceLensSubscriptions(int type, bool active)
    {

        List<Resource> tempResource = SceneReferenceController.SR.resourceManager.litResources.Where(x => (int)x.resourceType == type && x.resourceCategory == resourceCategory).ToList();
        if (active == true)
        {
            for (int i = 0; i < tempResource.Count; i++)
            {
                tempResource[i].ResourceValueChangeEvent += SetResourceLensKeyValues;
            }
        }
        else
        {
            for (int i = 0; i < tempResource.Count; i++)
            {
                tempResource[i].ResourceValueChangeEvent -= SetResourceLensKeyValues;
            }
        }
    }


    /// <summary>
    /// Matches the resource change event signature but ignores both arguments. For every row it
    /// recomputes the total, pushes it to the ResourceModel if one exists, and rewrites the row's
    /// visibility, texts, icon, type, category and colours from the prefab data.
    /// </summary>
    public void SetResourceLensKeyValues(object sender, int value)
    {
        for (int i = 0; i < resourceLensInfos.Count; i++)
        {
            value = GetTotalResources(resourceTypes[i]);

            ResourceModel resourceModel = SceneReferenceController.SR.resourceManager.resourceUIManager.GetResourceModel(resourceTypes[i]);

            // A type without a ResourceModel is skipped here but still gets its row filled below.
            if (resourceModel != null)
                resourceModel.LensAmount = value;

            // j indexes resourcePrefabs for this type and must be a valid index there, since every
            // line below reads resourcePrefabs[j].
            int j = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceTypes[i], false);

            //Hide the lens info when it is an unused resource or when it is not of this resource category
            if (SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[j].resourceScript.resourceCategory != resourceCategory || SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[j].resourceScript.resourceType == ResourceType.Unused6)
            {
                resourceLensInfos[i].gameObject.SetActive(false);
            }
            else
            {
                resourceLensInfos[i].gameObject.SetActive(true);
            }
            // The row's texts and icon are written even when it was just hidden, so it is already
            // current if it shows later.
            resourceLensInfos[i].resourceAmount.text = value.ToString();
            resourceLensInfos[i].resourceName.text = LocalizationManager.Localize(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[j].localizationKey);
            resourceLensInfos[i].icon.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[j].resourceSprite;
            // Storing the type on the row is what SetResourceLensSubscriptions later reads when
            // subscribing or unsubscribing.
            resourceLensInfos[i].resourceType = (int)resourceTypes[i];
            resourceLensInfos[i].resourceCategory = (int)SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[j].resourceScript.resourceCategory;
            // Colours follow the prefab's own category, not resourceCategory, so rows keep fuel or
            // resource orange whichever lens is open.
            if(resourceLensInfos[i].resourceCategory == (int)ResourceCategory.Fuel)
            {
                resourceLensInfos[i].icon.color = UIStyle.Instance.GetColour(UIColours.FuelOrange);
                resourceLensInfos[i].resourceName.color = UIStyle.Instance.GetColour(UIColours.FuelOrange);
                resourceLensInfos[i].backgroundImage.color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
                resourceLensInfos[i].fillImage.color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
            } 
            else
            {
                resourceLensInfos[i].icon.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                resourceLensInfos[i].resourceName.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                resourceLensInfos[i].backgroundImage.color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
                resourceLensInfos[i].fillImage.color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
            }
        }
    }
    #endregion

    #region Recreation Lens key
    public void UpdateRecreationLensUI()
    {
        // The percentage text is whatever GetPercentageRecreationCrew returns, converted with
        // ToString and suffixed with "%".
        crewRecreationPercentageText.text = SceneReferenceController.SR.crewManager.GetPercentageRecreationCrew().ToString() + "%";
        // Example: 12 crew, of whom 3 have a recreation role, gives "3/12".
        crewRecreationBreakdownText.text = SceneReferenceController.SR.crewManager.allCrew.Where(x => x.crewRecreationRole != null).ToList().Count().ToString() + "/" + SceneReferenceController.SR.crewManager.allCrew.Count.ToString();
        //Crew with a recreation role, shown as a fraction of the total crew count
    }
    #endregion
    #region Habitat Lens key
    /// <summary>
    /// Counts discovered habitats and those with a snapped building, shows the overall
    /// used/discovered pair, resets all counters and slots, then fills one slot per biome type from
    /// the generated biomes.
    /// </summary>
    public void UpdateHabitatLensUI()
    {
        List<Biome> generatedBiomes = SceneReferenceController.SR.biomeController.generatedBiomes.ToList();

        List<Habitat> allDiscoveredHabitats = SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats.Where(x => x.Discovered).ToList();

        // Used habitats are a subset of discovered ones, so a habitat with a building that is not
        // yet discovered is never counted.
        List<Habitat> allUsedHabitats = allDiscoveredHabitats.Where(x => x.hasSnappedBuilding).ToList();

        habitatsInUseItem.resourceAmount.text = string.Format("{0}/{1}", allUsedHabitats.Count, allDiscoveredHabitats.Count);


        // Resetting habitat totals each time we open our lens UI.
        SeaGrassDunesTotalHabs = 0;
        // These resets are needed because most cases below add to the counters instead of
        // assigning them.
        SeaGrassDunesUsedHabs = 0;
        KelpForestTotalHabs = 0;
        KelpForestUsedHabs = 0;
        CoralReefTotalHabs = 0;
        CoralReefUsedHabs = 0;
        AnomalousTotalHabs = 0;
        AnomalousUsedHabs = 0;
        DarkGlowsTotalHabs = 0;
        DarkGlowsUsedHabs = 0;
        VolcanicTotalHabs = 0;
        VolcanicUsedHabs = 0;

        // Slots start as "???", so a biome type that was never generated keeps that placeholder.
        for(int i = 0;i<biomeHabitatListingItems.Count; i++)
        {
            biomeHabitatListingItems[i].resourceName.text = "???";
            biomeHabitatListingItems[i].resourceAmount.text = "???";
        }


        int currentBiomeIndex = 0;
        for (int i = 0; i < generatedBiomes.Count; i++)
        {
            // IndexOf returns i while each Biome appears once; a repeated entry maps to its first
            // position, and habitats are matched against that index through biomeIndex.
            currentBiomeIndex = generatedBiomes.IndexOf(generatedBiomes[i]);

            switch(generatedBiomes[i].biomeType)
            {
                case BiomeTypes.SeaGrassDunes:
                    // Unlike the other cases, this one assigns rather than adds and skips the
                    // BiomeDiscovered check, so with two SeaGrassDunes biomes the slot reflects
                    // only the later one, with its name and total always shown.
                    SeaGrassDunesUsedHabs = allUsedHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                    SeaGrassDunesTotalHabs = allDiscoveredHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                    biomeHabitatListingItems[0].resourceName.text =LocalizationManager.Localize(generatedBiomes[currentBiomeIndex].biomeName);
                    biomeHabitatListingItems[0].resourceAmount.text = string.Format("{0}/{1}", SeaGrassDunesUsedHabs, SeaGrassDunesTotalHabs);
                    break;

                case BiomeTypes.KelpForest:
                    // Used counts add up over every KelpForest biome, discovered or not. Totals
                    // and the name are added only once a biome is discovered. Example: a
                    // discovered biome with 2 used of 5, followed by an undiscovered one with 1
                    // used, shows "2/5" then "3/??".
                    KelpForestUsedHabs += allUsedHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                    if (generatedBiomes[i].BiomeDiscovered == false)
                    {
                        // An undiscovered biome shows "??" for the total, and its name stays "???"
                        // unless an earlier discovered biome of this type already set it.
                        biomeHabitatListingItems[1].resourceAmount.text = string.Format("{0}/{1}", KelpForestUsedHabs, "??");
                    } else
                    {
                        KelpForestTotalHabs += allDiscoveredHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                        biomeHabitatListingItems[1].resourceName.text = LocalizationManager.Localize(generatedBiomes[currentBiomeIndex].biomeName);
                        biomeHabitatListingItems[1].resourceAmount.text = string.Format("{0}/{1}", KelpForestUsedHabs, KelpForestTotalHabs);
                    }
                    break;

                case BiomeTypes.CoralReef:
                    // Follows the same adding and discovery rules as the kelp case, written to
                    // slot 2.
                    CoralReefUsedHabs += allUsedHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                    if (generatedBiomes[i].BiomeDiscovered == false)
                    {
                        biomeHabitatListingItems[2].resourceAmount.text = string.Format("{0}/{1}", CoralReefUsedHabs, "??");
                    }
                    else
                    {
                        CoralReefTotalHabs += allDiscoveredHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                        biomeHabitatListingItems[2].resourceName.text = LocalizationManager.Localize(generatedBiomes[currentBiomeIndex].biomeName);
                        biomeHabitatListingItems[2].resourceAmount.text = string.Format("{0}/{1}", CoralReefUsedHabs, CoralReefTotalHabs);
                    }
                    break;

                case BiomeTypes.Anomalous:
                    // Follows the same adding and discovery rules as the kelp case, written to
                    // slot 3.
                    AnomalousUsedHabs += allUsedHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                    if (generatedBiomes[i].BiomeDiscovered == false)
                    {
                        biomeHabitatListingItems[3].resourceAmount.text = string.Format("{0}/{1}", AnomalousUsedHabs, "??");
                    }
                    else
                    {
                        AnomalousTotalHabs += allDiscoveredHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                        biomeHabitatListingItems[3].resourceName.text = LocalizationManager.Localize(generatedBiomes[currentBiomeIndex].biomeName);
                        biomeHabitatListingItems[3].resourceAmount.text = string.Format("{0}/{1}", AnomalousUsedHabs, AnomalousTotalHabs);
                    }
                    break;

                case BiomeTypes.DarkGlows:
                    // Follows the same adding and discovery rules as the kelp case, written to
                    // slot 4.
                    DarkGlowsUsedHabs += allUsedHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                    if (generatedBiomes[i].BiomeDiscovered == false)
                    {
                        biomeHabitatListingItems[4].resourceAmount.text = string.Format("{0}/{1}", DarkGlowsUsedHabs, "??");
                    }
                    else
                    {
                        DarkGlowsTotalHabs += allDiscoveredHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                        biomeHabitatListingItems[4].resourceName.text = LocalizationManager.Localize(generatedBiomes[currentBiomeIndex].biomeName);
                        biomeHabitatListingItems[4].resourceAmount.text = string.Format("{0}/{1}", DarkGlowsUsedHabs, DarkGlowsTotalHabs);
                    }
                    break;

                case BiomeTypes.Volcanic:
                    // Follows the same adding and discovery rules as the kelp case, written to
                    // slot 5, the last slot, so the listing needs at least six items.
                    VolcanicUsedHabs += allUsedHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                    if (generatedBiomes[i].BiomeDiscovered == false)
                    {
                        biomeHabitatListingItems[5].resourceAmount.text = string.Format("{0}/{1}", VolcanicUsedHabs, "??");
                    }
                    else
                    {
                        VolcanicTotalHabs += allDiscoveredHabitats.Where(x => x.biomeIndex == currentBiomeIndex).ToList().Count;
                        biomeHabitatListingItems[5].resourceName.text = LocalizationManager.Localize(generatedBiomes[currentBiomeIndex].biomeName);
                        biomeHabitatListingItems[5].resourceAmount.text = string.Format("{0}/{1}", VolcanicUsedHabs, VolcanicTotalHabs);
                    }
                    break;
            }
        }
    }
    #endregion

    #region GridManagement
    /// <summary>
    /// Passes the grid's UID to LensController; no panel or highlight here changes.
    /// </summary>
    public void OnClickPowerGridButton(string powerGridUID)
    {
        SceneReferenceController.SR.lensController.SetPowerGridLens(powerGridUID);
    }

    /// <summary>
    /// Passes the grid's UID to LensController; no panel or highlight here changes.
    /// </summary>
    public void OnClickOxygenGridButton(string oxygenGridUID)
    {
        SceneReferenceController.SR.lensController.SetOxygenGridLens(oxygenGridUID);
    }

    /// <summary>
    /// Hands the grid to the power grid inventory to refresh its shown details.
    /// </summary>
    public void UpdatePowerGridInformation(PowerGrid powerGrid)
    {
        powerGridInventory.UpdateGridInformation(powerGrid);
    }

    /// <summary>
    /// Hands the grid to the oxygen grid inventory to refresh its shown details.
    /// </summary>
    public void UpdateOxygenGridInformation(OxygenGrid oxygenGrid)
    {
        oxygenGridInventory.UpdateGridInformation(oxygenGrid);
    }

    /// <summary>
    /// ClearInventory runs before CreateInventory, so the buttons are rebuilt from the current
    /// allPowerGrids list on each call.
    /// </summary>
    public void GeneratePowerGridUIButtons()
    {
        powerGridInventory.inventoryBase.ClearInventory();
        powerGridInventory.CreateInventory(SceneReferenceController.SR.powerGridManager.allPowerGrids);
    }
    
    /// <summary>
    /// Same clear-then-create order as the power version, using allOxygenGrids.
    /// </summary>
    public void GenerateOxygenGridUIButtons()
    {
        oxygenGridInventory.inventoryBase.ClearInventory();
        oxygenGridInventory.CreateInventory(SceneReferenceController.SR.oxygenGridManager.allOxygenGrids);
    }
    #endregion
}
