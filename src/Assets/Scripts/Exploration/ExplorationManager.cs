/*
 * Runs submarine expeditions from launch to return. A sub is sent toward a destination, its
 * arrival is handled according to the destination's kind, it is routed to the nearest free dock,
 * and its expedition state is cleared when it gets home. Arrival handling reads the expedition
 * object that SendSubOnExpedition stores on the sub's exploration module, so that reference must
 * be set before ExpeditionTargetReached runs; SubReturnedToBase clears it. Private helpers reveal
 * nearby resources, habitats, points of interest and tumors by adding them to the sonar tower's
 * scanned lists. The first Dark Glows expedition runs a chain of timed coroutines whose progress
 * is kept in darkGlowsExpeditionData, which SaveData and LoadData persist together with expedition
 * object ids, command module ids and explored point-of-interest types.
 */
using Achievements;
using Gameplay.Upgrades;
using System;
using System.Collections;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Assets.SimpleLocalization;
using System.Collections.Specialized;

/// <summary>
/// Scene component that implements ISaveable and IInitialise. Its Initialise has an empty body, so
/// restored state comes only from LoadData and the serialized fields.
/// </summary>
public class ExplorationManager : MonoBehaviour, ISaveable, IInitialise
{
    [SerializeField]
    private ControllableUnitManager controllableUnitManager;
    [SerializeField]
    private BuildingManager buildingManager;
    [SerializeField]
    private PointOfInterestController pointOfInterestController;
    [SerializeField]
    private AreaLightManager areaLightManager;
    [SerializeField]
    private SonarTowerManager sonarTowerManager;
    [HideInInspector]
    public List<ExpeditionObject> expeditionObjects;
    [HideInInspector]
    public ObservableCollection<ControllableUnit> explorationSubs = new ObservableCollection<ControllableUnit>();
    [HideInInspector]
    public List<BuildingModule> submarineCommandModules;
    /// <summary>
    /// Cache rebuilt by each GetFunctionalSubmarineCommandModules call and read straight after that
    /// rebuild. It stays null until the first call.
    /// </summary>
    private List<BuildingModule> functionalSubmarineCommandModules;
    /// <summary>
    /// Added to ChanceOfSuccess in ChanceToDestroyExplorationSubmarine. With ChanceOfSuccess 70 and
    /// this value at 10, the sub is destroyed only when a roll from 0 to 99 is above 80.
    /// </summary>
    public int successInflation = 10;
    [HideInInspector] 
    public bool firstDarkGlowsExpeditionSent;
    /// <summary>
    /// Progress of the timed Dark Glows sequence. It is replaced at each phase and reset to a new
    /// default-constructed value once the sub has been destroyed.
    /// </summary>
    private DarkGlowsExpeditionData darkGlowsExpeditionData;
    /// <summary>
    /// Caps the return leg in seconds. For example, 900 units at speed 10 gives 900 / 10 / 2 = 45,
    /// which this cap reduces to 35.
    /// </summary>
    private const float MaxTimeBeforeDestroyingDarkGlowsSub = 35f;
    /// <summary>
    /// Raised at the end of ExpeditionTargetReached and again from SubReturnedToBase, so listeners
    /// hear about both arrival and return.
    /// </summary>
    public event EventHandler onExpeditionTargetReached;
    
    [Serializable]
    public struct SaveEntityData
    {
        public List<string> expeditionDestinationGameObjectsUIDs;
        public List<string> submarineCommandModules;
        public bool darkGlowsExplored;
        public DarkGlowsExpeditionData firstDarkGlowsExpedition;
        /// <summary>
        /// LoadData accepts this list being null.
        /// </summary>
        public List<PointOfInterestTypes> exploredPoITypes;
    }

    /// <summary>
    /// Holds distinct types only, so exploring a second point of an already-recorded type does not
    /// raise the achievement stat.
    /// </summary>
    private HashSet<PointOfInterestTypes> exploredPoIs = new HashSet<PointOfInterestTypes>();
    /// <summary>
    /// Both this flag and the callback below are set or used in
    /// TriggerEndCutsceneWhenSubReachesAnomalousBiome, which LoadData also starts for a saved
    /// creature habitat target. The callback can therefore fire after a load.
    /// </summary>
    public bool CreatureHabitatExpeditionSent;
    public Action OnCreatureHabitatExpeditionSent;
    [Header("Dev")]
    public bool isDevQuickExplore;
    /// <summary>
    /// Empty body; setup happens through serialized fields and LoadData.
    /// </summary>
    public void Initialise(bool isLoaded)
    {

    }
    /// <summary>
    /// Arms a sub for an expedition. An Anomalous biome target routes the sub to an outpost
    /// position from the terrain generator, and every other target routes it to the expedition
    /// object's own position. Setting expeditionObjectReferance and expeditionActive is what later
    /// lets ExpeditionTargetReached, destination matching and the journey percentage treat the sub
    /// as on an expedition.
    /// </summary>
    public void SendSubOnExpedition(ControllableUnit submarine, ExpeditionObject expeditionObject)
    {
        var biome = expeditionObject.destinationBiomeScriptableObject;
        if (biome != null && biome.biomeType == BiomeTypes.Anomalous)
        {
            submarine.destinationPosition = SceneReferenceController.SR.terrainGenerator.AnomalousBiomeOutpostPosition(biome);
        }
        else
        {
            submarine.destinationPosition = expeditionObject.transform.position;
        }
        
        submarine.explorationSubmarineModule.expeditionObjectReferance = expeditionObject;
        submarine.explorationSubmarineModule.expeditionActive = true;
        // A creature habitat target starts the watcher coroutine right away, before the sub
        // arrives.
        if (IsCreatureHabitatExpedition(expeditionObject))
        {
            StartCoroutine(TriggerEndCutsceneWhenSubReachesAnomalousBiome(expeditionObject));
        }
    }

