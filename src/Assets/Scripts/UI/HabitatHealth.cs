/*
 * Refreshes a habitat health widget in two parts, a status panel and a slider, both coloured by
 * the habitant's current population status through UIStyle. UpdateHabitatHealth updates the status
 * first and then the slider. There is no null-habitat fallback, and the population percentage is
 * always shown.
 */
using System;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HabitatHealth : MonoBehaviour
{
    [Serializable]
    public class HealthStatus
    {
        [SerializeField] private Image frameColour;
        [SerializeField] private Image iconColour;
        [SerializeField] private TMP_Text healthStatusTMP;
        [SerializeField] private TMP_Text population;

        public void UpdateHealthStatus(Habitat habitat)
        {
            var uiStyle = UIStyle.Instance;
            frameColour.color = iconColour.color = uiStyle.GetHabitatStatusColour(habitat.habitant.CurrentPopulationStatus);
            healthStatusTMP.text = habitat.GetPopulationStatus();
            population.text = habitat.habitant.PopulationPercentString;
        }
    }

    [Serializable]
    public class HealthSlider
    {
        [SerializeField] private Slider healthSlider;
        [SerializeField] private Image healthSliderFill, healthSliderBackground;
    
        public void UpdateHealthSlider(Habitat habitat)
        {
            var uiStyle = UIStyle.Instance;
            var populationStatus = habitat.habitant.CurrentPopulationStatus;
            healthSliderFill.color = uiStyle.GetHabitatStatusColour(populationStatus);
            // Passing true gives the track its variant of the status colour, the same flag the
            // capture panel uses for slider backgrounds.
            healthSliderBackground.color = uiStyle.GetHabitatStatusColour(populationStatus, true);

            healthSlider.maxValue = 1;
            healthSlider.minValue = 0;
            // With the range fixed at 0 to 1, PopulationPercent fills the bar as a fraction; for
            // example, 0.75 fills three-quarters.
            healthSlider.value = habitat.habitant.PopulationPercent;
        }
    }

    public HealthStatus healthStatus;
    public HealthSlider healthSlider;

    public void UpdateHabitatHealth(Habitat habitat)
    {
        healthStatus.UpdateHealthStatus(habitat);
        healthSlider.UpdateHealthSlider(habitat);
    }
}
