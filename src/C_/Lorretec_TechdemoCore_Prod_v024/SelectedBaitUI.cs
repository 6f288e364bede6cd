/*
 * Shows the bait chosen for a capture: its localized name, its rarity, how many of that animal
 * type are available, and rarity colours on the frame pieces. UpdateUI fills the panel from a
 * definition, while UpdateBaitUI fills it from an animal instance and also shows its population
 * status. SetToBasicBait swaps to the no-bait view. The available count comes from scanning the
 * wildlife acquisition manager's type listings.
 */
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectedBaitUI : MonoBehaviour
{
    [SerializeField]
    private GameObject selectedBaitObject;
    [SerializeField]
    private GameObject noBaitObject;
    [SerializeField]
    private GameObject baitRequiredObject;
    /// <summary>
    /// When set, each update shows the bait-required view and hides the no-bait view. When clear,
    /// the update methods touch neither object.
    /// </summary>
    [SerializeField]
    private bool _isBait;
    [SerializeField]
    private TMP_Text baitNotRequiredText;
    [SerializeField]
    private TMP_Text baitName;
    [SerializeField]
    private TMP_Text baitRarity;
    [SerializeField]
    private TMP_Text baitAmount;
    [SerializeField]
    private TMP_Text stabilizedStatus;
    [SerializeField]
    private Image nameBG;
    [SerializeField]
    private Image rarityIcon;
    [SerializeField]
    private Image rarityBG;
    [SerializeField]
    private Image stabilizedBG;
    [SerializeField]
    private Image amountFrame;
    [SerializeField]
    private Image genomeIcon;
    [SerializeField]
    private Image genomeBG;
    [SerializeField]
    private Image highlight;
    [SerializeField]
    private Image highlightBG;
    
    /// <summary>
    /// Shows or hides the whole selected-bait object through its active state.
    /// </summary>
    public bool PanelStatus
    {
        get { return selectedBaitObject.activeSelf; }
        set { selectedBaitObject.SetActive(value); }
    }

    public void UpdateUI(AnimalDefinition animalDefinition)
    {
        if (_isBait == true)
        {
            baitRequiredObject.SetActive(true);
            noBaitObject.SetActive(false);
        }

        baitName.text =
            LocalizationManager.Localize(animalDefinition.GetNameLocalisationKey());
        
        baitRarity.text =
            LocalizationManager.Localize(animalDefinition.GetAnimalRarityString());

        baitAmount.text = string.Format("{0}", GetNumberOfBaitAvailable(animalDefinition));
        
        // The bool passed to GetRarityColour picks one of two rarity colours. Here true is used
        // for backgrounds and false for the name, icon and frame.
        nameBG.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, true);
        baitName.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, false);
        genomeBG.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, true);
        genomeIcon.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, false);
        rarityIcon.sprite = UIStyle.Instance.GetRaritySprite(animalDefinition.animalRarity);
        rarityBG.color = amountFrame.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, false);
    }

    public void UpdateBaitUI(AnimalInstance animal)
    {
        if (_isBait == true)
        {
            baitRequiredObject.SetActive(true);
            noBaitObject.SetActive(false);
        }

        // The view objects are switched before this check, so a null animal still flips to the
        // bait-required view but keeps the old texts and colours.
        if (animal == null)
        {
            return;
        }

        AnimalDefinition animalDefinition = animal.animalDefinition;
        
        baitName.text =
            LocalizationManager.Localize(animalDefinition.GetNameLocalisationKey());
        
        baitAmount.text = string.Format("{0}", GetNumberOfBaitAvailable(animalDefinition));

        nameBG.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, true);
        baitName.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, false);
        genomeBG.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, true);
        genomeIcon.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, false);
        // The highlight images are optional and are only recoloured when assigned.
        if (highlight != null)
        {
            highlight.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, false);
        }
        if (highlightBG != null)
        {
            highlightBG.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, true);
        }

        // An animal with no capture source, or one captured from a production module, counts as
        // infinite and uses the Stabilized colour. Any other animal reads its status text and
        // colour from the hunting module's target habitat.
        if (animal.capturedFrom == null || animal.capturedFrom.genomeProductionModule == true)
        {
            stabilizedStatus.text = LocalizationManager.Localize("_PopulationInfinite");
            stabilizedBG.color = UIStyle.Instance.GetHabitatStatusColour(Habitat.Habitant.PopulationStatus.Stabilized, false);

        }
        else
        {
            stabilizedStatus.text = animal.capturedFrom.genomeHuntingModule.targetHabitat.GetPopulationStatus();
            stabilizedBG.color = UIStyle.Instance.GetHabitatStatusColour(animal.capturedFrom.genomeHuntingModule.targetHabitat.habitant.CurrentPopulationStatus, false);

        }

        rarityBG.color = amountFrame.color = UIStyle.Instance.GetRarityColour(animalDefinition.animalRarity, false);
    }

    public void SetToBasicBait()
    {
        baitRequiredObject.SetActive(false);
        noBaitObject.SetActive(true);
        baitNotRequiredText.text = LocalizationManager.Localize("_BasicBaitKey");
        // Basic bait has no rarity here, so the frame takes a fixed UI colour instead.
        rarityBG.color = amountFrame.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
    }

    private int GetNumberOfBaitAvailable(AnimalDefinition animal)
    {
        int totalBaitNumber = 0;

        // The scan keeps going after a match, so if several listings share the animal ID the last
        // one's count is used. No match leaves 0.
        for (int i = 0; i < SceneReferenceController.SR.wildlifeAcquisitionManager.availableAnimalTypeListings.Count; i++)
        {
            if (SceneReferenceController.SR.wildlifeAcquisitionManager.availableAnimalTypeListings[i].animalID == animal.animalID)
            {
                totalBaitNumber = SceneReferenceController.SR.wildlifeAcquisitionManager.availableAnimalTypeListings[i].animals.Count;
            }
        }
        return totalBaitNumber;
    }
}