    /// <summary>
    /// True only when the destination is a point of interest of type CreatureHabitat. A null
    /// expedition object or a missing point of interest gives false.
    /// </summary>
    private bool IsCreatureHabitatExpedition(ExpeditionObject expeditionObject)
    {
        if (expeditionObject != null && expeditionObject.destinationPointOfInterest != null && expeditionObject.destinationPointOfInterest.pointOfInterestType == PointOfInterestTypes.CreatureHabitat)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Invokes the callback and sets the flag immediately. It then polls every frame until the
    /// expedition object has an assigned sub, and again until the biome nearest that sub is
    /// Anomalous. After a further 5 seconds it starts the end cutscene.
    /// </summary>
    IEnumerator TriggerEndCutsceneWhenSubReachesAnomalousBiome(ExpeditionObject expeditionObject)
    {
        OnCreatureHabitatExpeditionSent?.Invoke();
        CreatureHabitatExpeditionSent = true;
        // AssignedSub may be filled in after this coroutine starts, so the loop waits for it
        // instead of reading it once.
        while (expeditionObject.AssignedSub == null)
        {
            yield return null;
        }
        var sub = expeditionObject.AssignedSub;
        while (GetClosestBiome(sub).biomeType != BiomeTypes.Anomalous)
        {
            yield return null;
        }
        yield return new WaitForSeconds(5f);
        SceneReferenceController.SR.gameEnding.TriggerCutscene();
        yield break;
    }

    /// <summary>
    /// Wrapper that passes 100 as the second argument to GetNearestBiome.
    /// </summary>
    Biome GetClosestBiome(ControllableUnit submarine)
    {
        return SceneReferenceController.SR.biomeController.GetNearestBiome(submarine.transform.position, 100);
    }

    /// <summary>
    /// Resolves an arrival by destination type, then reports the point-of-interest type to
    /// onPoIExplored and raises onExpeditionTargetReached. Deposits, habitats, tumors and most
    /// biome arrivals call ExpeditionCompleted here to send the sub home. Branches that fire a
    /// point-of-interest event, start the ending or take the first Dark Glows path do not call it.
    /// </summary>
    public void ExpeditionTargetReached(ControllableUnit submarine)
    {
        switch (submarine.explorationSubmarineModule.expeditionObjectReferance.expeditionDestinationObjectType)
        {
            case ExpeditionDestinationObjectType.Biome:
                bool isDarkGlows = submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.biomeType == BiomeTypes.DarkGlows;
                // Before UV mode is unlocked, a Dark Glows biome takes the timed first-expedition
                // path instead. That path builds no outpost, leaves the unlock counter alone, and
                // completes the expedition only after the coroutine's delay.
                if (!SceneReferenceController.SR.upgradeController.isUVModeUnlocked && isDarkGlows)
                {
                    FirstDarkGlowsExpedition(submarine);
                    break;
                }
                var biome = submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject;
                // Anomalous outposts go where the sub was sent, which is the outpost position
                // chosen in SendSubOnExpedition. Other biomes use the biome's own position.
                var buildPos = biome.biomeType == BiomeTypes.Anomalous ? submarine.destinationPosition: biome.Position;
                // builtOutpost keeps a repeat visit to the same biome from building a second
                // outpost.
                if (submarine.explorationSubmarineModule.expeditionObjectReferance.builtOutpost == null)
                {
                    submarine.explorationSubmarineModule.expeditionObjectReferance.builtOutpost = EstablishOutpost(submarine, buildPos);
                    // The flare is placed at buildPos, while the outpost itself sits 15 units
                    // further along the sub's heading.
                    SceneReferenceController.SR.objectPlacement.SpawnFlareAndPlaceAtLocation(buildPos, SubTagTypes.Building);
                }
                
                if (biome.biomeType == BiomeTypes.Volcanic)
                {
                    AchievementManager.UnlockAchievement(Achievement.Id17_HeatingUp);
                }
                else if (biome.biomeType == BiomeTypes.Anomalous)
                {
                    AchievementManager.UnlockAchievement(Achievement.Id18_TheFinalFrontier);
                    // Anomalous arrivals also sonar-tag the two nearest unscanned tumors, whatever
                    // their distance.
                    UnlockNearbyTumors(buildPos, 2);

                }
                // biomeUnlockAmount counts visits up to 3. The first visit to a non-Anomalous
                // biome reveals one large deposit within 500 and one habitat within 300. Later
                // visits, while the count is still under 3, make two random reveals within 300.
                // Once the count reaches 3 nothing more is revealed, and Anomalous biomes raise
                // the count but reveal nothing on this path.
                if (submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.biomeUnlockAmount < 3)
                {
                    submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.biomeUnlockAmount++;
                    SceneReferenceController.SR.menuController.menuControllerLocationDisplayPanel.UpdateBiomeInformationPanel(
                        submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject);
                    if (biome.biomeType != BiomeTypes.Anomalous)
                    {
                        if (submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.biomeUnlockAmount == 1)
                        {
                            UnlockNearbyResources(true, submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.Position, 1, 500);
                            UnlockNearbyHabitats(submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.Position, 1, 300);
                        }
                        else
                        {
                            // Two separate draws, each picking one kind of reveal. A draw may find
                            // nothing left in range and add nothing.
                            for (int i = 0; i < 2; i++)
                            {
                                switch (UnityEngine.Random.Range(0, 3))
                                {
                                    case 0:
                                        UnlockNearbyResources(true, submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.Position, 1, 300);
                                        break;
                                    case 1:
                                        UnlockNearbyResources(false, submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.Position, 1, 300);
                                        break;
                                    case 2:
                                        UnlockNearbyHabitats(submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.Position, 1, 300);
                                        break;
                                    case 3:
                                        UnlockNearbyPointsOfInterest(submarine.explorationSubmarineModule.expeditionObjectReferance.destinationBiomeScriptableObject.Position, 1, 300);
                                        break;
                                }
                            }
                        }
                    }
                }
               
                ExpeditionCompleted(submarine);
                break;
            case ExpeditionDestinationObjectType.PointOfInterest:
                var poi = submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest;
                // Recorded for every point-of-interest arrival; SetPointOfInterestExplored itself
                // skips the excluded types.
                SetPointOfInterestExplored(poi);
                // Trenches get two flares at their snap points further down, instead of one flare
                // at the sub.
                if (poi.pointOfInterestType != PointOfInterestTypes.Trench)
                {
                    SceneReferenceController.SR.objectPlacement.SpawnFlareAndPlaceAtLocation(submarine.transform);
                }
                poi.pointOfInterestUnknown = false;
                switch (poi.pointOfInterestType)
                {
                    case PointOfInterestTypes.DestroyedCentralHub:
                        // Requires at least one DestroyedCentralHub building module, because First
                        // throws InvalidOperationException when there is none.
                        SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.DestroyedCentralHub).First().showStatusTags = true;
                        // An undiscovered hub fires its point-of-interest event and a discovered
                        // one sends the sub home.
                        if (!submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest.isDiscovered)
                        {
                            if (submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest
                                .pointOfInterestType == PointOfInterestTypes.None)
                            {
                                ExpeditionCompleted(submarine);
                            }
                            else
                            {
                                SceneReferenceController.SR.eventTriggerManager.TriggerPOIEvent(
                                    submarine.explorationSubmarineModule,
                                    submarine.explorationSubmarineModule.expeditionObjectReferance
                                        .destinationPointOfInterest,
                                    submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest.pointOfInterestType);
                            }
                        }
                        else
                        {
                            ExpeditionCompleted(submarine);
                        }
                        break;
                    case PointOfInterestTypes.CreatureHabitat:
                        // Reaching the creature habitat starts the game ending, and the sub is not
                        // sent home.
                        SceneReferenceController.SR.gameEnding.TriggerEnding();
                        break;
                    case PointOfInterestTypes.Trench:
                        // Uses snap points 3 and 1, so the trench must have at least four snap
                        // point objects.
                        SceneReferenceController.SR.objectPlacement.SpawnFlareAndPlaceAtLocation(submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest.snapPointsObjects[3].transform);
                        SceneReferenceController.SR.objectPlacement.SpawnFlareAndPlaceAtLocation(submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest.snapPointsObjects[1].transform);
                        if (!submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest.isDiscovered)
                        {
                            SceneReferenceController.SR.eventTriggerManager.TriggerPOIEvent(
                                submarine.explorationSubmarineModule,
                                submarine.explorationSubmarineModule.expeditionObjectReferance
                                    .destinationPointOfInterest,
                                submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest.pointOfInterestType);
                        }
                        else
                        {
                            ExpeditionCompleted(submarine);
                        }
                        break;
                    // Every other point-of-interest type fires its event on each visit, discovered
                    // or not, and leaves completion to that event.
                    default:
                        SceneReferenceController.SR.eventTriggerManager.TriggerPOIEvent(submarine.explorationSubmarineModule,
                            submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest,
                            submarine.explorationSubmarineModule.expeditionObjectReferance
                                .destinationPointOfInterest.pointOfInterestType);
                        break;

                }
                break;
            // Large and small deposits, habitats and tumors only mark the spot with a flare and
            // head home; tumors also raise OnTumorExplored.
            case ExpeditionDestinationObjectType.LargeResouceDeposit:
                SceneReferenceController.SR.objectPlacement.SpawnFlareAndPlaceAtLocation(submarine.transform);
                ExpeditionCompleted(submarine);
                break;
            case ExpeditionDestinationObjectType.SmallResourceDeposit:
                SceneReferenceController.SR.objectPlacement.SpawnFlareAndPlaceAtLocation(submarine.transform);
                ExpeditionCompleted(submarine);
                break;
            case ExpeditionDestinationObjectType.Habitat:
                SceneReferenceController.SR.objectPlacement.SpawnFlareAndPlaceAtLocation(submarine.transform);
                ExpeditionCompleted(submarine);
                break;
            case ExpeditionDestinationObjectType.Tumor:
                SceneReferenceController.SR.objectPlacement.SpawnFlareAndPlaceAtLocation(submarine.transform);
                OnTumorExplored?.Invoke();
                ExpeditionCompleted(submarine);
                break;
        }

        // Runs after the switch, so every destination type reaches listeners, with
        // non-point-of-interest destinations reported as None.
        if (submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest != null)
        {
            onPoIExplored?.Invoke(submarine.explorationSubmarineModule.expeditionObjectReferance.destinationPointOfInterest.pointOfInterestType);
        }
        else
        {
            onPoIExplored?.Invoke(PointOfInterestTypes.None);
            
        }
        onExpeditionTargetReached?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Adds the type to the set of distinct explored types and pushes the set's size as the
    /// achievement stat. The listed types are excluded: exploring a Trench changes nothing, while
    /// the first visit to another type raises the stat by one.
    /// </summary>
    private void SetPointOfInterestExplored(PointOfInterest pointOfInterest)
    {
        var type = pointOfInterest.pointOfInterestType;
        if (type == PointOfInterestTypes.None || 
            type == PointOfInterestTypes.AnomalousGrowth || 
            type == PointOfInterestTypes.MonsterCage 
            || type == PointOfInterestTypes.Trench || 
            type == PointOfInterestTypes.MysteriousFlesh || 
            type == PointOfInterestTypes.CreatureHabitat || 
            type == PointOfInterestTypes.AnomalousCarcass)
        {
            return;
        }

        // HashSet.Add returns false for a type already in the set, so the stat is pushed only when
        // the count grows.
        if (exploredPoIs.Add(pointOfInterest.pointOfInterestType))
        {
            AchievementManager.UpdateStat(StatTypes.ExploredPointsOfInterest, exploredPoIs.Count);
        }
    }


    public event PoIExplored onPoIExplored;
    public delegate void PoIExplored(PointOfInterestTypes pointOfInterestType);
    public event TumorExplored OnTumorExplored;
    public delegate void TumorExplored();

    /// <summary>
    /// Places a MiniHub ahead of the sub, marks it as under construction with this sub as a
    /// construction unit, points the sub's constructionTarget at it, and unlocks the outpost
    /// achievement. Any building placement already in progress is cancelled before the spawn.
    /// </summary>
    private BuildingModule EstablishOutpost(ControllableUnit submarine, Vector3 outpostPos)
    {
        // The offset follows the sub's facing at arrival, so the outpost sits 15 units past
        // buildPos along that heading.
        outpostPos += (submarine.transform.forward * 15f);
        SceneReferenceController.SR.objectPlacement.CancelBuildingPlacement();
        var building = SceneReferenceController.SR.objectPlacement.SpawnBuildingAndPlaceAtLocation(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.MiniHub), outpostPos, false);
        building.BuildingStage = BuildingModule.BuildingConstructionStage.UnderConstruction;
        building.constructionUnits.Add(submarine);
        submarine.explorationSubmarineModule.constructionTarget = building;
        AchievementManager.UnlockAchievement(Achievement.Id15_Outpost);
        return building;
    }

