/*
 * Drives one tier panel of the tech tree. The panel shows discovered biomes against the tier's
 * biome requirement, toggles the unlock panel and next-unlock objects, writes the tier name into
 * text fields, and spends research data when the tier is unlocked. The cost text is written in
 * Start, again in Initialise, and on every new-biome event from the biome controller. Setting
 * TierUnlocked or TierNameString pushes the value into the UI at once. UnlockTier checks and
 * deducts tierUnlockCost unless god mode is on, then hides the unlock panel.
 */
using TorsaRex.MenuControllerFiles;
using SRDebugger.Services;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TierGroupInfo : MonoBehaviour, IInitialise
{
    public int tierNumber;

    /// <summary>
    /// This flag is separate from isTierUnlocked; UnlockTier sets only isTierUnlocked and leaves
    /// this one and its UI untouched.
    /// </summary>
    bool tierUnlocked;
    public bool TierUnlocked
    {
        get
        {
            return tierUnlocked;
        }
        set
        {
            tierUnlocked = value;
            SetUILockState(value);
        }
    }

    string tierNameString;
    public string TierNameString
    {
        get
        {
            return tierNameString;
        }
        set
        {
            tierNameString = value;
            SetText(value);
        }
    }

    [Tooltip("List of objects to display when the tier is in a locked state.")]
    [SerializeField]
    private List<GameObject> lockedGameobjects = new List<GameObject>();

    [Tooltip("List of objects to display when the tier is in a unlocked state.")]
    [SerializeField]
    private List<GameObject> unlockedGameobjects= new List<GameObject>();

    [Tooltip("List of objects to display when the tier is in a next to unlock state.")]
    [SerializeField]
    private List<GameObject> nextUnlockGameobjects = new List<GameObject>();

    [Tooltip("List of UI text elements to display the tier name.")]
    [SerializeField]
    private List<Text> tierNameTexts = new List<Text>();

    /// <summary>
    /// Research data taken from the controller's total by UnlockTier.
    /// </summary>
    public int tierUnlockCost;
    public bool isTierUnlocked;

    public Text tierUnlockButtonText;
    public Text tierCostText;

    public string tierGroupLocalisationKey;
    public GameObject unlockTierButtonGameObject;

    public GameObject tierContentParent;

    public GameObject UnlockTierParent;

    [Tooltip("List of tech tree slot positions")]
    [SerializeField]
    public List<TechTreeSlot> slotPositions = new List<TechTreeSlot>();

    public GameObject linesParentGameObject;

    public GameObject insufficientResearchObject;

    private void Start()
    {
        // tierNumber indexes tierBiomeRequirements and must be in range; with 3 biomes discovered
        // and a requirement of 5, the text reads "3 / 5".
        tierCostText.text = string.Format("{0} / {1}", SceneReferenceController.SR.biomeController.DiscoveredBiomes , SceneReferenceController.SR.techTreeController.tierBiomeRequirements[tierNumber].ToString());

    }

    public void Initialise(bool isLoaded)
    {
        UpdateUnlockText(this, null);
        // Each call adds another subscription, so calling Initialise twice makes every biome
        // discovery update the text twice.
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome += UpdateUnlockText;
    }

    private void UpdateUnlockText(object sender, Biome newBiome)
    {
        tierCostText.text = string.Format("{0} / {1}", SceneReferenceController.SR.biomeController.DiscoveredBiomes, SceneReferenceController.SR.techTreeController.tierBiomeRequirements[tierNumber].ToString());
    }

    public void SetNextUnlockUIGameobjects(bool active)
    {
        for(int i = 0; i< nextUnlockGameobjects.Count; i++)
        {
            nextUnlockGameobjects[i].SetActive(active);
        }
    }

    private void SetUILockState(bool state)
    {
        // A true state hides the unlock panel and a false one shows it.
        UnlockTierParent.SetActive(!state);
    }

    private void SetText(string stringValue)
    {
        for(int i = 0; i < tierNameTexts.Count; i++)
        {
            if(tierNameTexts[0].gameObject.activeSelf)
            {
                tierNameTexts[i].text = stringValue;
            }
        }
    }

    public void GenerateSlotPositions()
    {
        slotPositions.Clear();
        for(int i = 0; i < 20; i++)
        {
            GameObject slotObject = new GameObject();
        }


    }

    public void UnlockTier()
    {
        // God mode skips both the affordability check and the deduction.
        if (!DeveloperMode.DM.godMode)
        {
            // With 80 research data and a cost of 100, the method returns here and nothing
            // changes.
            if (SceneReferenceController.SR.techTreeController.TotalResearchData < tierUnlockCost)
            {
                return;
            }
        }

        isTierUnlocked = true;
        if (!DeveloperMode.DM.godMode)
        {
            // With 250 research data and a cost of 100, the total drops to 150 and the shared
            // science-point text shows 150.
            SceneReferenceController.SR.techTreeController.TotalResearchData -= tierUnlockCost;
            SceneReferenceController.SR.menuController.menuControllerTechTree.currentSciencePointCountText.text = SceneReferenceController.SR.techTreeController.TotalResearchData.ToString();
        }
        // The panel is hidden in both normal and god mode.
        UnlockTierParent.gameObject.SetActive(false);

    }
}
