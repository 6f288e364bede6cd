/*
 * Builds controllable vehicles at a factory building. ClickSpawnDrone checks the global unit cap,
 * the crew and power requirements and the resources, then charges the cost and starts
 * ProduceDrone. Each physics step adds 0.1 to the progress while the building is fully functional.
 * Once progress passes a target set by the building's efficiency score, the hangar door plays and
 * the unit is spawned. Cancelling stops the coroutine and refunds the cost. Progress and the
 * target time are saved, and a load resumes production when it was running.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class VehicleManufacturingModule : MonoBehaviour, ISaveable
{
    /// <summary>
    /// Raised with the building module as sender and the new count.
    /// </summary>
    public EventHandler<int> OnProducedVehiclesChange;
    public BuildingModule buildingModule;
    public GameObject droneSpawnPoint;
    public GameObject droneIdleRestingPoint;
    [HideInInspector]
    public ResourceController resourceController;
    public BuildingManager buildingManager;
    public ControllableUnitManager controllableUnitManager;
    public ControllableUnit droneToBeProduced;
    public Transform droneParent;
    /// <summary>
    /// This is the backing field. Writing it directly, as LoadData does, raises no change event.
    /// </summary>
    public int numOfProducedVehicles;
    public int maxVehicles = 5;
    public int vehicleTypeToSpawn;

    [SerializeField]
    private float baseProductionTime;

    public bool isProducing;
    private Coroutine produceDroneCoroutine;

    [HideInInspector]
    public float currentProductionPercentage;

    public int NumOfProducedVehicles
    {
        get => numOfProducedVehicles;
        set
        {
            numOfProducedVehicles = value;
            // Setting the property always notifies listeners, even when the value is unchanged.
            OnProducedVehiclesChange?.Invoke(buildingModule, value);
        }
    }

    public void ClickSpawnDrone(int vehicleID)
    {
        // The global cap is checked first. A full fleet stops the request before any crew, power
        // or resource check.
        if (SceneReferenceController.SR.controllableUnitManager.controllableUnits.Count >= SceneReferenceController.SR.controllableUnitManager.CurrentMaxSubmarineAmount)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_SubCapacityMetAlertText", OutcomePanels.Invalid);
            return;
        }
        vehicleTypeToSpawn = vehicleID;
        // Resources are deducted only after production has started; a failed check leaves
        // resources untouched.
        if (ValidateDrone() && controllableUnitManager.CheckResourcesForSubmarine(vehicleTypeToSpawn))
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SetDroneUI(this);
            // Picks the first prefab whose submarine type equals the requested ID.
            droneToBeProduced = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.controllableUnitPrefabs.FirstOrDefault(x => (int)x.controllableUnitScript.submarineType == vehicleID).controllableUnitScript;

            CalculateVehicleManufacturingSpeedFromScore();
            produceDroneCoroutine = StartCoroutine(ProduceDrone());
            controllableUnitManager.DeductPlayerResourcesForSubmarine(vehicleTypeToSpawn, true);
            SceneReferenceController.SR.menuController.menuControllerBuilding.HideBuildingCost();
            SceneReferenceController.SR.menuController.menuControllerClickableObject.vehicleConstructionProgressText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_WaitingToConstructDroneText");
        }
    }

    public void CancelDroneProduction(int vehicleID)
    {
        // The flag is cleared and the coroutine stopped before the refund, so no further progress
        // or spawn can follow.
        isProducing = false;
        if (produceDroneCoroutine != null) StopCoroutine(produceDroneCoroutine);
        currentProductionPercentage = 0f;
        controllableUnitManager.RefundCostFromCancelledDroneConstruction(vehicleID);
        SceneReferenceController.SR.menuController.menuControllerBuilding.HideBuildingCost();
        SceneReferenceController.SR.menuController.menuControllerClickableObject.CompleteDroneProduction();
    }

    IEnumerator ProduceDrone()
    {
        isProducing = true;

        while (isProducing)
        {
            // Each loop iteration is one physics step.
            yield return new WaitForFixedUpdate();

            if (!buildingModule.FullyFunctional)
            {
                // While the building is not fully functional, progress holds and the loop keeps
                // waiting.
                yield return null;
            }
            else
            {
                // Progress adds 0.1 per physics step, so a target of 500 takes just over 5000
                // steps.
                currentProductionPercentage += 0.1f;

                //checks if the UI is opened with the right vehicle factory
                if (buildingModule == SceneReferenceController.SR.clickController.ClickedBuildingModule && isProducing)
                {
                    //Update the ui with the correct time
                    SceneReferenceController.SR.menuController.menuControllerClickableObject.DroneProductionUI(this, baseProductionTime, currentProductionPercentage);
                }

                // The comparison is strict, so progress must exceed the target, not just reach it.
                if (currentProductionPercentage > baseProductionTime)
                {
                    buildingModule.childBuildingPrefab.animationController.Play("VehicleHangar_Door");
                    currentProductionPercentage = 0f;
                    isProducing = false;
                    SceneReferenceController.SR.menuController.menuControllerClickableObject.CompleteDroneProduction();
                    // The unit spawns at the spawn point, turned -90 degrees about Y from the
                    // building's asset rotation.
                    controllableUnitManager.SpawnDrone((SubmarineType)vehicleTypeToSpawn, droneSpawnPoint.transform.position, buildingModule.buildingAssets.transform.rotation * Quaternion.Euler(0,-90,0), SceneReferenceController.SR.buildingManager.centralHubModule, -1, false);
                    // The increment goes through the property, so OnProducedVehiclesChange fires.
                    NumOfProducedVehicles += 1;
                }
            }
        }
    }

    private bool ValidateDrone()
    {
        bool isDroneProductionPossible = false;

        // With the developer flag off, production is always allowed.
        if (DeveloperMode.DM.buildingsRequireCrewPowerOxygen)
        {
            // At least one workplace crew member is required.
            if (buildingModule.allWorkplaceCrew.Count > 0)
            {
                // Power must match the requirement exactly.
                if (buildingModule.RequiredPower == buildingModule.CurrentPower)
                {
                    isDroneProductionPossible = true;
                }
                else
                {
                    SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertNotEnoughPowerToProduceVehicleText", OutcomePanels.Invalid);
                }
            }
            else
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertNotEnoughCrewToProduceVehicleText", OutcomePanels.Invalid);
            }
        }
        else
        {
            isDroneProductionPossible = true;
        }

        return isDroneProductionPossible;
    }

    public void CalculateVehicleManufacturingSpeedFromScore()
    {
        float vehicleFactoryScore = buildingModule.buildingEfficiencyScore;

        // Efficiency score bands set the target progress: 80 to 100 gives 500, 60 to 80 gives 700,
        // 40 to 60 gives 800, 20 to 40 gives 900, and anything lower or out of range gives 1000. A
        // score of 65 gives 700.
        if (vehicleFactoryScore >= 80f && vehicleFactoryScore <= 100)
        {
            //Best
            baseProductionTime = 500;
        }
        else if (vehicleFactoryScore >= 60f && vehicleFactoryScore < 80f)
        {
            //Second best
            baseProductionTime = 700;
        }
        else if (vehicleFactoryScore >= 40f && vehicleFactoryScore < 60f)
        {
            //Mid
            baseProductionTime = 800;
        }
        else if (vehicleFactoryScore >= 20f && vehicleFactoryScore < 40f)
        {
            baseProductionTime = 900;
        }
        else if (vehicleFactoryScore >= 0f && vehicleFactoryScore < 20f)
        {
            //Worst
            baseProductionTime = 1000;
        }
        else
        {
            //Worst
            baseProductionTime = 1000;
        }
    }

    public object SaveData()
    {
        SavableEntityData savableEntityData = new SavableEntityData
        {
            numOfProducedVehicles = numOfProducedVehicles,
            maxVehicles = maxVehicles,
            vehicleTypeToSpawn = vehicleTypeToSpawn,
            baseProductionTime = baseProductionTime,
            isProducing = isProducing,
            currentProductionPercentage = currentProductionPercentage,
        };

        return savableEntityData;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData savableEntityData = (SavableEntityData)loadData;

        numOfProducedVehicles = savableEntityData.numOfProducedVehicles;
        maxVehicles = savableEntityData.maxVehicles;
        vehicleTypeToSpawn = savableEntityData.vehicleTypeToSpawn;
        baseProductionTime = savableEntityData.baseProductionTime;
        isProducing = savableEntityData.isProducing;
        currentProductionPercentage = savableEntityData.currentProductionPercentage;
        // Manager references are fetched from the scene again on load.
        controllableUnitManager = SceneReferenceController.SR.controllableUnitManager;
        buildingManager = SceneReferenceController.SR.buildingManager;

        // A load resumes production from the saved progress and target, without recalculating the
        // target from the score.
        if (isProducing)
        {
            produceDroneCoroutine = StartCoroutine(ProduceDrone());
        }
    }
    [Serializable]
    public struct SavableEntityData
    {
        public int numOfProducedVehicles;
        public int maxVehicles;
        public int vehicleTypeToSpawn;
        public float baseProductionTime;
        public bool isProducing;
        public float currentProductionPercentage;
    }
}
