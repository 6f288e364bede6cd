/*
 * Fills a habitat detail panel from either a Habitat or a fauna-trap inventory entry.
 * UpdateSurroundingElements shows the panel, sets the header icon and picks a title and
 * description by whether the habitant is missing or depleted; only when a habitant exists does it
 * write the rarity status and continue into UpdateSelectedHabitatUI. Both UpdateSelectedHabitatUI
 * overloads write a population count and then pass the AnimalDefinition to UpdateSelectedAnimalUI,
 * which fills and colours the top and bottom rows from rarity, specialist type and genome values.
 * Colours and sprites come from the UIStyle singleton and from the crew trait manager reached
 * through SceneReferenceController.SR.
 */
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectedHabitat : MonoBehaviour
{
    /// <summary>
    /// Root object of the panel; PanelStatus shows and hides it.
    /// </summary>
    [SerializeField] private GameObject selectedHabitatUI;
    public SurroundingElements surroundingElements;
    public TopRowElements topRowElements;
    public BottomRowElements bottomRowElements;

    /// <summary>
    /// The getter reads activeSelf, so it reports true whenever the root itself is enabled, even if
    /// a parent object is inactive.
    /// </summary>
    public bool PanelStatus
    {
        get => selectedHabitatUI.activeSelf;
        set => selectedHabitatUI.SetActive(value);
    }

    /// <summary>
    /// The nested groups are marked Serializable so Unity stores their public references as fields
    /// of this component in the inspector.
    /// </summary>
    [System.Serializable]
    public class SurroundingElements
    {
        public TextMeshProUGUI objectDescription;
        private GameObject objectStatusGameObject;
        public Text objectStatus;
        public Text objectName;
        public Image objectIcon;
        public Image objectIconBG;
        public Image objectImage;
    }

    [System.Serializable]
    public class TopRowElements
    {
        public TMP_Text fishName;
        public TMP_Text rarityRating;
        public Image nameBG;
        public Image rarityImage;
        public Image rarityBackground;
        public TMP_Text population;
        public Image populationBackground;
        public Image faunaIcon;
        public Image faunaBG;
    }

    [System.Serializable]
    public class BottomRowElements
    {
        public TMP_Text fishIndex;
        public TMP_Text lifespanPercentage;
        public Image lifespanIcon;
        public Image lifespanBGIcon;
        public Image lifespanBorderIcon;
        public TMP_Text aggressionPercentage;
        public Image aggressionIcon;
        public Image aggressionBGIcon;
        public Image aggressionBorderIcon;
        public TMP_Text specialistType;
        public Image specialistImage;
        public Image specialistBackground;
        public Image specialistIconBackground;
        public TMP_Text specialistPercentageChance;
        public Image specialistPercentageChanceBG;
        public Image specialistPercentageChanceIcon;
        public Image potencyFrame;
    }

    /// <summary>
    /// Entry point for a selected Habitat: it always turns the panel on and styles the header icon
    /// before writing any text.
    /// </summary>
    public void UpdateSurroundingElements(Habitat habitat)
    {
        PanelStatus = true;
        UIStyle uiStyle = UIStyle.Instance;
        surroundingElements.objectIconBG.color = uiStyle.GetColour(UIColours.Purple);
        surroundingElements.objectIcon.sprite = uiStyle.GetSprite(UISprites.Habitat);
        // The depleted case is tested first and guarded by the null check, because IsDepleted is
        // called on the habitant and a habitat without one must fall through to the plain title.
        if (habitat.habitant != null && habitat.habitant.IsDepleted())
        {
            surroundingElements.objectName.text = LocalizationManager.Localize("_DepletedHabitatTitle");
            surroundingElements.objectDescription.text = LocalizationManager.Localize("_DepletedHabitatDescription");

        }
        else if (habitat.habitant != null)
        {
            // The title joins two localized parts, giving a result of the form "<Habitat>: <animal
            // name>".
            surroundingElements.objectName.text = $"{LocalizationManager.Localize("_Habitat")}: {LocalizationManager.Localize(habitat.habitant.AnimalDefinition.GetNameLocalisationKey())}";
            surroundingElements.objectDescription.text = LocalizationManager.Localize(habitat.objectDescription);
        }
        else
        {
            surroundingElements.objectName.text = LocalizationManager.Localize("_Habitat");
            surroundingElements.objectDescription.text = LocalizationManager.Localize(habitat.objectDescription);
        }
        // With no habitant, the status text and both rows are left untouched, so they keep
        // whatever an earlier call wrote.
        if (habitat.habitant != null)
        {
            surroundingElements.objectStatus.text = LocalizationManager.Localize(habitat.habitant.AnimalDefinition.GetAnimalRarityString());
            UpdateSelectedHabitatUI(habitat);
        }
    }

    /// <summary>
    /// Requires habitat.habitant to be non-null; the call from UpdateSurroundingElements only
    /// happens after that check.
    /// </summary>
    public void UpdateSelectedHabitatUI(Habitat habitat)
    {
        topRowElements.population.text = $"{habitat.habitant.Population}";
        UpdateSelectedAnimalUI(habitat.habitant.AnimalDefinition);

    }
    /// <summary>
    /// Overload for a fauna-trap inventory entry: the population field shows availableAnimals
    /// instead of a habitat's live population.
    /// </summary>
    public void UpdateSelectedHabitatUI(FaunaTrapInventory.InventoryInfo animalInfo)
    {
        topRowElements.population.text = $"{animalInfo.availableAnimals}";
        UpdateSelectedAnimalUI(animalInfo.def);
    }
    /// <summary>
    /// Writes every animal-specific element of both rows. Rarity drives the name, rarity and fauna
    /// colours, the genome's specialist type drives the potency and specialist colours, and the
    /// trait from GetTrait drives the aggression icon.
    /// </summary>
    public void UpdateSelectedAnimalUI(AnimalDefinition animalDefinition)
    {
        UIStyle uiStyle = UIStyle.Instance;
        Color crewSpecialistColor = uiStyle.GetCrewSpecialistColour(animalDefinition.genomeData.genomeSpecialistType);
        Color crewSpecialistMutedColor = uiStyle.GetCrewSpecialistMutedColour(animalDefinition.genomeData.genomeSpecialistType);
        Color rarityColor = uiStyle.GetRarityColour(animalDefinition.animalRarity);
        Color rarityBGColor = uiStyle.GetRarityColour(animalDefinition.animalRarity, true);

        topRowElements.fishName.text = LocalizationManager.Localize(animalDefinition.animalNameLocalisationKey);
        topRowElements.rarityRating.text = $"{animalDefinition.GetAnimalRarityString()}";
        topRowElements.rarityImage.sprite = uiStyle.GetRaritySprite(animalDefinition.animalRarity);
        // The chained assignment gives the rarity and population backgrounds the same rarity
        // colour.
        topRowElements.rarityBackground.color = topRowElements.populationBackground.color = uiStyle.GetRarityColour(animalDefinition.animalRarity);
        topRowElements.fishName.color = rarityColor;
        topRowElements.nameBG.color = rarityBGColor;

        // "D3" pads the ID to at least three digits: an ID of 7 shows as "#007", while 1234 shows
        // as "#1234".
        bottomRowElements.fishIndex.text = "#" + animalDefinition.animalID.ToString("D3");

        bottomRowElements.lifespanPercentage.text = $"{animalDefinition.genomeData.Lifespan}";
        // The aggression label shows MutationChance as a percentage.
        bottomRowElements.aggressionPercentage.text = $"{animalDefinition.genomeData.MutationChance}%";
        bottomRowElements.specialistType.text = $"{animalDefinition.genomeData.GetGenomeTypeKey()}";

        bottomRowElements.specialistPercentageChance.text = $"{animalDefinition.genomeData.GenomePotency}%";
        bottomRowElements.specialistPercentageChance.color = crewSpecialistColor;
        bottomRowElements.specialistImage.sprite = uiStyle.GetSpecialistSprite(animalDefinition.genomeData.genomeSpecialistType);
        bottomRowElements.specialistPercentageChanceBG.color = crewSpecialistColor;

        bottomRowElements.specialistBackground.color = crewSpecialistColor;

        bottomRowElements.specialistIconBackground.color = crewSpecialistColor;

        if (animalDefinition.genomeData.Lifespan >= 0)
        {
            bottomRowElements.lifespanPercentage.color = uiStyle.GetColour(UIColours.DAFFEA);
            bottomRowElements.lifespanIcon.color = uiStyle.GetColour(UIColours.DAFFEA);
            bottomRowElements.lifespanBGIcon.color = uiStyle.GetColour(UIColours.Grey);
            bottomRowElements.lifespanBorderIcon.color = uiStyle.GetColour(UIColours.Grey);
        }
        else
        {
            bottomRowElements.lifespanPercentage.color = uiStyle.GetColour(UIColours.Red);
            bottomRowElements.lifespanIcon.color = uiStyle.GetColour(UIColours.Red);
            bottomRowElements.lifespanBGIcon.color = uiStyle.GetColour(UIColours.DarkRed);
            bottomRowElements.lifespanBorderIcon.color = uiStyle.GetColour(UIColours.DarkRed);
        }

        if (animalDefinition.genomeData.MutationChance <= 0)
        {
            bottomRowElements.aggressionPercentage.color = uiStyle.GetColour(UIColours.DAFFEA);
            bottomRowElements.aggressionIcon.color = uiStyle.GetColour(UIColours.DAFFEA);
            bottomRowElements.aggressionBGIcon.color = uiStyle.GetColour(UIColours.Grey);
            bottomRowElements.aggressionBorderIcon.color = uiStyle.GetColour(UIColours.Grey);
        }
        else
        {
            bottomRowElements.aggressionPercentage.color = uiStyle.GetColour(UIColours.Red);
            bottomRowElements.aggressionIcon.color = uiStyle.GetColour(UIColours.Red);
            bottomRowElements.aggressionBGIcon.color = uiStyle.GetColour(UIColours.DarkRed);
            bottomRowElements.aggressionBorderIcon.color = uiStyle.GetColour(UIColours.DarkRed);
        }

        bottomRowElements.potencyFrame.color = crewSpecialistColor;

        // MutationChance is negated before GetBonusColor so that a higher chance reads as a
        // penalty: a chance of 5 becomes -5 and shows red, and 0 stays neutral. Lifespan is passed
        // as is, so a positive value shows green. These are the last colours written to these
        // elements in this method.
        Color aggressionColor = GetBonusColor(-animalDefinition.genomeData.MutationChance);
        Color aggressionBGColor = GetBonusColor(-animalDefinition.genomeData.MutationChance, true);
        Color lifespanColor = GetBonusColor(animalDefinition.genomeData.Lifespan);
        Color lifespanBGColor = GetBonusColor(animalDefinition.genomeData.Lifespan, true);

        bottomRowElements.lifespanPercentage.color = lifespanColor;
        bottomRowElements.lifespanIcon.color = lifespanColor;
        bottomRowElements.lifespanBGIcon.color = lifespanColor;
        bottomRowElements.lifespanBorderIcon.color = lifespanBGColor;

        // The genome's trait selects the aggression icon sprite, the icon colour and the border
        // colour through the crew trait manager, so the icon's colour follows the trait rather
        // than aggressionColor.
        ECATrait genomeTrait = animalDefinition.genomeData.GetTrait();
        bottomRowElements.aggressionPercentage.color = aggressionColor;
        bottomRowElements.aggressionIcon.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(genomeTrait);
        bottomRowElements.aggressionIcon.sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(genomeTrait);
        bottomRowElements.aggressionBGIcon.color = aggressionColor;
        bottomRowElements.aggressionBorderIcon.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(genomeTrait);

        // The fauna icon and its background follow the animal's rarity, like the name above.
        topRowElements.faunaBG.color = rarityBGColor;
        topRowElements.faunaIcon.color = uiStyle.GetRarityColour(animalDefinition.animalRarity);
    }

    /// <summary>
    /// Maps the sign of a value to a colour pair: 0 gives the neutral DAFFEA or Grey, positive
    /// gives Green or DarkGreen, and negative gives Red or DarkRed. background selects the darker
    /// variant. The zero test is an exact float comparison, so any nonzero value, however small,
    /// counts as a bonus or penalty.
    /// </summary>
    private Color GetBonusColor(float value, bool background = false)
    {
        if (value == 0)
        {
            return background ? UIStyle.Instance.GetColour(UIColours.Grey) : UIStyle.Instance.GetColour(UIColours.DAFFEA);
        }
        else if (value > 0)
        {
            return background ? UIStyle.Instance.GetColour(UIColours.DarkGreen) : UIStyle.Instance.GetColour(UIColours.Green);
        }
        else
        {
            return background ? UIStyle.Instance.GetColour(UIColours.DarkRed) : UIStyle.Instance.GetColour(UIColours.Red);
        }
    }
}
