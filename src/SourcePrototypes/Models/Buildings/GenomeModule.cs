/*
 * Produces a single animal resource of a fixed species while the building is fully functional, and
 * withdraws it when the building is not. OnFunctional, OnNonFunctional, efficiency score changes
 * and loading all call UpdateAnimalProduced. That method creates or removes the instance through
 * the wildlife acquisition manager and raises OnFishProductionUpdated on each change. The
 * instance's unique id is kept in animalId and saved alongside the instance, so a recreated animal
 * is requested under the same id.
 */
using UnityEngine;
using System;
using Achievements;

public class GenomeModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    public BuildingModule buildingModule;
    public AnimalDefinition animalDefinition;

    public bool requiresTrench;
    
    /// <summary>
    /// True whenever an instance exists, whether or not it is assigned.
    /// </summary>
    public bool IsProducing => producedAnimal != null;
    
    /// <summary>
    /// Empty until the first instance is created; after that it holds that instance's uniqueId and
    /// is passed back to AddAnimalResource.
    /// </summary>
    private string animalId;
    private AnimalInstance producedAnimal;

    private bool isFullyFunctional;
    

    #region Inherited Save Data
    [Serializable]
    public struct SavableEntityData
    {
        public string producedAnimal;
        public string animalId;
    }
    #endregion

    public event EventHandler<BuildingModule> OnFishProductionUpdated;

    private void OnEnable()
    {
        buildingModule.OnBuildingEfficiencyScoreChange += BuildingModuleOnOnBuildingEfficiencyScoreChange;
    }

    private void OnDisable()
    {
        buildingModule.OnBuildingEfficiencyScoreChange -= BuildingModuleOnOnBuildingEfficiencyScoreChange;
    }

    /// <summary>
    /// Delegates to the produced instance only when it is assigned; otherwise the result is Idle.
    /// </summary>
    public GenomeHuntingModule.CapturedFaunaUsage GetUsage()
    {
        if (InUse()) {
            return producedAnimal.GetUsage();
        }        
        return GenomeHuntingModule.CapturedFaunaUsage.Idle;
    }

    public bool InUse() {
        var producedAnimal = this.producedAnimal;
        return producedAnimal != null && producedAnimal.isAssigned;
    }

    /// <summary>
    /// An efficiency change re-runs the production check, but creating or removing the instance
    /// still depends only on isFullyFunctional.
    /// </summary>
    private void BuildingModuleOnOnBuildingEfficiencyScoreChange(object sender, EventArgs e)
    {
        UpdateAnimalProduced();
    }

    /// <summary>
    /// Repeated calls in the same state change nothing and raise no event.
    /// </summary>
    private void UpdateAnimalProduced()
    {
        if (isFullyFunctional)
        {
            if (producedAnimal == null)
            {
                producedAnimal = SceneReferenceController.SR.wildlifeAcquisitionManager.AddAnimalResource(animalDefinition, buildingModule, animalId);
                animalId = producedAnimal.uniqueId;
                OnFishProductionUpdated?.Invoke(this, buildingModule);
            }
        }
        else
        {
            if (producedAnimal != null)
            {
                SceneReferenceController.SR.wildlifeAcquisitionManager.RemoveAnimalResource(producedAnimal);
                producedAnimal = null;
                OnFishProductionUpdated?.Invoke(this, buildingModule);
            }
        }
    }

    #region Inherited Save

    public object SaveData()
    {
        var producedId = producedAnimal != null ? producedAnimal.uniqueId : string.Empty;

        return new SavableEntityData()
        {
            producedAnimal = producedId,
            animalId = animalId
        };
    }

    public void LoadData(object loadData)
    {
        var data = (SavableEntityData)loadData;

        // The id is restored even when no instance was saved, so UpdateAnimalProduced can recreate
        // the animal under the same id.
        animalId = data.animalId;
        if (!string.IsNullOrEmpty(data.producedAnimal))
        {
            producedAnimal = SceneReferenceController.SR.wildlifeAcquisitionManager.GetAnimalFromId(data.producedAnimal);
        }

        buildingModule.BuildingFullyFunctionalCheck();
        // Creates or removes the instance according to isFullyFunctional after the functional
        // check.
        UpdateAnimalProduced();
    }

    #endregion

    public void OnPrePlacement() { }
    public void OnCancelPrePlacement() { }
    public void OnPlacementComplete() { }

    public void OnConstructionComplete()
    {
        if(requiresTrench)
            AchievementManager.UnlockAchievement(Achievement.Id22_Delve);
    }

    public void OnFunctional()
    {
        isFullyFunctional = true;
        UpdateAnimalProduced();
    }

    public void OnNonFunctional()
    {
        isFullyFunctional = false;
        UpdateAnimalProduced();
    }

    public void OnSelect() { }
    public void OnDeselect() { }
    /// <summary>
    /// Destruction is handled as a loss of function, which removes the produced animal.
    /// </summary>
    public void OnDestroyBuilding() {
        OnNonFunctional();
    }
    public void OnNoEnergy() { }
    public void OnNoOxygen() { }

    public void OnManualPowerToggle(bool toggle)
    {
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule) { }
    public void OnConnectionCompleteFemale(BuildingModule buildingModule) { }

    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }
}
