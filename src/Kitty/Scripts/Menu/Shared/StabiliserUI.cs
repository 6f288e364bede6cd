/*
 * Shows a stabiliser's covered habitats as one slider of total population against total maximum
 * population, coloured and labelled by an aggregate population status.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StabiliserUI : MonoBehaviour
{
    [SerializeField] private UIStyle style;
    [SerializeField] private TMP_Text status;
    [SerializeField] private Slider stabiliserAvgHealthSlider;
    [SerializeField] private Image sliderFill;
    [SerializeField] private Image sliderBG;
    [SerializeField] private Image statusFrame;
    public void UpdateSliderUI(StabiliserModule sm)
    {
        int maxPop = 0;
        int pop = 0;
        // Every habitat in aoeHabitats must have a habitant, because both sums read from it
        // directly.
        for (int i = 0; i < sm.aoeHabitats.Count; i++)
        {
            maxPop += sm.aoeHabitats[i].habitant.maxPopulation;
            pop += sm.aoeHabitats[i].habitant.Population;
        }
        // The local named status hides the text field, so the field is written as this.status
        // below.
        double status = System.Math.Round((float)pop / (float)maxPop, 1);


        stabiliserAvgHealthSlider.maxValue = maxPop;
        stabiliserAvgHealthSlider.minValue = 0;
        stabiliserAvgHealthSlider.value = pop;
        // A fully functional building shows Stabilized. Otherwise the status is Idle, or Depleting
        // as soon as any covered habitat is depleting.
        Habitat.Habitant.PopulationStatus aggregateStatus = Habitat.Habitant.PopulationStatus.Stabilized;
        //set idle if not working
        if (!sm.buildingModule.FullyFunctional)
        {
            aggregateStatus = Habitat.Habitant.PopulationStatus.Idle;

            foreach (var h in sm.aoeHabitats)
            {
                if(h.habitant.CurrentPopulationStatus == Habitat.Habitant.PopulationStatus.Depleting)
                {
                    aggregateStatus = Habitat.Habitant.PopulationStatus.Depleting;
                    break;
                }
            }
        }
        
        sliderFill.color = statusFrame.color = style.GetHabitatStatusColour(aggregateStatus);
        sliderBG.color = style.GetHabitatStatusColour(aggregateStatus, true);

        // The label shows the enum name, for example "Idle".
        this.status.text = string.Format("{0}", aggregateStatus);
    }
}
