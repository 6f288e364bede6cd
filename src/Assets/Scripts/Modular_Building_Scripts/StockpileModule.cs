/*
 * Implements the building lifecycle interface only to adjust storage capacity. When construction
 * completes, it raises the maximum storage of its stockpile type by maxStockpileIncreaseAmount and
 * refreshes the resources menu. When the building is destroyed after completion, it lowers that
 * maximum by the same amount. The other callbacks are empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class StockpileModule : MonoBehaviour, IBuildingFunctions
{
    public BuildingModule buildingModule;
    
    [Header("Stockpile Information")]
    public StockpileTypeEnum stockpileType;
    public int maxStockpileIncreaseAmount;
    public List<StockpileResource> allStockpileResources = new List<StockpileResource>();

    // Start is called before the first frame update
    private void Start()
    {

    }

    public void AddResourceToModel()
    {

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
        SceneReferenceController.SR.resourceController.AddResourceTypeMaxStorage(stockpileType, maxStockpileIncreaseAmount);

        SceneReferenceController.SR.resourceController.UpdateResourcesMenu();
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
        // The reduction applies only once the building has reached ConstructionComplete, matching
        // the increase made in OnConstructionComplete. A stockpile adding 20 on completion removes
        // 20 here, and one destroyed before completion changes nothing.
        if (buildingModule.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            SceneReferenceController.SR.resourceController.AddResourceTypeMaxStorage(stockpileType, -maxStockpileIncreaseAmount);
            SceneReferenceController.SR.resourceController.UpdateResourcesMenu();
        }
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
        // Always reports the building as valid, with an empty message.
        return new ValidityResponse(true, "");
    }
    
}
