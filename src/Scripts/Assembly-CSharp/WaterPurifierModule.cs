/*
 * Stops integrity degradation for buildings inside its area of effect while the purifier is fully
 * functional. When a building leaves range, its flag goes back to the value set by its biome. The
 * remaining building callbacks have no effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterPurifierModule : MonoBehaviour, IBuildingFunctions
{
    [SerializeField]
    private BuildingModule buildingModule;
    [SerializeField]
    private AreaOfEffectModule areaOfEffectModule;
    public void PurifyBuilding(List<BuildingModule> buildingModules)
    {
        // A purifier that is not fully functional leaves the flags unchanged; nothing clears them
        // again once it recovers.
        if (buildingModule.FullyFunctional)
        {
            for (int i = 0; i < buildingModules.Count; i++)
            {
                buildingModules[i].alwaysDegradeIntegrity = false;
            }
        }
    }
    public void BuildingModuleEnterRange(BuildingModule addedBuildingModule)
    {
    }
    public void BuildingModuleExitRange(BuildingModule removedBuildingModule)
    {
        // The biome's effect sets the default, so leaving range reverts to normal degradation for
        // that biome.
        removedBuildingModule.alwaysDegradeIntegrity = removedBuildingModule.buildingParentBiome.biomeEffect.alwaysDegradeIntegrity;
    }
    public void OnPrePlacement()
    {
    }
    public void OnCancelPrePlacement()
    {
    }
    public void OnPlacementComplete()
    {
    }
    public void OnConstructionComplete()
    {
    }
    public void OnFunctional()
    {
    }
    public void OnNonFunctional()
    {
    }
    public void OnSelect()
    {
    }
    public void OnDeselect()
    {
    }
    public void OnDestroyBuilding()
    {
    }
    public void OnNoEnergy()
    {
    }
    public void OnNoOxygen()
    {
    }
    public void OnManualPowerToggle(bool toggle)
    {
    }
    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }
    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
    }
    public ValidityResponse OnValidityCheck()
    {
        // Placement is always valid for this building.
        return new ValidityResponse(true, "");
    }
}
