/*
 * Holds the marine stabiliser modules and raises localized alerts on the negative outcome panel.
 * One alert is for a species already used by another stabiliser, the other for an undiscovered
 * species. GetListOfReplenishingSpecies works only when more than one stabiliser exists. It
 * narrows the stabilisers to those whose building shares the given stabiliser's parent biome.
 */
using Assets.SimpleLocalization;
using Parameters;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MarineStabiliserManager : MonoBehaviour
{
    public List<StabiliserModule> stabilisers = new List<StabiliserModule>();

    public void SpeciesInUseAlert()
    {
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel($"{LocalizationManager.Localize("_SpeciesUsedByOtherStabiliserText")}", OutcomePanels.Negative);
    }

    public void SpeciesUndiscoveredAlert()
    {
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel($"{LocalizationManager.Localize("_SpeciesUndiscoveredStabiliserText")}", OutcomePanels.Negative);
    }

    public List<int> GetListOfReplenishingSpecies(StabiliserModule stabiliser)
    {
        List<int> replentishingSpeciesList = new List<int>();
        if (SceneReferenceController.SR.stabiliserManager.stabilisers.Count > 1)
        {
            // Matches on the building's parent biome. The given stabiliser itself is included if
            // it is in the list.
            List<StabiliserModule> buildingModuleStabilisers = stabilisers.Where(x => x.buildingModule.buildingParentBiome == stabiliser.buildingModule.buildingParentBiome).ToList();

            for(int i = 0; i < buildingModuleStabilisers.Count; i++)
            {
                
            }

        }
        return replentishingSpeciesList;
    }
}
