/*
 * Fills one fauna card from a Habitat: the localized animal name, the population status and
 * percentage, rarity colour and icon, and status-coloured slider and frame. The slider normally
 * shows the population out of maxPopulation. When the habitat is snapped to a biomass generator,
 * UpdateUI hands off to UpdateBiomassUI, which shows the generator's remaining fuel burn time
 * instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FaunaInfoPrefab : MonoBehaviour
{
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text populationStatusText;
    [SerializeField] private TMP_Text populationNumbers;
    [SerializeField] private Image rarityBG;
    [SerializeField] private Image rarityIcon;
    [SerializeField] private Image statusFrame;
    [SerializeField] private Image sliderFill;
    [SerializeField] private Image sliderBG;
    [SerializeField] private Slider healthSlider;

    public void UpdateUI(Habitat habitat)
    {
        UIStyle uiStyle = UIStyle.Instance;

        nameText.text = Assets.SimpleLocalization.LocalizationManager.Localize(habitat.habitant.AnimalDefinition.GetNameLocalisationKey());
        populationStatusText.text = habitat.GetPopulationStatus();
        populationNumbers.text = habitat.habitant.PopulationPercentString;

        rarityBG.color = uiStyle.GetRarityColour(habitat.habitant.AnimalDefinition.animalRarity);
        rarityIcon.sprite = uiStyle.GetRaritySprite(habitat.habitant.AnimalDefinition.animalRarity);
        // The fill uses the true variant of the status colour, while the frame and slider
        // background share the false variant.
        var statusColour = uiStyle.GetHabitatStatusColour(habitat.habitant.CurrentPopulationStatus, true);
        // A Depleted population is drawn with the Depleting fill colour, so both states share one
        // fill colour while the frame still reflects Depleted.
        if (habitat.habitant.CurrentPopulationStatus == Habitat.Habitant.PopulationStatus.Depleted)
        {
            statusColour = uiStyle.GetHabitatStatusColour(Habitat.Habitant.PopulationStatus.Depleting, true);
        }
        sliderFill.color = statusColour;
        statusFrame.color = sliderBG.color = uiStyle.GetHabitatStatusColour(habitat.habitant.CurrentPopulationStatus, false);
        // The direction is reset on every call because the biomass path can leave it set to
        // RightToLeft from an earlier update.
        healthSlider.direction = Slider.Direction.LeftToRight;
        // The early return skips the population values, so for a biomass generator the slider
        // holds only fuel values.
        if (habitat.snappedBuildingModule.buildingType == BuildingTypesEnum.BiomassGenerator)
        {
            UpdateBiomassUI(habitat.snappedBuildingModule);
            return;
        }

        healthSlider.maxValue = habitat.habitant.maxPopulation;
        healthSlider.value = habitat.habitant.Population;

    }

    /// <summary>
    /// Reads the habitat from the building module, bm.snappedHabitat, rather than from the habitat
    /// passed to UpdateUI.
    /// </summary>
    private void UpdateBiomassUI(BuildingModule bm)
    {
        Habitat habitat = bm.snappedHabitat;
        var color = UIStyle.Instance;
        // While the habitant is not restoring, the slider is mirrored and drains from the right.
        if (!habitat.habitant.IsRestoring)
        {

            healthSlider.direction = Slider.Direction.RightToLeft;
        }
        // For example, a FuelBurnTime of 60 with 15 seconds remaining shows a quarter-full bar.
        healthSlider.maxValue = bm.powerGeneratorModule.FuelBurnTime;
        healthSlider.value = bm.powerGeneratorModule.remainingBurnTimeSeconds;
    }

}