    /// <summary>
    /// Marks the expedition completed and sends the sub to the closest free docking point among all
    /// buildings with a dock module. For example, free points 40 and 25 units away give the one at
    /// 25, and because of &lt;= a tie goes to the module that is later in the list. If no dock has
    /// a free point, the home building's dock is used.
    /// </summary>
    public void ExpeditionCompleted(ControllableUnit submarine)
    {
        submarine.explorationSubmarineModule.expeditionCompleted = true;
        var dockingModules = buildingManager.buildingModules.Where(x => x.dockModule != null).ToList();

        var targetDockingModuleIndex = -1;
        var subPosition = submarine.transform.position;
        var shortestDistance = float.PositiveInfinity;
        bool dockSet = false;
        var nearestEmptyDock = subPosition;
        for (int i = 0; i < dockingModules.Count(); i++)
        {
            // A negative index means this dock module has no free point.
            var dockingPointIndex = dockingModules[i].dockModule.GetNextFreeDockingPoint();
            if (dockingPointIndex >= 0)
            {
                var dockingPoint = dockingModules[i].dockModule.GetDockingPointPosition(dockingPointIndex);
                var distance = Vector3.Distance(subPosition, dockingPoint);
                if (distance <= shortestDistance)
                {
                    dockSet = true;
                    targetDockingModuleIndex = dockingPointIndex;
                    shortestDistance = distance;
                    nearestEmptyDock = dockingPoint;

                }
            }
        }

        if (dockSet)
        {
            submarine.targetDockingModuleIndex = targetDockingModuleIndex;
            submarine.destinationPosition = nearestEmptyDock;
        }
        else
        {
            // With no free point found, the home dock's next free index is used as returned.
            submarine.targetDockingModuleIndex = submarine.homeBuildingModule.dockModule.GetNextFreeDockingPoint();
            submarine.destinationPosition = submarine.homeBuildingModule.dockModule.GetDockingPointPosition(
                submarine.targetDockingModuleIndex);
        }

    }

