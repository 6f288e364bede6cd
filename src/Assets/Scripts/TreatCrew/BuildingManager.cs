/*
 * Keeps the scene's list of building modules and drives their upkeep. Initialise builds the cost
 * table through the CSV importer, then starts four coroutines. They apply volcanic heat damage,
 * send the nearest construction sub to buildings awaiting construction or marked for repair,
 * advance construction fill and countdown, and raise integrity while repairing. DestroyBuilding is
 * the entry point for removal: it checks CanDestroyBuilding, queues attachments for the end of the
 * frame, then hands tunnels to DestroyTunnel and every other building to DestroyNormalBuilding,
 * which unhooks it from crew, power, oxygen, production, lighting and tunnel bookkeeping before
 * resetting its terrain grid squares. Cost helpers turn rows of buildingCostList into
 * ResourceCapacity lists for building, repair and refund, and material helpers push float shader
 * values onto building or tunnel meshes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Drawing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// Implements IInitialise, and none of the update loops run until Initialise is called, because
/// that is the only place they are started.
/// </summary>
public class BuildingManager : MonoBehaviour, IInitialise
{
    
    /// <summary>
    /// Master list walked by every update loop and by the crew check. DestroyNormalBuilding and
    /// DestroyTunnel remove entries from it. Being an ObservableCollection, it raises
    /// CollectionChanged on each add or remove.
    /// </summary>
    public ObservableCollection<BuildingModule> buildingModules = new ObservableCollection<BuildingModule>();
    [HideInInspector]
    public List<BuildingModule> buildingsAwaitingConstruction = new List<BuildingModule>();
    [SerializeField]
    private AreaLightManager areaLightManager;
    [SerializeField]
    private ClickController clickController;
    [SerializeField]    
    private CrewManager crewManager;
    [SerializeField]
    private CloningManager cloningManager;
    [SerializeField]
    private SonarTowerManager sonarTowerManager;
    /// <summary>
    /// DestroyTunnel removes the resolved tunnel from this list.
    /// </summary>
    public List<TunnelModule> tunnels;

    public LayerMask tunnelConnectionBlockingLayer;

    

    [HideInInspector]
    public BuildingModule centralHubModule;
    public BuildingModule destroyedLab;

    [HideInInspector]
    public List<BuildingModule> livingQuartersModules;    
    /// <summary>
    /// DestroyTunnel removes the building module of each of a tunnel's connection prefabs from this
    /// list.
    /// </summary>
    public List<BuildingModule> tunnelConnectionPointModules;

    [HideInInspector]
    public CrewResourceRoom mainResourceRoom;

    [Header("Options")]
    [SerializeField]
    bool giveDestroyBuildingResourcesBack = true;

    [Header("Power Line Materials")]
    public Material powerLinePoweredMaterial;
    public Material powerLineConnectorConfirmationMaterial;
    public Material powerLineUnpoweredMaterial;
    public Material powerLineInvalidMaterial;

    #region Variables
    [Header("Building Integrity")]
    public int buildingIntegrityWarningThreshold = 40;
    public int buildingIntegrityDamagedThreshold = 20;

    /// <summary>
    /// Cached yield instruction reused by the heat loop, so each 30 second wait does not allocate a
    /// new object. WaitForSeconds counts scaled time.
    /// </summary>
    WaitForSeconds checkHullIntegrityDelay = new WaitForSeconds(30);
    /// <summary>
    /// Divisor for refunds of completed buildings in ReturnResources. The amount is divided as a
    /// float and truncated, e.g. cost 100 with divisor 3 refunds 33.
    /// </summary>
    public float resourceReturnDivision;
    /// <summary>
    /// Divisor applied by GetBuildingRepairCostList, e.g. build cost 45 with divisor 2 gives a
    /// repair cost of 22.
    /// </summary>
    public float resourceRepairDivision;

    public Action<BuildingModule> buildingConstructionFinished;

    [Header("Building Construction")]
    WaitForSeconds treatCrewDelay = new WaitForSeconds(.1f);
    const float treatCrewDelayDuration = 0.1f;
    #endregion

    #region Events
    /// <summary>
    /// Raised at the start of DestroyNormalBuilding with the building's type, and the next handler
    /// with the module itself. Tunnels removed through DestroyTunnel raise neither.
    /// </summary>
    public EventHandler<BuildingTypesEnum> buildingDestroyedEventHandler;
    public EventHandler<BuildingModule> buildingModuleDestroyedEventHandler;
    #endregion

    #region Cost
    [Header("Building Cost")]
    //main list containing costs for ALL buildings/attachments
    public BuildingResourceCostCSVImporter buildingResourceCostCSVImporter;
    /// <summary>
    /// Indexed first by building type cast to int, then by resource type index. A positive entry is
    /// that resource's cost. The ResourceCapacity getters return an empty list while this is null.
    /// </summary>
    public List<List<int>> buildingCostList;
    #endregion

    public GameObject damageParticleSystem;
    /// <summary>
    /// Invoked after DestroyNormalBuilding's manager cleanup, and in DestroyTunnel after the
    /// tunnel's GameObject is destroyed.
    /// </summary>
    public Action<BuildingModule> OnBuildingDestroyed;

    /// <summary>
    /// The cost table is generated before any loop starts. StartCoroutine runs each coroutine up to
    /// its first yield inside this call, so CheckAllBuildings makes its first pass and its first
    /// cost lookups right here.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        buildingResourceCostCSVImporter.GenerateCSVResourceCost();
        StartCoroutine(UpdateBuildingHullIntegrity());
        StartCoroutine(UpdateBuildingConstruction());        
        StartCoroutine(UpdateBuildingRepair());
        //Treat Crew        
        StartCoroutine(CheckAllBuildings());        
    }

    #region Integrity
    /// <summary>
    /// Waits 30 seconds, then every 30 seconds damages each qualifying building in a volcanic biome
    /// that is not cooled, and pulls out its workplace crew. Cooled buildings only have
    /// TakingHeatDamage cleared. Unlike the other loops, this one stays in a single while loop
    /// rather than restarting itself.
    /// </summary>
    IEnumerator UpdateBuildingHullIntegrity()
    {
        yield return checkHullIntegrityDelay;

        while (true)
        {
            
            for (int i = 0; i < buildingModules.Count; i++)
            {
                //Don't check buildings which don't need to be constructed or are under construction
                if (buildingModules[i].buildingRequiresConstruction && buildingModules[i].BuildingStage != 0 && buildingModules[i].BuildingStage != BuildingModule.BuildingConstructionStage.UnderConstruction
                    && !buildingModules[i].ImmuneToHeatDamage && buildingModules[i].buildingParentBiome != null && buildingModules[i].buildingParentBiome.biomeType == BiomeTypes.Volcanic)
                {
                    if (buildingModules[i].isCooled)
                    {
                        buildingModules[i].TakingHeatDamage = false;
                    }
                    else
                    {   
                        buildingModules[i].TakingHeatDamage = true;
                        // The crew manager is called only when workplace crew exist, so empty
                        // buildings skip it.
                        if (buildingModules[i].allWorkplaceCrew.Count > 0)
                        {
                            SceneReferenceController.SR.crewManager.crewAssignmentManager.RemoveAllCrewFromBuilding(buildingModules[i]);
                        }
                        // Example: integrity 60 with a biome effect strength of 5 leaves 55 after
                        // this pass.
                        buildingModules[i].BuildingIntegrity -= buildingModules[i].buildingParentBiome.biomeEffect.biomeEffectStrength;
                    }
                }
            }
            yield return checkHullIntegrityDelay;
        }
    }
    #endregion

    #region Treat Crew
    /// <summary>
    /// Every 0.1 seconds, refreshes darkness data and dispatches the nearest construction sub to
    /// any building that is awaiting construction, or marked for repair, with no unit yet and
    /// enough resources. It restarts itself as a new coroutine after each wait instead of looping.
    /// The catch logs any exception, so a failing pass still reaches the wait and the restart.
    /// </summary>
    IEnumerator CheckAllBuildings()
    {
        try
        {
            // Ranges and centres of the fully functional area lights, handed together to each
            // power line's darkness check below.
            List<float> bounds = SceneReferenceController.SR.pathController.areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(x => x.lightModule.GetLightRange()).ToList();
            List<Vector3> positions = SceneReferenceController.SR.pathController.areaLightManager.areaLightBuildingModules.Where(x => x != null && x.FullyFunctional).Select(x => x.transform.position).ToList();

            for (int i = 0; i < SceneReferenceController.SR.powerManager.powerLineBuildingModules.Count; i++)
            {
                // Darkness time is added from the previous pass's Lit value before Lit is
                // recomputed. A line that has just come into light still gets one last 0.1
                // increment.
                if (!SceneReferenceController.SR.powerManager.powerLineBuildingModules[i].Lit)
                {
                    SceneReferenceController.SR.powerManager.powerLineBuildingModules[i].TimeInDarkness += 0.1f;
                }
                // A power line counts as lit only when CheckAnyNodeInDarkness reports that no node
                // is in darkness.
                SceneReferenceController.SR.powerManager.powerLineBuildingModules[i].Lit = !SceneReferenceController.SR.powerManager.powerLineBuildingModules[i].powerLineModule.CheckAnyNodeInDarkness(bounds, positions);
            }
            for (int i = 0; i < buildingModules.Count; i++)
            {
                // Ordinary buildings only accumulate darkness here. This loop does not change
                // their Lit flag.
                if (!buildingModules[i].Lit)
                {

                    buildingModules[i].TimeInDarkness += 0.1f;
                }
                // The constructionUnits count of zero keeps a second sub from being sent to a
                // building that already has a construction unit.
                if (buildingModules[i].BuildingStage == BuildingModule.BuildingConstructionStage.AwaitingConstruction && buildingModules[i].constructionUnits.Count == 0)
                {
                    List<ResourceCapacity> costList = SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingModules[i].buildingType);
                    // A sub is sought only when the stockpile covers the whole cost list.
                    // Otherwise the building is retried on the next pass.
                    if (SceneReferenceController.SR.controllableUnitManager.resourceController.HasRequiredResources(costList))
                    {
                        ControllableUnit tempUnit = SceneReferenceController.SR.controllableUnitManager.GetNearestConstructionSub(buildingModules[i].gameObject.transform.position);
                        // A null result means no sub was found. The building stays as it is and is
                        // tried again 0.1 seconds later.
                        if (tempUnit != null)
                        {
                            SceneReferenceController.SR.controllableUnitManager.AssignSubToConstruction(tempUnit, buildingModules[i]);
                            buildingModules[i].AssignUnitToConstruction(tempUnit);
                        }
                    }
                }
                else if (buildingModules[i].currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.MarkedForRepair && buildingModules[i].repairUnits.Count == 0 && buildingModules[i].BuildingIntegrity < 100)
                {
                    // The repair cost is the build cost divided by resourceRepairDivision.
                    List<ResourceCapacity> costList = SceneReferenceController.SR.buildingManager.GetBuildingRepairCostList(buildingModules[i].buildingType);
                    if (SceneReferenceController.SR.controllableUnitManager.resourceController.HasRequiredResources(costList))
                    {
                        ControllableUnit tempUnit = SceneReferenceController.SR.controllableUnitManager.GetNearestConstructionSub(buildingModules[i].gameObject.transform.position);
                        if (tempUnit != null)
                        {
                            SceneReferenceController.SR.controllableUnitManager.AssignSubToRepairBuilding(tempUnit, buildingModules[i]);
                            buildingModules[i].AssignUnitToRepair(tempUnit);
                        }
                    }   
                }
            }   
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        // The yield sits outside the try because C# does not allow yield return inside a try block
        // that has a catch clause.
        yield return treatCrewDelay;

        StartCoroutine(CheckAllBuildings());
    }
    #endregion

    #region Construction
    /// <summary>
    /// Every 0.1 seconds, each building under construction that has at least one construction unit
    /// gets its shader fill updated and its remaining time counted down. CompleteConstruction is
    /// called once that time reaches zero or below. Buildings under construction with no unit stay
    /// frozen.
    /// </summary>
    IEnumerator UpdateBuildingConstruction()
    {
        for (int i = 0; i < buildingModules.Count; i++)
        {
            if (buildingModules[i].BuildingStage == BuildingModule.BuildingConstructionStage.UnderConstruction)
            {
                if (buildingModules[i].constructionUnits.Count > 0)
                {
                    //Fills in the material as it builds
                    buildingModules[i].buildingConstructionShaderFillAmount = buildingModules[i].buildingConstructionNormalFillAmount * buildingModules[i].childBuildingPrefab.height;
                    buildingModules[i].constructionMaterialInstance.SetFloat("_Fill", buildingModules[i].buildingConstructionShaderFillAmount);

                    // Above 4x time scale the step rises to 0.5 per tick. Example: a
                    // RemainingTimeToConstruct of 10 takes 100 ticks at normal speed, but 20 ticks
                    // when timeScale is above 4.
                    if (Time.timeScale > 4f)
                    {
                        buildingModules[i].RemainingTimeToConstruct -= 0.5f;
                    }
                    else
                    {
                        buildingModules[i].RemainingTimeToConstruct -= 0.1f;
                    }

                    if (buildingModules[i].RemainingTimeToConstruct <= 0)
                    {
                        buildingModules[i].CompleteConstruction();
                    }

                }
            }
        }
        yield return treatCrewDelay;

        StartCoroutine(UpdateBuildingConstruction());
    }
    #endregion

    #region Repair
    /// <summary>
    /// Every 0.1 seconds, each building in the Repairing state that has a repair unit gets its
    /// remaining time derived from current integrity. The repair completes when none is left, and
    /// integrity is raised by a step.
    /// </summary>
    IEnumerator UpdateBuildingRepair()
    {
        for (int i = 0; i < buildingModules.Count; i++)
        {
            if (buildingModules[i].currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Repairing)
            {
                if (buildingModules[i].repairUnits.Count > 0)
                {   

                    // Remaining time shrinks linearly as integrity rises. Example: timeToRepair 20
                    // at integrity 75 gives 20 - 0.75 * 20 = 5.
                    buildingModules[i].RemainingTimeToRepair = (buildingModules[i].timeToRepair) - ((buildingModules[i].buildingIntegrity / 100f) * buildingModules[i].timeToRepair);

                    if (buildingModules[i].RemainingTimeToRepair <= 0)
                    {                        
                        buildingModules[i].BuildingRepairComplete();
                    }

                    // Since the remaining time equals timeToRepair * (100 - integrity) / 100, the
                    // step works out to 100 / timeToRepair whatever the integrity. Example:
                    // timeToRepair 20 gives 25 / 5 = 5 points per tick. The int cast drops any
                    // fraction.
                    float diff = (100 - buildingModules[i].buildingIntegrity) / buildingModules[i].RemainingTimeToRepair;
                    buildingModules[i].BuildingIntegrity += (int)diff;
                }              
            }
        }
        yield return treatCrewDelay;

        StartCoroutine(UpdateBuildingRepair());
    }

    public void AddBuildingForDOT(BuildingModule bm, int dps, int integrityLimit)
    {
       
    }
    #endregion

    #region Destroy buildings and attachments
    /// <summary>
    /// Waits for the end of the frame, so the attachment is destroyed only after the parent's
    /// DestroyBuilding call has returned. It goes through the same CanDestroyBuilding check, with
    /// audio off.
    /// </summary>
    IEnumerator DestroyModuleAfterFrame(BuildingModule bm)
    {
        yield return new WaitForEndOfFrame();
        DestroyBuilding(bm, false);
    }

    /// <summary>
    /// Returns false with no side effects when CanDestroyBuilding refuses. Otherwise attachments
    /// are queued, and the building takes the tunnel path or the normal path. It is removed from
    /// the oxygen grid only on success, while power, oxygen and the nav mesh are refreshed whatever
    /// the result.
    /// </summary>
    public bool DestroyBuilding(BuildingModule buildingToDestroy, bool playAudio = false)
    {
        if (!CanDestroyBuilding(buildingToDestroy))
            return false;

        bool retVal = false;

        List<AttachmentBase> attachments = buildingToDestroy.attachmentModules;
        for (int i = 0; i < attachments.Count; i++)
        {
            if (attachments[i] != null && attachments[i].attachmentBuildingModule != null)
            {
                StartCoroutine(DestroyModuleAfterFrame(attachments[i].attachmentBuildingModule));
            }
        }
            

        if (buildingToDestroy.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            // The position is captured before DestroyTunnel, so the shadow map of the nearest area
            // light can be refreshed around the spot where the tunnel stood.
            Vector3 newPos = new Vector3(buildingToDestroy.gameObject.transform.position.x, buildingToDestroy.gameObject.transform.position.y, buildingToDestroy.gameObject.transform.position.z);

            retVal = DestroyTunnel(buildingToDestroy.tunnelModule, buildingToDestroy, true);
            LightModule nearestAreaLight = SceneReferenceController.SR.areaLightManager.FindNearestLight(newPos);
            if (nearestAreaLight != null)
            {
                nearestAreaLight.UpdateShadowMap();
            }
        }
        else
        {
            retVal = DestroyNormalBuilding(buildingToDestroy, playAudio);            
        }

        // Applied only on success. DestroyTunnel has already removed the tunnel's own building
        // module from its oxygen grid.
        if (retVal && buildingToDestroy.oxygenGridRef != null)
        {
            SceneReferenceController.SR.oxygenGridManager.RemoveBuildingFromGrid(buildingToDestroy.oxygenGridRef, buildingToDestroy);
        }
        // UpdatePowerOxygenSystems does nothing while a save file is loading.
        UpdatePowerOxygenSystems();
        // The nav mesh is rebuilt only when it already has data, and that same data object is
        // passed back to UpdateNavMesh.
        if (clickController.navMeshSurface.navMeshData != null)
        {
            clickController.navMeshSurface.UpdateNavMesh(clickController.navMeshSurface.navMeshData);
        }

        return retVal;
    }

    /// <summary>
    /// Refuses, without an alert, any non-beacon building that carries an ObjectTag status tag.
    /// Refuses any building in the threat manager's damage-over-time list with a localized alert.
    /// Beacons skip only the tag check.
    /// </summary>
    public bool CanDestroyBuilding(BuildingModule buildingToDestroy)
    {
        // Tuple compares its items by value, so a freshly built key finds the dictionary entry for
        // this building and tag type.
        if (buildingToDestroy.buildingType != BuildingTypesEnum.Beacon && SceneReferenceController.SR.statusTagController.tagDictionary.ContainsKey(new Tuple<object, TagType>(buildingToDestroy, TagType.ObjectTag)))
        {
            return false;
        }

        if (SceneReferenceController.SR.threatManager.buildingsToReceiveDOT.Contains(buildingToDestroy))
        {
            // Cannot supress here as the game object will be destroyed
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(Assets.SimpleLocalization.LocalizationManager.Localize("_CannotDestroyBuildingBeingAttacked"), OutcomePanels.Invalid);
            return false;
        }

        return true;
    }

    #region Repair
    /// <summary>
    /// Does nothing if the building is already Repairing. Otherwise the building is marked for
    /// repair even when resources fall short: the alert only informs the player, and
    /// CheckAllBuildings waits until the stockpile covers the cost before sending a sub.
    /// </summary>
    public void SetBuildingForRepair(BuildingModule buildingModule)
    {
        if (buildingModule.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Repairing)
        {
            return;
        }

        List<ResourceCapacity> resourcesNeededList = GetBuildingRepairCostList(buildingModule.buildingType);

        if (!SceneReferenceController.SR.resourceController.HasRequiredResources(resourcesNeededList))
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_InsufficientRepairResources", OutcomePanels.Invalid);
        }

        buildingModule.currentBuildingIntegrityState = BuildingModule.BuildingIntegrityState.MarkedForRepair;
    }
    #endregion
    /// <summary>
    /// Adds each resource back to the global stockpile. When construction is finished the amount is
    /// divided by resourceReturnDivision and truncated, e.g. 30 with divisor 4 returns 7; otherwise
    /// the full amount is returned.
    /// </summary>
    public void ReturnResources(List<ResourceCapacity> resources, bool isConstructionFinished)
    {
        for (int i = 0; i < resources.Count; i++)
        {
            if (isConstructionFinished)
            {
                SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile((int)(resources[i].amount / resourceReturnDivision), (int)resources[i].resourceType);
            }
            else
            {
                SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(resources[i].amount, (int)resources[i].resourceType);
            }
        }
    }
    /// <summary>
    /// Tears down a non-tunnel building in one pass: events, refund, units and crew, every manager
    /// list and grid it may sit in, tunnels and neighbours. It then asks the terrain grid handler
    /// to reset its squares, and the GameObject is destroyed inside that handler's callback.
    /// Returns false only for a null building.
    /// </summary>
    public bool DestroyNormalBuilding(BuildingModule buildingToDestroy, bool playAudio)
    {
        if (buildingToDestroy == null)
        {
            return false;
        }

        // Events fire before any cleanup, so handlers still find the building in buildingModules
        // and in the other managers' lists.
        buildingDestroyedEventHandler?.Invoke(this, buildingToDestroy.buildingType);
        buildingModuleDestroyedEventHandler?.Invoke(this, buildingToDestroy);

        #region Refund Resources
        if (giveDestroyBuildingResourcesBack)
        {
            // Completed buildings are refunded at the reduced rate. Unfinished ones are refunded
            // in full only when their first construction unit is carrying resources, and that
            // unit's held resources are then cleared.
            if (buildingToDestroy.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                // GetBuildingRefundCost prices power lines by their node count and every other
                // type from the cost table.
                List<ResourceCapacity> resources = SceneReferenceController.SR.buildingManager.GetBuildingRefundCost(buildingToDestroy);
                ReturnResources(resources, true);
            }
            else if (buildingToDestroy.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete && buildingToDestroy.constructionUnits.Count > 0 && buildingToDestroy.constructionUnits[0].allHoldingResources.Count > 0)
            {
                //Refund needed resources
                //Remove resources back to owned total
                List<ResourceCapacity> resources = SceneReferenceController.SR.buildingManager.GetBuildingRefundCost(buildingToDestroy);
                ReturnResources(resources, false);

                buildingToDestroy.constructionUnits[0].allHoldingResources.Clear();
            }
        }
        #endregion

        if (buildingToDestroy.constructionUnits.Count > 0)
        {
            buildingToDestroy.DeassignAllUnitsFromConstruction();
        }

        if (buildingToDestroy.repairUnits.Count > 0)
        {
            // Only the first repair unit is released here.
            buildingToDestroy.DeassignUnitFromRepair(buildingToDestroy.repairUnits[0]);            
        }

        // Once the building is out of buildingModules, the update loops stop visiting it from
        // their next pass.
        buildingModules.Remove(buildingToDestroy);
        buildingToDestroy.ToggleActivity(false);

        #region Remove from Managers

        // Any queued crew assignment for the building is dropped before its crew are removed.
        crewManager.crewAssignmentManager.DequeueBuilding(null, buildingToDestroy);

        crewManager.crewAssignmentManager.RemoveAllCrewFromBuilding(buildingToDestroy, true);

        if (buildingToDestroy.BuildingStage == BuildingModule.BuildingConstructionStage.AwaitingConstruction || buildingToDestroy.BuildingStage == BuildingModule.BuildingConstructionStage.UnderConstruction)
        {
            buildingToDestroy.DeassignAllUnitsFromConstruction();
        }
        if (buildingToDestroy.damagedParticleSystem != null)
        {
            GameObject.Destroy(buildingToDestroy.damagedParticleSystem);
        }

        // Habitation and timed-building cleanup exclude each other. A building with a habitation
        // module never reaches the temporary buildings manager here.
        if (buildingToDestroy.habitationModule != null)
        {
            livingQuartersModules.Remove(buildingToDestroy);
            buildingToDestroy.allResidentialCrew.Clear();
        }
        else if (buildingToDestroy.timedBuildingModule != null)
        {
            SceneReferenceController.SR.temporaryBuildingsManager.RemoveBuildingAndStatusTagFromLists(buildingToDestroy);
        }

        // Detaches this power line from the allPowerlines list of every building within its range.
        if (buildingToDestroy.powerLineModule != null)
        {
            for (int i = 0; i < buildingToDestroy.powerLineModule.inRangeBuildingModules.Count; i++)
            {
                for (int j = 0; j < buildingToDestroy.powerLineModule.inRangeBuildingModules[i].allPowerlines.Count; j++)
                {
                    buildingToDestroy.powerLineModule.inRangeBuildingModules[i].allPowerlines.Remove(buildingToDestroy.powerLineModule);
                }
            }
        }

        // Every power line in the power manager forgets this building. A power line is removed as
        // a linked line; any other building is removed as an in-range building.
        for (int i = 0; i < SceneReferenceController.SR.powerManager.powerLineBuildingModules.Count; i++)
        {
            if (buildingToDestroy.powerLineModule != null)
            {
                SceneReferenceController.SR.powerManager.powerLineBuildingModules[i].powerLineModule.powerLineModules.Remove(buildingToDestroy.powerLineModule);
            }
            else
            {
                SceneReferenceController.SR.powerManager.powerLineBuildingModules[i].powerLineModule.inRangeBuildingModules.Remove(buildingToDestroy);
            }
        }
        // For a power line, each in-range generator drops it, its grid is re-evaluated, and it
        // leaves the power manager's line list.
        if (buildingToDestroy.powerLineModule != null)
        {
            for (int i = buildingToDestroy.powerLineModule.inRangeBuildingModules.Count - 1; i >= 0; i--)
            {
                if (buildingToDestroy.powerLineModule.inRangeBuildingModules[i].powerGeneratorModule != null)
                {
                    buildingToDestroy.powerLineModule.inRangeBuildingModules[i].powerGeneratorModule.RemovePowerLineModule(buildingToDestroy.powerLineModule);
                }
            }
            if (buildingToDestroy.powerGridRef != null)
            {
                PowerGrid grid = buildingToDestroy.powerGridRef;
                SceneReferenceController.SR.powerGridManager.ReevaluatePowerGrid(grid);
            }
            SceneReferenceController.SR.powerManager.powerLineBuildingModules.Remove(buildingToDestroy);
        }

        // A building that is not a power line is removed from its own grid. The sweep below then
        // catches any other grid that still lists the building or its generator.
        if (buildingToDestroy.powerGridRef != null && buildingToDestroy.powerLineModule == null)
        {
            SceneReferenceController.SR.powerGridManager.RemoveBuildingFromGrid(buildingToDestroy.powerGridRef, buildingToDestroy);
        }

        foreach (PowerGrid grid in SceneReferenceController.SR.powerGridManager.allPowerGrids)
        {
            if (grid.buildingModules.Contains(buildingToDestroy) || (buildingToDestroy.powerGeneratorModule != null && grid.powerGeneratorModules.Contains(buildingToDestroy.powerGeneratorModule)))
            {
                SceneReferenceController.SR.powerGridManager.RemoveBuildingFromGrid(grid, buildingToDestroy);
            }
        }

        // Unity's bool conversion on a component is false for null or destroyed components. The
        // extracted resource is marked as no longer being extracted.
        if (buildingToDestroy.productionModule)
        {
            if (buildingToDestroy.productionModule.resourceExtracting)
            {
                buildingToDestroy.productionModule.resourceExtracting.beingExtracted = false;
            }
            SceneReferenceController.SR.productionManager.productionModules.Remove(buildingToDestroy);
        }

        if (buildingToDestroy.powerGeneratorModule)
        {
            SceneReferenceController.SR.powerManager.allPowerGenerators.Remove(buildingToDestroy.powerGeneratorModule);
        }

        // CanAccessCloningLab is called after the removal, so access is re-evaluated without this
        // lab.
        if (buildingToDestroy.cloningLabModule != null)
        {
            cloningManager.RemoveCloningLabFromList(buildingToDestroy);
            cloningManager.CanAccessCloningLab();
        }

        // The central hub stays in the exploration manager's list of submarine command modules.
        if (buildingToDestroy.submarineCommandModule != null && buildingToDestroy.buildingType != BuildingTypesEnum.CentralHub)
        {
            SceneReferenceController.SR.explorationManager.submarineCommandModules.Remove(buildingToDestroy);
        }
        if (buildingToDestroy.researchModule != null)
        {
            SceneReferenceController.SR.techTreeController.allResearchAndDevelopmentBuildingModules.Remove(buildingToDestroy);
        }
        if (buildingToDestroy.dockModule != null)
        {
            SceneReferenceController.SR.controllableUnitManager.ResetDockingPointOnDocksDestroyed(buildingToDestroy);
        }

        for (int i = 0; i < buildingToDestroy.tunnelConnections.Count; i++)
        {
            buildingToDestroy.tunnelConnections[i].RemoveConnection();
        }

        // Walked from the end. Each tunnel first drops this building, so DestroyTunnel's final
        // loop does not visit it. Nav is not recalculated per tunnel; the terrain callback below
        // does that when the building has an interior.
        for (int i = buildingToDestroy.connectedTunnels.Count - 1; i >= 0; i--)
        {
            TunnelModule tm = buildingToDestroy.connectedTunnels[i];
            tm.connectedBuildingModules.Remove(buildingToDestroy);
            DestroyTunnel(tm, buildingToDestroy, false);
        }

        // Adjacency is two-way, so each neighbour removes this building from its own list.
        for (int i = 0; i < buildingToDestroy.connectedAdjacentBuildings.Count; i++)
        {
            buildingToDestroy.connectedAdjacentBuildings[i].connectedAdjacentBuildings.Remove(buildingToDestroy);
        }

        if (buildingToDestroy.sonarModule != null)
        {
            sonarTowerManager.sonarBeacons.Remove(buildingToDestroy);
        }
        if (buildingToDestroy.lightModule != null)
        {            
            SceneReferenceController.SR.areaLightManager.CheckAllLightRanges();
            SceneReferenceController.SR.areaLightManager.CheckSubmarineRanges();
            SceneReferenceController.SR.areaLightManager.CheckPointsOfInterestRanges();
            SceneReferenceController.SR.areaLightManager.CheckResourceRanges();
            SceneReferenceController.SR.areaLightManager.RemoveAreaLight(buildingToDestroy);
        }

        if (buildingToDestroy.dockModule != null)
        {
            buildingToDestroy.dockModule.DeactivateRoutesLineRenderer();
        }

        if (buildingToDestroy.buildingType == BuildingTypesEnum.UVAttachmentModule)
        {
            buildingToDestroy.GetComponent<UVAttachmentModule>().OnDestroyAttachmentModule();
        }

        if (buildingToDestroy.buildingType == BuildingTypesEnum.MarineRestorator)
        {
            buildingToDestroy.GetComponent<RestoratorModule>().OnDestroyAttachmentModule();
        }

        if (buildingToDestroy.buildingType == BuildingTypesEnum.MarineRestorator)
        {
            buildingToDestroy.GetComponent<RestoratorModule>().OnDestroyAttachmentModule();
        }

        // Every function component is told of the destruction before OnBuildingDestroyed
        // subscribers are invoked.
        for (int i = 0; i < buildingToDestroy.FunctionComponents.Length; i++)
        {
            buildingToDestroy.FunctionComponents[i].OnDestroyBuilding();
        }

        OnBuildingDestroyed?.Invoke(buildingToDestroy);
        #endregion

        // Resets the footprint's squares to the valid colour and the default seeker tag. The
        // status tags, the GameObject destroy, the shadow refresh and the nav rebuild all happen
        // in the callback, whenever the handler invokes it. The method returns true without
        // waiting for it.
        SceneReferenceController.SR.objectPlacement.terrainGridHandler.SetTerrainGridSquares(buildingToDestroy.buildingAssets, buildingToDestroy.buildingFootprintCollider.bounds, SceneReferenceController.SR.objectPlacement.terrainGridHandler.validMainGridColour, SeekerTag.Default, true, 0,
        delegate ()
        {
            buildingToDestroy.RemoveAllStatusTags();

            // The position is taken before Destroy so the nearest-light lookup still has it
            // afterwards.
            Vector3 newPos = new Vector3(buildingToDestroy.gameObject.transform.position.x, buildingToDestroy.gameObject.transform.position.y, buildingToDestroy.gameObject.transform.position.z);

            Destroy(buildingToDestroy.gameObject);

            LightModule nearestAreaLight = SceneReferenceController.SR.areaLightManager.FindNearestLight(newPos);
            if (nearestAreaLight != null)
            {
                nearestAreaLight.UpdateShadowMap();
            }

            //If a building being destroyed has a tunnel, recalculate the navmesh after destruction
            if (buildingToDestroy.childBuildingPrefab != null && buildingToDestroy.childBuildingPrefab.buildingInterior != null)
            {  
                buildingToDestroy.UpdateSurroundingBMConnections();
                buildingToDestroy.DestroyAdditionalTunnelPieces();
                StartCoroutine(SceneReferenceController.SR.tunnelBuilder.DelayedCalculateNav());
                // When the rebuilt path completes, crew who were heading somewhere get their
                // routes checked again by ResetCrewPathing.
                SceneReferenceController.SR.tunnelBuilder.PathCompleteCallback = delegate ()
                {
                    ResetCrewPathing();
                };
            }
        }, buildingToDestroy.footprint);



        // Buildings snapped to a resource or a habitat give those squares back the resource colour
        // and the HeavyPenalty tag. A snapped habitat takes priority over an extracted resource.
        // Without a Footprint, an 8-unit cube around the transform is used as the bounds.
        if (buildingToDestroy.snapToResource)
        {
            if (buildingToDestroy.snapToType == SnapToType.Resource || buildingToDestroy.snapToType == SnapToType.Habitat)
            {
                Transform snapTransform = null;
                Footprint snapFootprint = null;

                if (buildingToDestroy.snappedHabitat != null)
                {
                    snapTransform = buildingToDestroy.snappedHabitat.transform;
                    snapFootprint = snapTransform.GetComponentInChildren<Footprint>();
                }                    
                else if (buildingToDestroy.productionModule != null && buildingToDestroy.productionModule.resourceExtracting)
                {
                    snapTransform = buildingToDestroy.productionModule.resourceExtracting.transform;
                    snapFootprint = snapTransform.GetComponent<Footprint>();
                }
                    

                SceneReferenceController.SR.objectPlacement.terrainGridHandler.SetTerrainGridSquares(snapTransform.gameObject, snapFootprint != null ? snapFootprint.footprintPlaneMeshCollider.bounds : new Bounds(snapTransform.position, Vector3.one * 8), SceneReferenceController.SR.objectPlacement.terrainGridHandler.resourceColour, SeekerTag.HeavyPenalty, false, 0, null, snapFootprint);
            }
        }

        
        if (playAudio)
        {
            SceneReferenceController.SR.gameAudioController.destroyBuildingAudio.Play();
        }

        return true;
    }

    /// <summary>
    /// Skipped while a save file is loading. Power is updated before oxygen.
    /// </summary>
    public void UpdatePowerOxygenSystems()
    {
        if (!SceneReferenceController.SR.gameController.loadingSaveFile)
        {
            SceneReferenceController.SR.powerManager.UpdatePowerSystem();
            SceneReferenceController.SR.oxygenManager.UpdateOxygenSystem();
        }        
    }
    /// <summary>
    /// After a nav rebuild, checks each crew member who is moving to a building. If CheckPath
    /// returns null for the destination, the member is warped there and their path details are
    /// cleared. A member with no destination building, or whose check throws, is sent to
    /// residential quarters. Null crew entries are skipped.
    /// </summary>
    void ResetCrewPathing()
    {
        // This local shadows the crewManager field. The path check below reaches the field through
        // this.
        CrewManager crewManager = SceneReferenceController.SR.crewManager;

        for (int i = 0; i < crewManager.allCrew.Count; i++)
        {
            if (crewManager.allCrew[i] != null)
            {
                try
                {
                    if (crewManager.allCrew[i].navMeshPath != null && crewManager.allCrew[i].iCurrentState == SceneReferenceController.SR.crewManager.crewStateManager.crewMovingToBuilding)
                    {
                        if (crewManager.allCrew[i].crewNavMeshPathDetails.endDestinationBuildingModule != null)
                        {
                            if (this.crewManager.crewNavigationManager.CheckPath(crewManager.allCrew[i], crewManager.allCrew[i].crewNavMeshPathDetails.endDestinationBuildingModule, true) == null)
                            {
                                // The intended destination is stored as the last viewed position
                                // before the warp.
                                crewManager.allCrew[i].crewLastViewedPosition = crewManager.allCrew[i].crewNavMeshPathDetails.destinationPosition;
                                crewManager.allCrew[i].hasLastViewPosition = true;

                                crewManager.allCrew[i].currentBuildingModule = crewManager.allCrew[i].crewNavMeshPathDetails.endDestinationBuildingModule;

                                SceneReferenceController.SR.crewManager.crewNavigationManager.WarpCrewToDestination(crewManager.allCrew[i].crewNavMeshPathDetails.endDestinationBuildingModule, crewManager.allCrew[i].crewObject);

                                crewManager.allCrew[i].crewNavMeshPathDetails = null;
                            }
                        }
                        else
                        {
                            crewManager.crewAssignmentManager.SendCrewToResidentialBuidling(crewManager.allCrew[i]);
                        }
                    }
                }
                catch (Exception)
                {
                    crewManager.crewAssignmentManager.SendCrewToResidentialBuidling(crewManager.allCrew[i]);
                }
            }
        }
    }

    //Tunnel Handler
    public bool DestroyTunnel(TunnelModule currentTunnel, BuildingModule currentBuildingModule, bool recalculateNav)
    {
        // Removes a whole tunnel. When the building is a connection point, its parent tunnel
        // replaces the argument. The tunnel leaves the tunnels and buildingModules lists, frees
        // its grid squares, unlinks start, end and per-prefab connections, updates neighbouring
        // tunnels, leaves the oxygen grid and is destroyed. It always returns true.
        if (currentBuildingModule.tunnelConnectionModule)
        {
            currentTunnel = currentBuildingModule.tunnelConnectionModule.parentTunnelModule;
        }

        tunnels.Remove(currentTunnel);
        buildingModules.Remove(currentTunnel.buildingModule);

        //Set main grid square
        Vector3[] prefabPositions = new Vector3[currentTunnel.tunnelConnectionPrefabs.Count];
        // Prefab positions are captured now for the grid callback below, which updates
        // neighbouring building connections at these points.
        for (int i = 0; i < currentTunnel.tunnelConnectionPrefabs.Count; i++)
        {
            prefabPositions[i] = new Vector3(currentTunnel.tunnelConnectionPrefabs[i].transform.position.x, currentTunnel.tunnelConnectionPrefabs[i].transform.position.y, currentTunnel.tunnelConnectionPrefabs[i].transform.position.z);
        }

        // The callback runs once the saved nodes have been reset to the default seeker tag.
        SceneReferenceController.SR.objectPlacement.terrainGridHandler.SetTerrainGridSquares(currentTunnel.nodesToSave, SeekerTag.Default, true, delegate ()
        {
            currentTunnel.UpdateSurroundingBMConnections(prefabPositions);
        });

        //Remove connections at Start/End nodes
        if (currentTunnel.connectedStartConnection != null)
        {
            currentTunnel.connectedStartConnection.RemoveConnection();
        }
        if (currentTunnel.connectedEndConnection != null)
        {
            currentTunnel.connectedEndConnection.RemoveConnection();
        }

        // For each connection prefab, its building drops all its tunnel connections and leaves
        // tunnelConnectionPointModules. The entry of tunnelConnectionBuildingModules at the same
        // index then has its extra tunnel pieces destroyed.
        for (int i = 0; i < currentTunnel.tunnelConnectionPrefabs.Count; i++)
        {
            //Remove connections between BMs
            for (int j = 0; j < currentTunnel.tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.tunnelConnections.Count; j++)
            {
                currentTunnel.tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.tunnelConnections[j].RemoveConnection();
            }

            tunnelConnectionPointModules.Remove(currentTunnel.tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule);

            currentTunnel.tunnelConnectionBuildingModules[i].DestroyAdditionalTunnelPieces();
        }

        // Connection points of the neighbouring tunnels are rebuilt first, and the loop below then
        // unlinks this tunnel from those neighbours and rechecks their crew.
        SafeDestroyTunnel(currentTunnel);

        //Remove from connected tunnels and update path
        for (int i = 0; i < currentTunnel.connectedTunnelModules.Count; i++)
        {
            TunnelModule tm = currentTunnel.connectedTunnelModules[i];
            tm.connectedTunnelModules.Remove(currentTunnel);
            //Update connected tunnels to new path
            for (int j = 0; j < tm.tunnelConnectionBuildingModules.Count; j++)
            {
                tm.tunnelConnectionBuildingModules[j].connectedTunnels.Remove(currentTunnel);

                tm.tunnelConnectionBuildingModules[j].CheckCrewAfterTunnelRemoved();
            }
        }

        SceneReferenceController.SR.oxygenGridManager.RemoveBuildingFromGrid(currentTunnel.buildingModule.oxygenGridRef, currentTunnel.buildingModule);

        GameObject.Destroy(currentTunnel.gameObject);
        OnBuildingDestroyed?.Invoke(currentTunnel.buildingModule);

        // The callback is assigned before the nav coroutine starts, so crew paths are rechecked
        // when it completes. DestroyNormalBuilding passes false here.
        if (recalculateNav)
        {
            SceneReferenceController.SR.tunnelBuilder.PathCompleteCallback = delegate ()
            {
                ResetCrewPathing();
            };

            StartCoroutine(SceneReferenceController.SR.tunnelBuilder.DelayedCalculateNav());
        }

        //Remove from BM and update
        for (int i = 0; i < currentTunnel.connectedBuildingModules.Count; i++)
        {
            // The building that triggered the destruction is skipped. Every other connected
            // building drops the tunnel and rechecks its crew.
            if (currentTunnel.connectedBuildingModules[i] != currentBuildingModule)
            { 
                currentTunnel.connectedBuildingModules[i].connectedTunnels.Remove(currentTunnel);

                currentTunnel.connectedBuildingModules[i].CheckCrewAfterTunnelRemoved();
            }
        }
        return true;
    }

    /// <summary>
    /// Asks the tunnel builder to rebuild each connection point of every neighbouring tunnel. It
    /// destroys nothing itself.
    /// </summary>
    void SafeDestroyTunnel(TunnelModule parentTunnel)
    {
        for (int i = 0; i < parentTunnel.connectedTunnelModules.Count; i++)
        {
            for (int j = 0; j < parentTunnel.connectedTunnelModules[i].tunnelConnectionBuildingModules.Count; j++)
            {                
                SceneReferenceController.SR.pathController.objectPlacement.tunnelBuilder.UpdateTunnelBasedOnConnections(parentTunnel.connectedTunnelModules[i].tunnelConnectionBuildingModules[j]);
            }
        }
    }

    #endregion

    #region Utilities
    /// <summary>
    /// The central hub is always functional. Otherwise a building that requires crew but has no
    /// workplace crew is functional only if it has an automated OperationsRole. A building that
    /// requires power needs CurrentPower of at least RequiredPower.
    /// </summary>
    public bool isBuildingFunctional(BuildingModule buildingModule)
    {
        //Check HQ

        if (buildingModule.buildingType == BuildingTypesEnum.CentralHub)
        {
            return true;
        }

        //Check Crew        

        if (buildingModule.RequiresCrew && buildingModule.allWorkplaceCrew.Count <= 0)
        {
            if (buildingModule.buildingRoles.Where(x => x.roleType == BuildingRoleType.OperationsRole && x.IsAutomated).ToArray().Length == 0)
            {
                return false;
            }
        }
            
        //Check Power
        if (buildingModule.requiresPower && buildingModule.CurrentPower < buildingModule.RequiredPower)
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Returns a 1-based position among buildings of the same type, in buildingModules order,
    /// matched by GameObject instance ID. Example: the third lab in the list gives 3, and a
    /// building missing from the list gives 1. Timed buildings are numbered by the temporary
    /// buildings manager instead.
    /// </summary>
    public int GetBuildingNumber(BuildingModule buildingModule)
    {
        int buildingNumber = 0;

        int instanceID = buildingModule.gameObject.GetInstanceID();

        if (buildingModule.timedBuildingModule != null)
        {
            return SceneReferenceController.SR.temporaryBuildingsManager.GetBuildingNumber(instanceID);
        }

        for (int i = 0; i < buildingModules.Count; i++)
        {
            if (instanceID == buildingModules[i].gameObject.GetInstanceID())
            {
                buildingNumber = buildingModules.Where(x => x.buildingType.Equals(buildingModules[i].buildingType)).ToList().IndexOf(buildingModules[i]);
            }
        }

        return buildingNumber + 1;
    }
    #endregion

    #region Cost
    /// <summary>
    /// Returns the stored row itself rather than a copy, so any change to the result changes the
    /// table.
    /// </summary>
    public List<int> GetBuildingCostList(int buildingType)
    {
        List<int> costList = new List<int>(0);

        return buildingCostList[buildingType];
    }

    /// <summary>
    /// Builds a new list with one entry per resource whose cost is positive, using the column index
    /// as the resource type. Example: row [0, 15, 0, 4] gives resource 1 x15 and resource 3 x4. A
    /// table that is still null gives an empty list.
    /// </summary>
    public List<ResourceCapacity> GetBuildingCostList(BuildingTypesEnum buildingType)
    {
        if (buildingCostList == null)
        {
            return new List<ResourceCapacity>(0);
        }
        List<int> costList = buildingCostList[(int)buildingType];
        List<ResourceCapacity> capacityList = new List<ResourceCapacity>(0);
        for (int i = 0; i < costList.Count; i++)
        {
            if (costList[i] > 0)
            {
                ResourceCapacity rc = new ResourceCapacity();
                rc.resourceType = (ResourceType)i;
                rc.amount = costList[i];                
                capacityList.Add(rc);
            }
        }
        return capacityList;
    }

    /// <summary>
    /// Each entry is divided in place and truncated, e.g. 15 with divisor 2 becomes 7. The entries
    /// are new objects from GetBuildingCostList, so the table is unchanged.
    /// </summary>
    public List<ResourceCapacity> GetBuildingRepairCostList(BuildingTypesEnum buildingType)
    {
        List<ResourceCapacity> costList = GetBuildingCostList(buildingType);

        for (int i = 0; i < costList.Count; i++)
        {
            costList[i].amount = (int)(costList[i].amount / SceneReferenceController.SR.buildingManager.resourceRepairDivision);
        }

        return costList;
    }

    /// <summary>
    /// Returns the full cost. Any division happens later in ReturnResources.
    /// </summary>
    public List<ResourceCapacity> GetBuildingRefundCost(BuildingModule buildingModule)
    {
        if (buildingModule.buildingType == BuildingTypesEnum.PowerLine)
        {
            return GetPowerLineCostList(buildingModule);
        }
        else
        {
            return GetBuildingCostList(buildingModule.buildingType);
        }
    }

    /// <summary>
    /// Starts from the building's own cost and merges in each attachment's refund cost, resource
    /// type by resource type.
    /// </summary>
    public List<ResourceCapacity> GetResearchBuildingRefundCost(BuildingModule buildingModule)
    {        
        List<ResourceCapacity> refundCost = GetBuildingCostList(buildingModule.buildingType);

        if (buildingModule.attachmentModules.Count > 0)
        {
            List<ResourceCapacity> attachmentCost = new List<ResourceCapacity>(0);
            for (int i = 0; i < buildingModule.attachmentModules.Count; i++)
            {
                attachmentCost = GetBuildingRefundCost(buildingModule.attachmentModules[i].attachmentBuildingModule);

                refundCost = CombineRefundAmounts(refundCost, attachmentCost);
            }
        }

        return refundCost;
    }

    /// <summary>
    /// Changes and returns totalRefund. Amounts of matching types are summed, and unseen types are
    /// appended as the attachment's own object, not a copy. Example: {A:10} plus {A:5, B:2} gives
    /// {A:15, B:2}.
    /// </summary>
    List<ResourceCapacity> CombineRefundAmounts(List<ResourceCapacity> totalRefund, List<ResourceCapacity> attachmentRefund)
    {
        for (int i = 0; i < attachmentRefund.Count; i++)
        {
            bool exists = false;

            for (int j = 0; j < totalRefund.Count; j++)
            {
                if (totalRefund[j].resourceType == attachmentRefund[i].resourceType)
                {
                    totalRefund[j].amount += attachmentRefund[i].amount;
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                totalRefund.Add(attachmentRefund[i]);
            }

        }

        return totalRefund;
    }

    /// <summary>
    /// Returns an empty list for a building without a power line module, or while the cost table is
    /// null.
    /// </summary>
    public List<ResourceCapacity> GetPowerLineCostList(BuildingModule buildingModule)
    {
        if (buildingModule.powerLineModule == null)
        {
            return new List<ResourceCapacity>(0);
        }

        if (buildingCostList == null)
        {
            return new List<ResourceCapacity>(0);
        }
        List<int> powerCostList = buildingCostList[43];

        List<ResourceCapacity> capacityList = new List<ResourceCapacity>(0);

        for (int i = 0; i < powerCostList.Count; i++)
        {
            if (powerCostList[i] > 0)
            {
                ResourceCapacity rc = new ResourceCapacity();
                rc.resourceType = (ResourceType)i;
                // Each positive cost in this fixed row is multiplied by half the saved node count,
                // with integer division. Example: 7 nodes give a factor of 3, so a cost of 5
                // becomes 15. A single node gives 0.
                rc.amount = (powerCostList[i] * (buildingModule.powerLineModule.nodesToSave.Count() / 2));
                capacityList.Add(rc);
            }
        }

        return capacityList;
    }

    /// <summary>
    /// Finds every building whose stabiliserModule passes Unity's bool test, and has each one drop
    /// the habitat from its area of effect.
    /// </summary>
    public void RemoveDepletedHabitatFromStabiliser(Habitat targetHabitat)
    {
        List<BuildingModule> stabiliserTowers = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.stabiliserModule).ToList();

        if (stabiliserTowers.Count > 0)
        {
            for (int i = 0; i < stabiliserTowers.Count; i++)
            {
                stabiliserTowers[i].stabiliserModule.RemoveAOEHabitat(targetHabitat);
            }
        }
    }

    /// <summary>
    /// Maps true to 1 and false to 0, then calls the float overload.
    /// </summary>
    public void SetBuildingMaterialProperty(BuildingModule building, int materialProperty, bool newValue)
    {
        if (newValue)
        {
            SetBuildingMaterialProperty(building, materialProperty, 1f);
        }
        else
        {
            SetBuildingMaterialProperty(building, materialProperty, 0f);
        }    
    }
    /// <summary>
    /// materialProperty is a shader property ID, as taken by Material.SetFloat. Nothing is set once
    /// originalMaterialChanged is true or when there is no child prefab. Tunnels go to the
    /// per-segment setter.
    /// </summary>
    public void SetBuildingMaterialProperty(BuildingModule building, int materialProperty, float newValue)
    {
        if (!building.originalMaterialChanged)
        {            
            if (building.childBuildingPrefab != null)
            {
                if (building.buildingType == BuildingTypesEnum.ConnectingTunnel)
                {
                    SetTunnelMaterialProperty(building, materialProperty, newValue);
                }
                else
                {
                    SetMaterialPropertyNormalBuilding(building, materialProperty, newValue);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the tunnel from the building, or from its connection point's parent, and returns if
    /// neither exists. Each segment uses its TunnelConnectionPrefab renderer when it has one,
    /// otherwise the piece's own Renderer. Renderer.material yields a per-renderer instance, so the
    /// change stays on that renderer.
    /// </summary>
    void SetTunnelMaterialProperty(BuildingModule tunnelBuilding, int materialProperty, float newValue)
    {
        TunnelModule tunnel;

        if (tunnelBuilding.tunnelModule != null)
        {
            tunnel = tunnelBuilding.tunnelModule;
        }        
        else if (tunnelBuilding.tunnelConnectionModule != null)
        {            
            tunnel = tunnelBuilding.tunnelConnectionModule.parentTunnelModule;
        }
        else
        {            
            return;
        }

        
        for (int i = 0; i < tunnel.tunnelSegments.Count; i++)
        {         
            TunnelConnectionPrefab connectionPrefab = tunnel.tunnelSegments[i].Piece.GetComponent<TunnelConnectionPrefab>();         
           
            if (connectionPrefab != null)
            {                        
                connectionPrefab.TunnelConnectionMeshRenderer.material.SetFloat(materialProperty, newValue);                
            }
            else
            {                
                tunnel.tunnelSegments[i].Piece.GetComponent <Renderer>().material.SetFloat(materialProperty, newValue);
            }            
        }        
    }

    /// <summary>
    /// Sets the value on every non-null material of every exterior mesh of the child prefab.
    /// </summary>
    void SetMaterialPropertyNormalBuilding(BuildingModule building, int materialProperty, float newValue)
    {
        for (int i = 0; i < building.childBuildingPrefab.exteriorMeshes.Length; i++)
        {
            for (int j = 0; j < building.childBuildingPrefab.exteriorMeshes[i].materials.Count(); j++)
            {
                if (building.childBuildingPrefab.exteriorMeshes[i].materials[j] != null)
                {                    
                    building.childBuildingPrefab.exteriorMeshes[i].materials[j].SetFloat(materialProperty, newValue);                    
                }
            }
        }

    }
    #endregion
}