    /// <summary>
    /// Shows the return alert, unsuspends each crew member still assigned to a role, and clears all
    /// three expedition fields so the sub counts as idle wherever those fields are checked. It then
    /// raises onExpeditionTargetReached again so the same listeners can refresh.
    /// </summary>
    public void SubReturnedToBase(ControllableUnit submarine)
    {
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_ExplorationSubmarineReturnedText"), OutcomePanels.Positive);

        for (int i = 0; i < submarine.explorationSubmarineModule.submarineRoles.Count; i++)
        {
            if (submarine.explorationSubmarineModule.submarineRoles[i].crewMemberInRole != null)
            {
                SceneReferenceController.SR.crewManager.UnsuspendCrew(submarine.explorationSubmarineModule.submarineRoles[i].crewMemberInRole);
            }
        }
        // A null reference makes CalculateExplorationSubJourneyPercentage return 0 for this sub.
        submarine.explorationSubmarineModule.expeditionObjectReferance = null;
        submarine.explorationSubmarineModule.expeditionActive = false;
        submarine.explorationSubmarineModule.expeditionCompleted = false;
        
        onExpeditionTargetReached?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// True when some active sub is headed for that point.
    /// </summary>
    public bool CheckSubAssignedToExpeditionDestinationPosition(Vector3 expeditionDestinationPoint)
    {
        return !(GetSubIndexAssignedToExpeditionDestinationPosition(expeditionDestinationPoint) == -1);
    }

    /// <summary>
    /// Returns the index in explorationSubs of the first active sub that targets the point, or -1
    /// if there is none. A sub matches either on its own destinationPosition or on the position of
    /// its expedition object's target for that type. Unity's Vector3 == compares approximately, so
    /// tiny float differences still match. Tumors and small deposits have no case below and match
    /// only through destinationPosition.
    /// </summary>
    public int GetSubIndexAssignedToExpeditionDestinationPosition(Vector3 expeditionDestinationPoint)
    {
        for (int i = 0; i < explorationSubs.Count; i++)
        {
            // Checked first, so a sub sent to an anomalous outpost matches on that outpost
            // position.
            if (explorationSubs[i].destinationPosition == expeditionDestinationPoint && explorationSubs[i].explorationSubmarineModule.expeditionActive)
            {
                return i;
            }

            if (explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance != null &&
                        explorationSubs[i].explorationSubmarineModule.expeditionActive)
            {
                switch (explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance.expeditionDestinationObjectType)
                {
                    case ExpeditionDestinationObjectType.Biome:
                        // Biome targets are compared with the expedition object's transform rather
                        // than the biome's position.
                        if ((explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance
                                 .destinationBiomeScriptableObject != null &&
                             expeditionDestinationPoint ==
                             explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance
                                 .transform
                                 .position))
                        {
                            return i;
                        }
                        break;
                    case ExpeditionDestinationObjectType.PointOfInterest:
                        if ((explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance
                                 .destinationPointOfInterest != null &&
                             expeditionDestinationPoint ==
                             explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance
                                 .destinationPointOfInterest.transform.position))
                        {
                            return i;

                        }
                        break;
                    case ExpeditionDestinationObjectType.LargeResouceDeposit:
                        if ((explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance
                                 .destinationResource != null &&
                             expeditionDestinationPoint ==
                             explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance
                                 .destinationResource
                                 .transform.position))
                        {
                            return i;
                        }
                        break;
                    case ExpeditionDestinationObjectType.Habitat:
                        if ((explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance
                                 .destinationHabitat != null &&
                             expeditionDestinationPoint ==
                             explorationSubs[i].explorationSubmarineModule.expeditionObjectReferance.destinationHabitat
                                 .transform.position))
                        {                            
                            return i;
                        }
                        break;
                }
            }
        }
        return -1;

    }
    /// <summary>
    /// Rebuilds the functional-module cache as a side effect, and GetDistanceFromSubmarineCommand
    /// relies on that rebuild.
    /// </summary>
    public bool CanAccessSubmarineCommand()
    {
        GetFunctionalSubmarineCommandModules();
        if (functionalSubmarineCommandModules.Count > 0)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Returns the distance to the nearest functional command module, or 0 when none is functional.
    /// For example, modules 120 and 80 units away give 80.
    /// </summary>
    public float GetDistanceFromSubmarineCommand(Vector3 location)
    {
        float distToSendFrom = 0;
        float shortestDistance = Mathf.Infinity;
        if (CanAccessSubmarineCommand())
        {
            for (int i = 0; i < functionalSubmarineCommandModules.Count; i++)
            {
                float distance = Vector3.Distance(functionalSubmarineCommandModules[i].transform.position, location);
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    distToSendFrom = distance;
                }
            }
        }
        return distToSendFrom;
    }
    private List<BuildingModule> GetFunctionalSubmarineCommandModules()
    {
        // Filters with isBuildingFunctional at the time of the call, so the result reflects the
        // current state of each building.
        functionalSubmarineCommandModules = submarineCommandModules.Where(x => buildingManager.isBuildingFunctional(x)).ToList();
        return functionalSubmarineCommandModules;
    }

    /// <summary>
    /// Walks the resource list in its stored order and sonar-tags up to numToAdd unlit deposits of
    /// the requested size that lie within range and are not yet scanned. It takes the first matches
    /// in list order, not the nearest; with numToAdd 1 it stops after the first hit.
    /// </summary>
    private void UnlockNearbyResources(bool largeResources, Vector3 position, int numToAdd = 2, int range = 300)
    {
        int resourcesAdded = 0;
        for (int i = 0; i < SceneReferenceController.SR.resourceManager.resourceList.Count; i++)
        {
            // The scanned-list check keeps a deposit from being added to scannedResources twice.
            if (SceneReferenceController.SR.resourceManager.resourceList[i].isLargeResourceDeposit == largeResources
                && SceneReferenceController.SR.resourceManager.resourceList[i].Lit == false
                && Vector3.Distance(position, SceneReferenceController.SR.resourceManager.resourceList[i].transform.position) <= range
                && !SceneReferenceController.SR.sonarTowerManager.scannedResources.Contains(SceneReferenceController.SR.resourceManager.resourceList[i]))
            {
                SceneReferenceController.SR.resourceManager.resourceList[i].IsTaggedBySonar = true;
                SceneReferenceController.SR.sonarTowerManager.scannedResources.Add(SceneReferenceController.SR.resourceManager.resourceList[i]);
                resourcesAdded++;
                if (resourcesAdded >= numToAdd)
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Applies the same selection as UnlockNearbyResources to points of interest of any type.
    /// </summary>
    private void UnlockNearbyPointsOfInterest(Vector3 position, int numToAdd = 2, int range = 300)
    {
        int pointsAdded = 0;
        for (int i = 0; i < SceneReferenceController.SR.pointOfInterestController.pointsOfInterest.Count; i++)
        {
            if (SceneReferenceController.SR.pointOfInterestController.pointsOfInterest[i].Lit == false 
                && Vector3.Distance(position, SceneReferenceController.SR.pointOfInterestController.pointsOfInterest[i].transform.position) <= range
                && !SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Contains(SceneReferenceController.SR.pointOfInterestController.pointsOfInterest[i]))
            {
                SceneReferenceController.SR.pointOfInterestController.pointsOfInterest[i].IsTaggedBySonar = true;
                SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Add(SceneReferenceController.SR.pointOfInterestController.pointsOfInterest[i]);
                pointsAdded++;
                if (pointsAdded >= numToAdd)
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Applies the same selection as UnlockNearbyResources to habitats.
    /// </summary>
    private void UnlockNearbyHabitats(Vector3 position, int numToAdd = 2, int range = 300)
    {
        int habitatsAdded = 0;
        for (int i = 0; i < SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats.Count; i++)
        {
            if (SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].Lit == false &&
                Vector3.Distance(position, SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].transform.position) <= range
                && !SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Contains(SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i]))
            {
                SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].IsTaggedBySonar = true;
                SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Add(SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i]);
                habitatsAdded++;
                if (habitatsAdded >= numToAdd)
                {
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Unlike the other unlockers, this sorts every tumor by distance and checks neither range nor
    /// lit state. It therefore tags the nearest unscanned tumors however far away they are; with 2
    /// it tags the two closest not yet scanned.
    /// </summary>
    private void UnlockNearbyTumors(Vector3 position, int numToAdd = 2)
    {
        var tumors = SceneReferenceController.SR.tumorManager.allTumors.OrderBy(x => Vector3.Distance(position, x.transform.position)).ToList();
        int tumorsAdded = 0;
        foreach (var tumor in tumors)
        {
            if (!SceneReferenceController.SR.sonarTowerManager.scannedTumors.Contains(tumor))
            {
                tumor.IsTaggedBySonar = true;
                SceneReferenceController.SR.sonarTowerManager.scannedTumors.Add(tumor);
                tumorsAdded++;
                if (tumorsAdded >= numToAdd)
                {
                    return;
                }
            }
        }
    }
    
    /// <summary>
    /// Sets the flag, unlocks the achievement, enters the Dark Glows event and starts a 60 second
    /// wait. ExpeditionCompleted is left to that coroutine.
    /// </summary>
    private void FirstDarkGlowsExpedition(ControllableUnit sub)
    {
        firstDarkGlowsExpeditionSent = true;
        AchievementManager.UnlockAchievement(Achievement.Id16_WhosAfraidOfTheDark);
        SceneReferenceController.SR.eventTriggerManager.EnterDarkGlows();
        StartCoroutine(CompleteDarkGlowsExpeditionAfterTime(sub, 60f));
    }

    

    /// <summary>
    /// First phase: records the waiting state, waits, then sends the sub home and hands off to
    /// DestroyDarkGlowsSub. The return time is half the travel time, capped at 35 seconds; for
    /// example, 400 units at speed 10 gives 20.
    /// </summary>
    IEnumerator CompleteDarkGlowsExpeditionAfterTime(ControllableUnit sub, float time)
    {
        darkGlowsExpeditionData = new DarkGlowsExpeditionData()
        {
            targetSubId = sub.savableEntity.uniqueID, waitingToTurnBack = true, waitingToDestroySub = false,
            timeRemaining = time
        };
        yield return new WaitForSeconds(time);
        
        ExpeditionCompleted(sub);
        // destinationPosition was just set by ExpeditionCompleted, so this is the distance to the
        // chosen dock.
        var distance = Vector3.Distance(sub.transform.position, sub.destinationPosition);
        var speed = sub.aIPath.speed;
        var backTripTime = Mathf.Min(distance / speed / 2, MaxTimeBeforeDestroyingDarkGlowsSub);
        darkGlowsExpeditionData = new DarkGlowsExpeditionData()
        {
            targetSubId = sub.savableEntity.uniqueID, waitingToTurnBack = false, waitingToDestroySub = true,
            timeRemaining = backTripTime
        };
        StartCoroutine(DestroyDarkGlowsSub(sub));
    }

    /// <summary>
    /// Passes timeRemaining minus 5, floored at 0, to StartThreatWave; a 20 second countdown gives
    /// 15. It then counts down each frame, resets the saved state, spawns a sonar-tagged recovery
    /// point of interest where the sub is, and destroys the sub.
    /// </summary>
    IEnumerator DestroyDarkGlowsSub(ControllableUnit subToDestroy)
    {
        var threatWaveTime = Mathf.Max(darkGlowsExpeditionData.timeRemaining - 5f, 0);
        SceneReferenceController.SR.threatManager.StartThreatWave(threatWaveTime);
        // The loop also ends if waitingToDestroySub is cleared. Decrementing the field keeps the
        // countdown that SaveData stores up to date.
        while (darkGlowsExpeditionData.waitingToDestroySub && darkGlowsExpeditionData.timeRemaining > 0)
        {
            darkGlowsExpeditionData.timeRemaining -= Time.deltaTime;
            yield return null;
        }
        // Reset before the sub is destroyed, so a later save does not resume this sequence.
        darkGlowsExpeditionData = new DarkGlowsExpeditionData();
        var pos = subToDestroy.transform.position;
        // If sampling the terrain height throws, the sub's own position is kept.
        try
        {
            var height = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(pos);
            pos = new Vector3(pos.x, height, pos.z);
        }
        catch (Exception)
        {
            // ignored
        }
        
        var poi = SceneReferenceController.SR.terrainGenerator
            .SpawnPointOfInterest(PointOfInterestTypes.DarkGlowsRecovery, pos).GetComponent<PointOfInterest>();
        // Only a spawned object that has a PointOfInterest component is tagged and added to the
        // scanned list.
        if (poi != null)
        {
            poi.IsTaggedBySonar = true;
            SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Add(poi);
        }
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_SubDestroyedAlert", 
            subToDestroy.explorationSubmarineModule.subName), OutcomePanels.Negative);
        SceneReferenceController.SR.controllableUnitManager.DestroyControllableUnit(subToDestroy, false, false, false);
    }
    /// <summary>
    /// Picks a whole second from 1 to the travel time minus 1, ticks once per second, and makes one
    /// roll at the first tick past that second. For example, on a 30 second trip with second 12
    /// chosen, the roll happens at second 13; with 60 plus 10, rolls of 71 to 99 destroy the sub.
    /// The coroutine ends after that single roll.
    /// </summary>
    IEnumerator ChanceToDestroyExplorationSubmarine(ControllableUnit subToDestroy, ExpeditionObject expeditionObject)
    {
        var distance = Vector3.Distance(subToDestroy.transform.position, expeditionObject.transform.position);
        var speed = subToDestroy.aIPath.speed;

        var timeToCompleteSeconds = distance / speed;
        float secondsElapsed = 0;
        int timeToDiePotentially = (int)UnityEngine.Random.Range(1f, timeToCompleteSeconds - 1); // cast the float to an int so its cleaner
        while (secondsElapsed < timeToCompleteSeconds)
        {
                        
            // this is where the chance to die is for one quick jaunt
            if (secondsElapsed > timeToDiePotentially)
            {
                // check RNG
                var rand = UnityEngine.Random.Range(0, 100);
                // The null check covers a sub that was destroyed earlier in the trip.
                if (subToDestroy != null && rand > expeditionObject.ChanceOfSuccess + successInflation)
                {
                    SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_SubDestroyedAlert", 
                        subToDestroy.explorationSubmarineModule.subName), OutcomePanels.Negative);
                    SceneReferenceController.SR.controllableUnitManager.DestroyControllableUnit(subToDestroy, false, false, true);
                }
                yield break;
            }
            yield return new WaitForSeconds(1f);
            secondsElapsed += 1;
        }
    }

    /// <summary>
    /// Returns a fraction made by dividing a 0 to 100 figure by 100, or 0 for a null sub, a sub
    /// without a target, or an inactive expedition. The denominator is twice the home-to-target
    /// distance. Outbound, the figure is distance from home over that; after completion it is
    /// distance from the target over that, plus 50. With the target 200 from home, 100 out gives
    /// 0.25, and 50 from the target on the way back gives 0.625.
    /// </summary>
    public float CalculateExplorationSubJourneyPercentage(ControllableUnit explorationSub)
    {
        if(explorationSub == null || explorationSub.explorationSubmarineModule.expeditionObjectReferance == null)
            return 0f;
        
        float distanceAtoB = Vector3.Distance(explorationSub.transform.position, explorationSub.explorationSubmarineModule.expeditionObjectReferance.transform.position);
        float distanceAtoHome = Vector3.Distance(explorationSub.transform.position, explorationSub.homeBuildingModule.transform.position);
        float distanceHometohome = Vector3.Distance(explorationSub.explorationSubmarineModule.expeditionObjectReferance.transform.position,
            explorationSub.explorationSubmarineModule.controllableUnit.homeBuildingModule.transform.position) * 2;
        float journeyCompletion = 0;

        if (explorationSub.explorationSubmarineModule.expeditionActive == true)
        {
            if (!explorationSub.explorationSubmarineModule.expeditionCompleted)
            {
                journeyCompletion = (distanceAtoHome / distanceHometohome) * 100;
            }
            else
            {
                journeyCompletion = (distanceAtoB / distanceHometohome) * 100;
                journeyCompletion += 50f;
            }
        }
        else
        {
            journeyCompletion = 0;
        }

        return journeyCompletion / 100;
    }

    /// <summary>
    /// Tries each known destination type in turn and returns the first expedition object that
    /// targets the given object. A GameObject is considered only when checkGameobject is true, and
    /// then through its own ExpeditionObject component. Null or unmatched input returns null.
    /// </summary>
    public ExpeditionObject FindExpeditionObjectReferance(object dataObject, bool checkGameobject = false)
    {
        Resource resourceData = dataObject as Resource;
        PointOfInterest poiData = dataObject as PointOfInterest;
        Biome biomeData = dataObject as Biome;
        Habitat habitatData = dataObject as Habitat;
        AnomalyTumor tumorData = dataObject as AnomalyTumor;
        GameObject gameObjectData = dataObject as GameObject;

        if (resourceData != null)
        {
            return expeditionObjects
                .FirstOrDefault(x => x.destinationResource == resourceData);
        }
        else if (poiData != null)
        {
            return expeditionObjects
                .FirstOrDefault(x => x.destinationPointOfInterest == poiData);
        }
        else if (biomeData != null)
        {
            return expeditionObjects
                .FirstOrDefault(x => x.destinationBiomeScriptableObject == biomeData);
        }
        else if (habitatData != null)
        {
            return expeditionObjects
                .FirstOrDefault(x => x.destinationHabitat == habitatData);
        }
        else if (tumorData != null)
        {
            return expeditionObjects.FirstOrDefault(x => x.destinationTumor == tumorData);
        }
        else if (checkGameobject && gameObjectData != null)
        {
            var expeditionObject = gameObjectData.GetComponent<ExpeditionObject>();
            if (expeditionObject != null)
            {
                return expeditionObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Null entries and objects without a SavableEntity are logged and left out, so they drop from
    /// the saved list instead of stopping the save.
    /// </summary>
    public object SaveData()
    {
        List<string> expeditionDestinationGameObjectsUIDs = new List<string>();
        List<string> submarineCommandModules = new List<string>();

        for (int i = 0; i < expeditionObjects.Count; i++)
        {
            if (expeditionObjects[i] == null)
            {
                Debug.LogError("An Expedition Object is null in the list of expeditionObjects");
            }
            else
            {
                var seGO = expeditionObjects[i].GetComponent<SavableEntity>();
                if (seGO == null)
                {
                    Debug.LogError($"The Saveable entity of an expedition object is null for expedition object: {expeditionObjects[i]}");
                }
                else
                {
                    expeditionDestinationGameObjectsUIDs.Add(seGO.uniqueID);
                }
            }

        }

        // this. marks the field, since a local list of ids has the same name.
        for (int i = 0; i < this.submarineCommandModules.Count; i++)
        {
            if (this.submarineCommandModules[i] == null)
            {
                Debug.LogError($"A submarineCommandModules Object is null in the list of submarineCommandModules");
            }
            else
            {
                submarineCommandModules.Add(this.submarineCommandModules[i].savableEntity.uniqueID);
            }
        }

        var exploredPoITypes = new List<PointOfInterestTypes>();
        // Copies the set into a list for the save data.
        exploredPoITypes.AddRange(exploredPoIs);
        return new SaveEntityData()
        {
            expeditionDestinationGameObjectsUIDs = expeditionDestinationGameObjectsUIDs,
            submarineCommandModules = submarineCommandModules,
            darkGlowsExplored = firstDarkGlowsExpeditionSent,
            firstDarkGlowsExpedition = darkGlowsExpeditionData,
            exploredPoITypes = exploredPoITypes
        };
    }

    /// <summary>
    /// Appends to the existing lists rather than clearing them, and restarts the creature habitat
    /// watcher for any restored creature habitat target. It then resumes whichever Dark Glows phase
    /// was saved, and finally registers small resource deposits if none are targets.
    /// </summary>
    public void LoadData(object loadData)
    {
        SaveEntityData data = (SaveEntityData)loadData;

        for (int i = 0; i < data.expeditionDestinationGameObjectsUIDs.Count; i++)
        {
            var expeditionObject = SceneReferenceController.SR.prefabManager.GetUniqueExpeditionObject(data.expeditionDestinationGameObjectsUIDs[i]);
            // Ids that resolve to nothing are skipped.
            if (expeditionObject == null) continue;
            expeditionObjects.Add(expeditionObject);
            if (IsCreatureHabitatExpedition(expeditionObject))
            {
                StartCoroutine(TriggerEndCutsceneWhenSubReachesAnomalousBiome(expeditionObject));
            }
        }

        for (int i = 0; i < data.submarineCommandModules.Count; i++)
        {
            // Added without the null check used for expedition objects above.
            submarineCommandModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.submarineCommandModules[i]));
        }
        // A null list leaves the set empty and the stat unchanged.
        if (data.exploredPoITypes != null)
        {
            foreach (var poiType in data.exploredPoITypes)
            {
                exploredPoIs.Add(poiType);
            }
            AchievementManager.UpdateStat(StatTypes.ExploredPointsOfInterest, exploredPoIs.Count);
        }

        firstDarkGlowsExpeditionSent = data.darkGlowsExplored;
        darkGlowsExpeditionData = data.firstDarkGlowsExpedition;
        // A sub that was waiting to turn back restarts the 60 second wait, while one waiting to be
        // destroyed resumes with the saved timeRemaining. If the sub has not spawned yet, a
        // CollectionChanged handler waits for it.
        if (darkGlowsExpeditionData.waitingToTurnBack)
        {
            var sub = SceneReferenceController.SR.controllableUnitManager.controllableUnits.FirstOrDefault(x =>
                x.savableEntity.uniqueID == darkGlowsExpeditionData.targetSubId);
            if (sub != null)
            {
                StartCoroutine(CompleteDarkGlowsExpeditionAfterTime(sub, 60f));
            }
            else
            {
                SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged += CompleteDarkGlowsExpeditionOnLoad;
            }
        }
        else if(darkGlowsExpeditionData.waitingToDestroySub)
        {
            var sub = SceneReferenceController.SR.controllableUnitManager.controllableUnits.FirstOrDefault(x =>
                x.savableEntity.uniqueID == darkGlowsExpeditionData.targetSubId);
            if (sub != null)
            {
                StartCoroutine(DestroyDarkGlowsSub(sub));
            }
            else
            {
                SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged += DestroyDarkGlowsSubOnLoad;
            }
        }
        
        // If any small deposit is already an expedition target, loading ends here. Otherwise the
        // ExpeditionObject on every cached small resource is initialised and registered.
        if (expeditionObjects.Any(resource => resource.destinationResource != null && !resource.destinationResource.isLargeResourceDeposit)) return;
        var smallResources = SceneReferenceController.SR.prefabManager.ResourceCache.Where(resource => !resource.isLargeResourceDeposit).ToList();
        for (int i = 0; i < smallResources.Count; i++)
        {
            var expedition = smallResources[i].gameObject.GetComponent<ExpeditionObject>();
            expedition.Initialize();
            expeditionObjects.Add(expedition);
        }
    }

    /// <summary>
    /// Watches newly added units for the saved target id. On a match it starts the first phase with
    /// a 30 second wait and unsubscribes, so it acts at most once. Changes without new items, or an
    /// empty saved id, return early and leave the handler attached.
    /// </summary>
    void CompleteDarkGlowsExpeditionOnLoad(object sender, NotifyCollectionChangedEventArgs e)
    {
        if(string.IsNullOrEmpty(darkGlowsExpeditionData.targetSubId)) return;
        if(e.NewItems == null) return;
        
        ControllableUnit subModule = null;
        foreach (ControllableUnit spawnedSubModule in e.NewItems)
        {
            if (spawnedSubModule != null && spawnedSubModule.savableEntity.uniqueID.Equals(darkGlowsExpeditionData.targetSubId))
            {
                subModule = spawnedSubModule;
                break;
            }
        }

        if (subModule == null)
        {
            return;
        }
        
        StartCoroutine(CompleteDarkGlowsExpeditionAfterTime(subModule, 30f));
        SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged -= CompleteDarkGlowsExpeditionOnLoad;
    }
    
    /// <summary>
    /// Works like CompleteDarkGlowsExpeditionOnLoad, but on a match it resumes the destruction
    /// countdown with the saved timeRemaining.
    /// </summary>
    void DestroyDarkGlowsSubOnLoad(object sender, NotifyCollectionChangedEventArgs e)
    {
        if(string.IsNullOrEmpty(darkGlowsExpeditionData.targetSubId)) return;
        if(e.NewItems == null) return;
        
        ControllableUnit subModule = null;
        foreach (ControllableUnit spawnedSubModule in e.NewItems)
        {
            if (spawnedSubModule != null && spawnedSubModule.savableEntity.uniqueID.Equals(darkGlowsExpeditionData.targetSubId))
            {
                subModule = spawnedSubModule;
                break;
            }
        }

        if (subModule == null)
        {
            return;
        }
        
        StartCoroutine(DestroyDarkGlowsSub(subModule));
        SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged -= DestroyDarkGlowsSubOnLoad;
    }
}
