/*
 * Owns every controllable unit (submarine or drone) in the scene and drives its behaviour through
 * a set of shared state objects. Units enter through SpawnDrone, which instantiates a prefab and
 * hands it to SubmarineSetup; from then on the unit lives in controllableUnits. Every two seconds
 * the UpdateState coroutine runs each unit's enter, update and exit steps, and the per-type idle
 * handlers below pick the next target and the state to enter on arrival. FixedUpdate adjusts
 * height and rotation every physics step, and DestroyControllableUnit undoes the registrations
 * before the GameObject is destroyed. Submarine costs come from a nested cost table used for
 * checks, deductions and refunds.
 */
using Assets.SimpleLocalization;
using PrimeTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class ControllableUnitManager : MonoBehaviour, ISaveable, IInitialise
{
    #region Lists and Collections

    /// <summary>
    /// Master list of live units. SubmarineSetup adds to it and DestroyControllableUnit removes
    /// from it; every per-frame and per-tick loop in this class walks it by index.
    /// </summary>
    public ObservableCollection<ControllableUnit> controllableUnits = new ObservableCollection<ControllableUnit>();
    public ObservableCollection<DestroyedSubmarine> destroyedSubs = new ObservableCollection<DestroyedSubmarine>();
    public ControllableUnitDirectlyCaptureWildlife controllableUnitDirectlyCaptureWildlife = new ControllableUnitDirectlyCaptureWildlife();

    /// <summary>
    /// One instance of each state, shared by every unit. States are compared by reference
    /// throughout (for example CurrentState != controllableUnitIdleState), so each must stay the
    /// single instance held here and must not be replaced per unit.
    /// </summary>
    [Header("Controllable Unit States")]
    #region states
    public ControllableUnitIdleState controllableUnitIdleState = new ControllableUnitIdleState();
    public ControllableUnitDeactivationState controllableUnitDeactivationState = new ControllableUnitDeactivationState();

    public ControllableUnitWaitAtPositionState controllableUnitWaitAtPositionState = new ControllableUnitWaitAtPositionState();
    public ControllableUnitMovingToDestinationState controllableUnitMovingToDestinationState = new ControllableUnitMovingToDestinationState();
    public ControllableUnitCollectResourceState controllableUnitCollectResourceState = new ControllableUnitCollectResourceState();
    public ControllableUnitDeliverResourceState controllableUnitDeliverResourceState = new ControllableUnitDeliverResourceState();
    public ControllableUnitMiningState controllableUnitMiningState = new ControllableUnitMiningState();
    public ControllableUnitConstructionState controllableUnitcConstructionState = new ControllableUnitConstructionState();
    public ControllableUnitRepairingState controllableUnitRepairingState = new ControllableUnitRepairingState();
    public ControllableUnitDepartCrewState controllableUnitDepartCrewState = new ControllableUnitDepartCrewState();
    public ControllableUnitDestroyedState controllableUnitDestroyedState = new ControllableUnitDestroyedState();
    public ControllableUnitBeingRepairedState controllableUnitBeingRepairedState = new ControllableUnitBeingRepairedState();
    public ControllableUnitDockingState controllableUnitDockingState = new ControllableUnitDockingState();

    #endregion

    /// <summary>
    /// Filled by SpawnDrone only for units that have an exploration or mining module.
    /// </summary>
    public List<ControllableUnit> idleSubs = new List<ControllableUnit>(0);
    [SerializeField] private float subUpdateTime = 1f;
    [SerializeField] private bool updatingSubs = true;
    [SerializeField] private List<SubmarineType> startingDrones = new List<SubmarineType>();

    /// <summary>
    /// Awake fills this with the thirteen state instances declared above.
    /// </summary>
    public List<IControllable> allControllableUnitState = new List<IControllable>();

    //this can probably move to its own script
    private List<string> uniqueExplorationSubNameKeys = new List<string>()
    {
        "_SubAlfa",
        "_SubBravo",
        "_SubCharlie",
        "_SubDelta",
        "_SubEcho",
        "_SubFoxtrot",
        "_SubGolf",
        "_SubHotel",
        "_SubIndia",
        "_SubJuliett",
        "_SubKilo",
        "_SubLima",
        "_SubMike",
        "_SubNovember",
        "_SubOscar",
        "_SubPapa",
        "_SubQuebec",
        "_SubRomeo",
        "_SubSierra",
        "_SubTango",
        "_SubUniform",
        "_SubVictor",
        "_SubWhiskey",
        "_SubXray",
        "_SubYankee",
        "_SubZulu"
    };
    #endregion
    #region fields

    /// <summary>
    /// Backing value for CurrentMaxSubmarineAmount; write it through the property so the tooltip
    /// refresh runs.
    /// </summary>
    private int currentMaxSubmarineAmount;
    /// <summary>
    /// Every set, including one through AddToMaxSubmarineAmount, refreshes the submarine tooltip,
    /// even when the value does not change.
    /// </summary>
    public int CurrentMaxSubmarineAmount
    {
        get
        {
            return currentMaxSubmarineAmount;
        }

        set
        {
            currentMaxSubmarineAmount = value;
            SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.UpdateSubmarineToolTipInfo();

        }
    }
    public EventHandler<string> IdleSubCountEventHandler;


    [Header("General References")]
    public TerrainUtilities terrainNoiseMachine;
    public BuildingManager buildingManager;
    public ResourceController resourceController;
    public SceneReferenceController sceneReferenceController;
    public WildlifeManager wildlifeManager;
    public ExplorationManager explorationManager;
    public Transform controllableUnitParent;




    [Header("Speed")]
    public float yPositionMovementSpeed;
    public float yHeight;

    [Header("Materials")]
    public Material submarineHighlightMaterial;
    public Material submarineMetalMaterial;

    [SerializeField] private SubmarineResourceCostCSVImporter submarineResourceCostCSVImporter;

    /// <summary>
    /// Cost table, read as [submarine type index][0][resource index] = amount. Positions with 0 or
    /// less cost nothing, and a resource's position matches its ResourceType value and its index in
    /// resourceController.allResources.
    /// </summary>
    public List<List<List<int>>> submarineResourceCostList;


    /// <summary>
    /// Holds the coroutine created in Initialise, which ToggleSubUpdate stops and restarts.
    /// </summary>
    [SerializeField] private IEnumerator subUpdate;
    [SerializeField] private MessageObject DestroyedControllableUnitMessage;

    #region spawning

    [Header("Spawn Drones")]
    public List<GameObject> dronePrefabs;

    #endregion

    #region Serializable variables
    [Header("Path Line renderer")]
    public LineRenderer pathLineRenderer;
    public float pathLinerendererWidth;

    public List<ResourceType> mineableResources;
    public List<ResourceType> subUpgradeResources;
    public bool subInventoryUpgrade;

    [Header("Destroyed Subs")]
    [SerializeField] private GameObject destroyedSubPrefab;
    #endregion
    #region Non-Serializable variables
    /// <summary>
    /// A single two-second wait, reused by the state-update coroutine and by IdleBehaviourDelay.
    /// </summary>
    WaitForSeconds updateStateDelay = new WaitForSeconds(2f);
    /// <summary>
    /// Scratch values for FixedUpdate. They are fields, so a unit with no path offsets moves with
    /// whatever offset and speedReduction the previously processed unit left behind.
    /// </summary>
    private float yValue;
    private float offset;
    private float speedReduction = 3f;

    /// <summary>
    /// The persisted form of this manager: the type of each live unit, the mineable resources list
    /// and the inventory-upgrade flag.
    /// </summary>
    [Serializable] private struct SaveEntityData
    {
        public List<SubmarineType> submarineTypes;
        public List<ResourceType> mineableResources;
        public bool subInventoryUpgrade;

    }

    #endregion
    #endregion
    /// <summary>
    /// Builds the submarine cost data and registers every state instance before any Initialise
    /// call.
    /// </summary>
    public void Awake()
    {
        submarineResourceCostCSVImporter.GenerateCSVResourceCost();

        #region initialise all states
        allControllableUnitState.Add(controllableUnitIdleState);
        allControllableUnitState.Add(controllableUnitDeactivationState);
        allControllableUnitState.Add(controllableUnitWaitAtPositionState);
        allControllableUnitState.Add(controllableUnitMovingToDestinationState);
        allControllableUnitState.Add(controllableUnitCollectResourceState);
        allControllableUnitState.Add(controllableUnitDeliverResourceState);
        allControllableUnitState.Add(controllableUnitMiningState);
        allControllableUnitState.Add(controllableUnitcConstructionState);
        allControllableUnitState.Add(controllableUnitRepairingState);
        allControllableUnitState.Add(controllableUnitDepartCrewState);
        allControllableUnitState.Add(controllableUnitDestroyedState);
        allControllableUnitState.Add(controllableUnitBeingRepairedState);
        allControllableUnitState.Add(controllableUnitDockingState);
        #endregion
    }

    /// <summary>
    /// Creates the state-update coroutine and starts it. ToggleSubUpdate uses subUpdate, so
    /// Initialise has to run before anything toggles updating.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        subUpdate = UpdateState();
        ToggleSubUpdate(true);
    }

    /// <summary>
    /// Stops the running coroutine first, so switching updating on twice never leaves two copies of
    /// the same loop running.
    /// </summary>
    public void ToggleSubUpdate(bool toggle)
    {
        updatingSubs = toggle;
        StopCoroutine(subUpdate);
        
        if (updatingSubs)
        {
            StartCoroutine(subUpdate);
        }
    }

    #region ObservableCollection sub methods

    /// <summary>
    /// Returns the # submarine that this submarine is out of all the same type of sub
    /// </summary>
    /// <param name="submarineModule"></param>
    /// <returns></returns>
    public int GetSubmarineNumber(ControllableUnit submarineModule)
    {
        // Stays 0 when the unit is not in controllableUnits, so an unknown unit gets number 1.
        int submarineNumber = 0;
        int id = submarineModule.gameObject.GetInstanceID();

        // Units are matched by GameObject instance ID rather than by reference.
        for (int i = 0; i < controllableUnits.Count; i++)
        {
            if (id == controllableUnits[i].gameObject.GetInstanceID())
            {
                // Takes the unit's position among units of the same type, in controllableUnits
                // order. Example: for the list [Mining A, Exploration B, Mining C], unit C filters
                // to [A, C], its index is 1, and the method returns 2.
                submarineNumber = controllableUnits.Where(x => x.submarineType.Equals(controllableUnits[i].submarineType)).ToList().IndexOf(controllableUnits[i]);
            }
        }

        // Converts the 0-based position into a number that starts at 1.
        return submarineNumber + 1;
    }
    #endregion
    /// <summary>
    /// Places each starting drone at the central hub, already docked, at a docking point the hub
    /// reports as free.
    /// </summary>
    public void SpawnStartingDrones()
    {
        for (int i = 0; i < startingDrones.Count; i++)
        {
            // The hub is looked up again on every pass, and a new free point is requested for each
            // drone.
            var hub = SceneReferenceController.SR.buildingManager.centralHubModule;
            int initDockInt = hub.dockModule.GetNextFreeDockingPoint();
            Vector3 initDockPoint = hub.dockModule.GetDockingPointPosition(initDockInt);

            SpawnDrone(startingDrones[i], initDockPoint, Quaternion.identity, hub, initDockInt, true);
        }
    }
    /// <summary>
    /// Spawns quantity drones of one type, all at the same position and not docked.
    /// </summary>
    public void SpawnDrone(SubmarineType droneType, int quantity = 1)
    {
        var hub = SceneReferenceController.SR.buildingManager.centralHubModule;
        // Every unit spawned here gets docking index -2. The "< -1" checks in the idle handlers
        // and the "> -2" check in IdleBehaviourDelay then treat it as having no assigned docking
        // point.
        int initDockInt = -2;
        Vector3 initDockPoint = hub.dockModule.GetDockingPointPosition(initDockInt);

        for (int i = 0; i < quantity; i++)
        {
            SpawnDrone(droneType, initDockPoint, Quaternion.identity, hub, initDockInt);
        }
    }

    /// <summary>
    /// Builds one unit from the prefab registered for its type, sets its home and docking point,
    /// and registers it through SubmarineSetup.
    /// </summary>
    public void SpawnDrone(SubmarineType submarineType, Vector3 position, Quaternion rotation, BuildingModule home, int dockingPt, bool docked = false)
    {
        // Uses the first prefab whose unit script has a matching submarineType. If no prefab
        // matches, FirstOrDefault returns null and reading .gameObject throws, so each spawnable
        // type needs a prefab.
        GameObject prefab = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.controllableUnitPrefabs.FirstOrDefault(x => x.controllableUnitScript.submarineType == submarineType).gameObject;
        var instantiatedDrone = Instantiate(prefab, position, rotation);
        ControllableUnit cU = instantiatedDrone.GetComponent<ControllableUnit>();

        cU.homeBuildingModule = home;
        cU.targetDockingModuleIndex = dockingPt;

        cU.isDocked = docked;

        // Only units with an exploration or a mining module enter idleSubs.
        if ((cU.explorationSubmarineModule != null) || (cU.miningSubmarineModule != null))
        {
            idleSubs.Add(cU);
        }

        // A docked unit takes the rotation of its docking point, which dockingPt has to index.
        if (docked)
        {
            cU.transform.rotation = home.dockModule.dockingPoints[dockingPt].pos.rotation;
        }

        // Registration happens last, after home, dock index and docked flag are set, so the setup
        // code sees the final values.
        SubmarineSetup(cU);

    }
    /// <summary>
    /// Runs every physics step for each unit. It repairs a missing home, corrects vertical position
    /// along the path, starts idle and docking height adjustments, and rotates units toward their
    /// target or within the dock.
    /// </summary>
    void FixedUpdate()
    {
        //This bit of code should fix the bug where I suspect that the submarine does not update State and is thus "floating" in the air
        for (int i = 0; i < controllableUnits.Count; i++)
        {
            // A unit whose home was removed, for example by ResetDockingPointOnDocksDestroyed,
            // gets a new home here. A unit that was docking drops back to idle because its docking
            // target no longer exists.
            if (controllableUnits[i].homeBuildingModule == null)
            {
                RecalculateHomeBuilding(controllableUnits[i]);

                if (controllableUnits[i].currentState == controllableUnitDockingState)
                {
                    controllableUnits[i].currentState = controllableUnitIdleState;
                }

                controllableUnits[i].isDocked = false;
            }
            // Vertical path following applies only to states that move the unit: idle, waiting and
            // docking are excluded here.
            if (controllableUnits[i].CurrentState != controllableUnitIdleState && controllableUnits[i].CurrentState != controllableUnitWaitAtPositionState && controllableUnits[i].CurrentState != controllableUnitDockingState)
            {
                // Skips units with no destination set (Vector3.zero) and units that are
                // delivering, mining or constructing, because those states hold the unit at its
                // target.
                if (controllableUnits[i].destinationPosition != Vector3.zero && controllableUnits[i].CurrentState != controllableUnitDeliverResourceState && controllableUnits[i].CurrentState != controllableUnitMiningState && controllableUnits[i].CurrentState != controllableUnitcConstructionState)
                {
                    // Lowest allowed height: the terrain height under the unit plus yHeight.
                    float yTerrainHeight = terrainNoiseMachine.SampleTerrainHeight(controllableUnits[i].transform.position) + yHeight;

                    // When the unit has per-node offsets, the offset and speed come from the node
                    // it is currently heading to.
                    if (controllableUnits[i].pathOffsets.Length != 0)
                    {

                        // Past the last node the path is finished, so the unit is set to idle and
                        // skips the rest of this step.
                        if (controllableUnits[i].movingObjectPathfinding.currentNodeIndex >= controllableUnits[i].pathOffsets.Length)
                        {
                            controllableUnits[i].currentState = controllableUnitIdleState;
                            continue; //Exit loop;
                        }

                        //sets the current direction of travel and speed reduction dependent on if the segment requires the submarine to slow down such as when moving up and down
                        offset = controllableUnits[i].pathOffsets[controllableUnits[i].movingObjectPathfinding.currentNodeIndex];
                        // Example: a node speed of 30 gives speedReduction 3. With
                        // requiresRotation set it becomes 60.
                        speedReduction = controllableUnits[i].speeds[controllableUnits[i].movingObjectPathfinding.currentNodeIndex] / 10f;

                        //move the drone up and down at a faster rate if the angle of the node would cause the sub to rotate dramatically.
                        if (controllableUnits[i].requiresRotation)
                        {
                            speedReduction *= 20;
                        }
                    }

                    // The vertical step is deltaTime × yPositionMovementSpeed / speedReduction.
                    // Example: 0.02 × 6 / 3 = 0.04 units per step toward destination.y + offset;
                    // with speedReduction 60 the step is 0.002.
                    yValue = Mathf.MoveTowards(controllableUnits[i].transform.position.y, controllableUnits[i].destinationPosition.y + offset, (Time.deltaTime) * (yPositionMovementSpeed / speedReduction));



                    // Clamps the unit to the floor. Example: terrain sample 8, yHeight 2 and
                    // offset 1 give a floor of 11, so a yValue of 10.5 becomes 11.
                    if (yValue < (yTerrainHeight + offset))
                    {
                        yValue += ((yTerrainHeight + offset) - yValue);
                    }


                    // Only Y changes here. X and Z are left to the unit's own movement.
                    controllableUnits[i].transform.position = new Vector3(controllableUnits[i].transform.position.x, yValue, controllableUnits[i].transform.position.z);
                }
            }
            else if (controllableUnits[i].CurrentState == controllableUnitIdleState && controllableUnits[i].isDocked == false)
            {
                // Starts a delayed height and docking check for an undocked idle unit. A new
                // coroutine starts on every physics step for as long as the unit stays idle and
                // undocked.
                StartCoroutine(IdleBehaviourDelay(controllableUnits[i]));
            }

            //a processing worthy check to make sure that the sub is not flying
            else if (controllableUnits[i].CurrentState == controllableUnitDockingState && controllableUnits[i].isDocked == false)
            {
                // A docking unit that has not yet docked moves vertically toward the height of its
                // target docking point, at the full vertical speed with no reduction.
                float yValue2 = Mathf.MoveTowards(controllableUnits[i].transform.position.y, controllableUnits[i].homeBuildingModule.dockModule.GetDockingPointPosition(controllableUnits[i].targetDockingModuleIndex).y, (Time.deltaTime) * (yPositionMovementSpeed));
                controllableUnits[i].transform.position = new Vector3(controllableUnits[i].transform.position.x, yValue2, controllableUnits[i].transform.position.z);
            }
            else if (controllableUnits[i].isDocked && controllableUnits[i].targetDockingModuleIndex < 0)
            {
                // Docked units with a negative target index play the idle animation.
                controllableUnits[i].IdleAnimation(5);

            }

            // Docking units rotate only once docked, using the in-dock rotation. All other states
            // rotate toward their target whenever requiresRotation is set.
            if (controllableUnits[i].CurrentState == controllableUnitDockingState )
            {
                if(controllableUnits[i].requiresRotation && controllableUnits[i].isDocked)
                {
                    controllableUnits[i].RotateInDock();
                }
            }else if (controllableUnits[i].CurrentState != controllableUnitDockingState)
            {
                if(controllableUnits[i].requiresRotation)
                {
                    controllableUnits[i].RotateTowardsTarget();
                }
            }

            if(controllableUnits[i].CurrentState == controllableUnitcConstructionState)
            {
                // Random.Range(0, 5) with ints returns 0 to 4, so about one physics step in five
                // starts a construction rotation.
                if (UnityEngine.Random.Range(0,5) == 2)
                {
                    controllableUnits[i].constructionFunctions.StartRotation();
                }
            }
        }

    }
    /// <summary>
    /// After the shared two-second wait, moves an idle unit one step toward its resting height
    /// above the terrain. Once it is there, the unit either stays at its dock or is sent home to
    /// dock.
    /// </summary>
    public IEnumerator IdleBehaviourDelay(ControllableUnit controllableUnit)
    {
        // The unit can be destroyed during the wait. Unity's overloaded null check on the
        // destroyed object then skips the rest.
        yield return updateStateDelay;

        if (controllableUnit != null)
        {
            if (controllableUnit.CurrentState == controllableUnitIdleState)
            {
                // Unlike FixedUpdate, this target height is the terrain sample plus
                // restingYPosition, with no yHeight.
                float yTerrainHeight = terrainNoiseMachine.SampleTerrainHeight(controllableUnit.transform.position);
                float yValue2 = Mathf.MoveTowards(controllableUnit.transform.position.y, (controllableUnit.restingYPosition + yTerrainHeight), (Time.deltaTime) * (yPositionMovementSpeed));
                controllableUnit.transform.position = new Vector3(controllableUnit.transform.position.x, yValue2, controllableUnit.transform.position.z);
                // One MoveTowards step is made per coroutine, so the arrival check usually
                // succeeds only after several runs have moved the unit far enough.
                if (BTBUtilities.EqualsWithErrorMargin(controllableUnit.transform.position.y, (controllableUnit.restingYPosition + yTerrainHeight)))
                {
                    //if the sub is idle on the ground, but also docked do nothing, just stay at the dock
                    if (controllableUnit.isDocked == true && controllableUnit.targetDockingModuleIndex > -2)
                    {
                        controllableUnit.CurrentState = controllableUnitIdleState;
                    }
                    else
                    {
                        //To make sure subs are pointing to the right buildings if another building has been build in better position
                        RecalculateHomeBuilding(controllableUnit);

                        // Same steps as GoToDock: home is recalculated, the next free docking
                        // point becomes the destination, and docking is the state on arrival.
                        controllableUnit.targetBuildingModule = controllableUnit.homeBuildingModule;
                        controllableUnit.targetDockingModuleIndex = controllableUnit.homeBuildingModule.dockModule.GetNextFreeDockingPoint();

                        controllableUnit.destinationPosition = controllableUnit.homeBuildingModule.dockModule.GetDockingPointPosition(controllableUnit.targetDockingModuleIndex);

                        // The moving state set next carries the unit to the dock, and the docking
                        // state set here takes over on arrival.
                        controllableUnit.controllableUnitManager.SetReachedDestinationState(controllableUnit, controllableUnit.controllableUnitManager.controllableUnitDockingState);
                        controllableUnit.CurrentState = controllableUnit.controllableUnitManager.controllableUnitMovingToDestinationState;
                    }
                }
            }
        }
    }

    /// <summary>
    /// controllableUnitIndex indexes controllableUnits directly and must lie inside the list. Every
    /// other unit is set back to the metal material first, so at most one unit is highlighted.
    /// </summary>
    public void HighlightSubmarine(int controllableUnitIndex)
    {
        //Reset all highlights, then highlight the clicked submarine
        for (int i = 0; i < controllableUnits.Count; i++)
        {
            controllableUnits[i].meshRenderer.material = submarineMetalMaterial;
        }

        controllableUnits[controllableUnitIndex].meshRenderer.material = submarineHighlightMaterial;
    }

    public void RemoveHighlightAllSubmarines()
    {
        for (int i = 0; i < controllableUnits.Count; i++)
        {
            controllableUnits[i].meshRenderer.material = submarineMetalMaterial;
        }
    }
    #region ControllableUnit State

    #region Sub state handling/updating

    /// <summary>
    /// Runs before every state update, so a unit with integrity at or below zero is forced into the
    /// destroyed state whatever it was doing.
    /// </summary>
    public void EnterFromAnywhereState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.Integrity <= 0)
        {
            controllableUnit.CurrentState = controllableUnitDestroyedState;
        }
    }

    /// <summary>
    /// Coroutine to update sub states at a fixed interval while sub updating is enabled.
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateState()
    {
        // The first pass waits one delay after the coroutine starts.
        yield return updateStateDelay;

        // The loop ends when updatingSubs becomes false. ToggleSubUpdate also stops the coroutine
        // directly.
        while (updatingSubs)
        {
            for (int i = 0; i < controllableUnits.Count; i++)
            {
                try
                {
                    // The order is: forced destroy check, then OnEnterState if the state changed
                    // since the last tick, then OnUpdateState picks the next state, then
                    // OnExitState on the old state if it changed.
                    EnterFromAnywhereState(controllableUnits[i]);

                    // A state assigned from outside since the last tick, or one returned by the
                    // last OnUpdateState, gets its OnEnterState here, one tick after it was set.
                    if (controllableUnits[i].CurrentState != controllableUnits[i].previousStateInterface)
                    {
                        controllableUnits[i].CurrentState.OnEnterState(controllableUnits[i]);
                    }

                    // Records the state before the update so the exit check below can compare
                    // against it.
                    controllableUnits[i].previousStateInterface = controllableUnits[i].CurrentState;
                    // The state object returns the unit's next state; returning itself keeps the
                    // unit where it is.
                    controllableUnits[i].CurrentState = controllableUnits[i].CurrentState.OnUpdateState(controllableUnits[i]);

                    if (controllableUnits[i].CurrentState != controllableUnits[i].previousStateInterface)
                    {
                        controllableUnits[i].previousStateInterface.OnExitState(controllableUnits[i]);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one unit is logged and that unit is reset to idle; the loop
                    // carries on with the remaining units.
                    string errorMessage = "Error in ControllableUnit update. Returning to idle state.\n" + ex;
                    Debug.LogError(errorMessage);
                    controllableUnits[i].CurrentState = controllableUnitIdleState;
                }
            };

            // Units are updated once per two-second delay.
            yield return updateStateDelay;
        }

    }

    /// <summary>
    /// Runs the same enter, update and exit sequence as the coroutine for a single unit, outside
    /// the timed loop and without exception handling.
    /// </summary>
    public void UpdateState(ControllableUnit controllableUnit)
    {
        EnterFromAnywhereState(controllableUnit);

        if (controllableUnit.CurrentState != controllableUnit.previousStateInterface)
        {
            controllableUnit.CurrentState.OnEnterState(controllableUnit);
        }

        controllableUnit.previousStateInterface = controllableUnit.CurrentState;
        controllableUnit.CurrentState = controllableUnit.CurrentState.OnUpdateState(controllableUnit);

        // When the update returns the idle state, the unit is taken out of idleSubs.
        if (controllableUnit.CurrentState == controllableUnitIdleState)
        {
            idleSubs.Remove(controllableUnit);
        }

        if (controllableUnit.CurrentState != controllableUnit.previousStateInterface)
        {
            controllableUnit.previousStateInterface.OnExitState(controllableUnit);
        }
    }
    #endregion
    #region construction methods

    public ControllableUnit GetNearestConstructionSub(Vector3 buildingPos)
    {
        // Candidates are idle construction subs with neither a construction nor a repair target.
        // An empty result returns null.
        var allConstructionSubs = controllableUnits.Where(x => x.constructionSubmarineModule && x.CurrentState == controllableUnitIdleState && x.constructionSubmarineModule.constructionTarget == null && x.constructionSubmarineModule.repairTarget == null).ToList();
        if (allConstructionSubs.Count < 1)
        {
            return null;
        }
        // Linear search for the smallest distance, starting from the first candidate; on a tie the
        // earlier unit wins.
        ControllableUnit closestConstructionSub = allConstructionSubs[0];
        float distance = Vector3.Distance(buildingPos, allConstructionSubs[0].transform.position);
        for (int i = 0; i < allConstructionSubs.Count; i++)
        {
            if (Vector3.Distance(buildingPos, allConstructionSubs[i].transform.position) < distance)
            {
                closestConstructionSub = allConstructionSubs[i];
                distance = Vector3.Distance(buildingPos, allConstructionSubs[i].transform.position);
            }
        }
        return closestConstructionSub;
    }

    /// <summary>
    /// A sub holds at most one of the two targets: the assignment happens only when both are empty,
    /// so the first assignment wins.
    /// </summary>
    public void AssignSubToConstruction(ControllableUnit controllableUnit, BuildingModule building)
    {
        if (!controllableUnit.constructionSubmarineModule.constructionTarget && !controllableUnit.constructionSubmarineModule.repairTarget)
        {
            controllableUnit.constructionSubmarineModule.constructionTarget = building;
        }
    }
    /// <summary>
    /// Same guard as AssignSubToConstruction, so repair is assigned only to a sub with no
    /// construction and no repair target.
    /// </summary>
    public void AssignSubToRepairBuilding(ControllableUnit controllableUnit, BuildingModule damagedBuilding)
    {
        if (!controllableUnit.constructionSubmarineModule.constructionTarget && !controllableUnit.constructionSubmarineModule.repairTarget)
        {
            controllableUnit.constructionSubmarineModule.repairTarget = damagedBuilding;
        }
    }
    /// <summary>
    /// Idle handler for construction subs. A construction target comes first, then a repair target,
    /// then a return to dock; the returned state is what the unit moves into next.
    /// </summary>
    public IControllable OnUpdateConstructionSubmarineIdleState(ControllableUnit controllableUnit)
    {
        // A construction job first sends the sub to the stockpile nearest the building, to collect
        // resources; it does not go straight to the building.
        if (controllableUnit.constructionFunctions.constructionTarget)
        {
            List<ResourceCapacity> allRequiredResources = SceneReferenceController.SR.buildingManager.GetBuildingCostList(controllableUnit.constructionFunctions.constructionTarget.buildingType);
            // God mode lets the job go ahead even when stock is short.
            if (SceneReferenceController.SR.resourceController.HasRequiredResources(allRequiredResources) || DeveloperMode.DM.godMode == true)
            {
                // targetBuildingModule is the building to construct, while the trip goes to the
                // nearest point on the stockpile's collider.
                controllableUnit.targetBuildingModule = controllableUnit.constructionSubmarineModule.constructionTarget;
                controllableUnit.targetStockPile = SceneReferenceController.SR.resourceController.GetNearestStockpile(controllableUnit.targetBuildingModule.transform.position);
                SetDestination(controllableUnit, controllableUnit.targetStockPile.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
                SetReachedDestinationState(controllableUnit, controllableUnitCollectResourceState);
                return controllableUnitMovingToDestinationState;
            }
            else
            {
                // When resources are short the job is dropped, and control falls through to the
                // docking check below.
                controllableUnit.constructionFunctions.constructionTarget.DeassignUnitFromConstruction(controllableUnit);
                controllableUnit.constructionFunctions.constructionTarget = null;
            }
        }
        else if (controllableUnit.constructionFunctions.repairTarget)
        {
            // A repair job's cost is checked and then deducted at once, before the sub travels.
            List<ResourceCapacity> allRequiredResources = SceneReferenceController.SR.buildingManager.GetBuildingRepairCostList(controllableUnit.constructionFunctions.repairTarget.buildingType);
            if (SceneReferenceController.SR.resourceController.HasRequiredResources(allRequiredResources))
            {
                // Each cost is removed by adding its negative amount to the global stockpile.
                for (var i = 0; i < allRequiredResources.Count; i++)
                {
                    SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-allRequiredResources[i].amount, (int)allRequiredResources[i].resourceType);
                }
                controllableUnit.targetBuildingModule = controllableUnit.constructionFunctions.repairTarget;
                SetDestination(controllableUnit, controllableUnit.constructionFunctions.repairTarget.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
                SetReachedDestinationState(controllableUnit, controllableUnitRepairingState);
                return controllableUnitMovingToDestinationState;
            }
            else
            {
                controllableUnit.constructionFunctions.repairTarget.DeassignUnitFromRepair(controllableUnit);
                controllableUnit.constructionFunctions.repairTarget = null;
                return controllableUnitIdleState;
            }
        }

        // Only an undocked unit with a docking index below -1 (such as the -2 from SpawnDrone or
        // ResetDockingPointOnDocksDestroyed) is sent home.
        if ((!controllableUnit.isDocked && controllableUnit.targetDockingModuleIndex < -1))
        {
            return GoToDock(controllableUnit);
        }
        else
        {
            return controllableUnitIdleState;
        }
    }
    #endregion

    #region docking

    /// <summary>
    /// Clears home and docking index for every unit homed at the destroyed dock. FixedUpdate then
    /// gives those units a new home on its next step.
    /// </summary>
    public void ResetDockingPointOnDocksDestroyed(BuildingModule destroyedDocks)
    {
        for (int i = 0; i < controllableUnits.Count; i++)
        {
            if (controllableUnits[i].homeBuildingModule != null)
            {

                if (controllableUnits[i].homeBuildingModule == destroyedDocks)
                {
                    controllableUnits[i].targetDockingModuleIndex = -2;
                    controllableUnits[i].homeBuildingModule = null;
                }
            }
        }
    }


    /// <summary>
    /// Chooses the nearest fully functional dock building that still has a free docking point. If
    /// none is free, it falls back to the nearest one. At least one fully functional dock must
    /// exist, because allDocks[0] is read without a check.
    /// </summary>
    private void RecalculateHomeBuilding(ControllableUnit controllableUnit)
    {
        //Get Docks that can accommodate
        var allDocks = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.dockModule != null && x.FullyFunctional == true).ToList();
        // After this sort the first entry is already the nearest, so the loop below only confirms
        // fallBackDock and finds the nearest dock with a free point.
        allDocks = allDocks.OrderBy(x => Vector3.Distance(x.transform.position, controllableUnit.transform.position)).ToList();

        BuildingModule fallBackDock = allDocks[0];
        BuildingModule closestAvailableDocks = null;
        float distance = Vector3.Distance(allDocks[0].transform.position, controllableUnit.transform.position);
        float availableDockDistance;


        for (int i = 0; i < allDocks.Count; i++)
        {
            availableDockDistance = Vector3.Distance(allDocks[i].transform.position, controllableUnit.transform.position);

            if (availableDockDistance < distance)
            {
                distance = availableDockDistance;
                fallBackDock = allDocks[i];
            }

            // Counts the dock's free docking points. The first dock met with one is the nearest,
            // because the list is sorted.
            if (allDocks[i].dockModule.dockingPoints.Where(x => x.isFree == true).ToList().Count > 0)
            {
                if (closestAvailableDocks == null)
                {
                    closestAvailableDocks = allDocks[i];
                }
                else
                {
                    if (availableDockDistance < Vector3.Distance(closestAvailableDocks.transform.position, controllableUnit.transform.position))
                    {
                        closestAvailableDocks = allDocks[i];
                    }
                }
            }
        }

        // Example: dock A at distance 10 with no free points and dock B at distance 30 with one
        // free point give B as home; if B were also full, A would be used.
        if (closestAvailableDocks != null)
        {
            controllableUnit.homeBuildingModule = closestAvailableDocks;
        }
        else
        {
            controllableUnit.homeBuildingModule = fallBackDock;
        }
    }

    /// <summary>
    /// Sends a unit to the next free point of its recalculated home, with docking as the state on
    /// arrival. It returns the moving state, which the caller must make current, usually by
    /// returning it from an idle handler.
    /// </summary>
    public IControllable GoToDock(ControllableUnit controllableUnit)
    {
        // Home is recalculated first so the unit heads for the nearest dock with a free point.
        RecalculateHomeBuilding(controllableUnit);

        controllableUnit.targetBuildingModule = controllableUnit.homeBuildingModule;
        controllableUnit.targetDockingModuleIndex = controllableUnit.homeBuildingModule.dockModule.GetNextFreeDockingPoint();

        controllableUnit.destinationPosition = controllableUnit.homeBuildingModule.dockModule.GetDockingPointPosition(controllableUnit.targetDockingModuleIndex);

        controllableUnit.controllableUnitManager.SetReachedDestinationState(controllableUnit, controllableUnit.controllableUnitManager.controllableUnitDockingState);

        return controllableUnit.controllableUnitManager.controllableUnitMovingToDestinationState;
    }

    #endregion

    #region Submarine Module methods
    /// <summary>
    /// Exploration idle handler. A finished expedition reports back and stays idle; an active one
    /// heads for the existing destinationPosition and waits there on arrival.
    /// </summary>
    public IControllable OnUpdateExplorationSubmarineIdleState(ControllableUnit controllableUnit)
    {
        // The destination is not changed here; the move uses whatever destinationPosition the
        // expedition set earlier.
        if (controllableUnit.explorationSubmarineModule.expeditionActive)
        {
            if (controllableUnit.explorationSubmarineModule.expeditionCompleted)
            {
                SceneReferenceController.SR.explorationManager.SubReturnedToBase(controllableUnit);
                return controllableUnitIdleState;
            }
            else
            {
                SetReachedDestinationState(controllableUnit, controllableUnitWaitAtPositionState);
                return controllableUnitMovingToDestinationState;
            }
        }
        return controllableUnitIdleState;
    }

    /// <summary>
    /// Transport idle handler. A unit leaves its docking point for a docking building that has
    /// pending routes and waits there on arrival; otherwise it may head home.
    /// </summary>
    public IControllable OnUpdateTransportationSubmarineIdleState(ControllableUnit controllableUnit)
    {
        #region received transport command
        // Only buildings with a dock module can hold pending routes.
        List<BuildingModule> allDockingBuildings = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.dockModule != null).ToList();
        for (int i = 0; i < allDockingBuildings.Count; i++)
        {
            // Buildings are checked in buildingModules order, and the first one with routes is
            // taken.
            if (allDockingBuildings[i].dockModule.pendingRoutes.Count > 0)
            {
                controllableUnit.ExitDockingPoint();
                controllableUnit.targetBuildingModule = allDockingBuildings[i];
                SetDestination(controllableUnit, allDockingBuildings[i].buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
                SetReachedDestinationState(controllableUnit, controllableUnitWaitAtPositionState);
                return controllableUnitMovingToDestinationState;
            }
            else if ((!controllableUnit.isDocked && controllableUnit.targetDockingModuleIndex < -1))
            {
                // This check sits inside the loop, so it is reached as soon as a docking building
                // without pending routes comes before one that has them.
                return GoToDock(controllableUnit);
            }
        }
        #endregion
        return controllableUnitIdleState;
    }

    /// <summary>
    /// Wait-at-position handler for exploration subs. It chooses between building, returning after
    /// completion, and re-issuing the current move.
    /// </summary>
    public IControllable OnUpdateExplorationWaitAtPositionState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.explorationSubmarineModule.expeditionActive)
        {
            // A construction target is accepted when it is already under construction, when stock
            // covers its cost, or in god mode.
            if (controllableUnit.explorationSubmarineModule.constructionTarget != null)
            {
                List<ResourceCapacity> allRequiredResources = SceneReferenceController.SR.buildingManager.GetBuildingCostList(controllableUnit.explorationSubmarineModule.constructionTarget.buildingType);


                // A building already under construction does not need the resource check again.
                if (controllableUnit.explorationSubmarineModule.constructionTarget.BuildingStage == BuildingModule.BuildingConstructionStage.UnderConstruction || SceneReferenceController.SR.resourceController.HasRequiredResources(allRequiredResources) || DeveloperMode.DM.godMode == true)
                {
                    controllableUnit.targetBuildingModule = controllableUnit.explorationSubmarineModule.constructionTarget;
                    controllableUnit.controllableUnitManager.SetDestination(controllableUnit, controllableUnit.targetBuildingModule.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
                    controllableUnit.controllableUnitManager.SetReachedDestinationState(controllableUnit, controllableUnit.controllableUnitManager.controllableUnitcConstructionState);
                    return controllableUnit.controllableUnitManager.controllableUnitMovingToDestinationState;
                }
                else
                {
                    // The target is cleared through constructionFunctions, and the unit stays in
                    // the waiting state.
                    controllableUnit.constructionFunctions.constructionTarget.DeassignUnitFromConstruction(controllableUnit);
                    controllableUnit.constructionFunctions.constructionTarget = null;
                }
            }
            else if (controllableUnit.explorationSubmarineModule.expeditionCompleted)
            {
                // After completion the current destination is issued again with idle as the
                // arrival state.
                SetDestination(controllableUnit, controllableUnit.destinationPosition);
                SetReachedDestinationState(controllableUnit, controllableUnitIdleState);
                return controllableUnitMovingToDestinationState;
            }
        }
        else
        {
            // With no active expedition, the current destination is issued again and the unit
            // waits there on arrival.
            SetDestination(controllableUnit, controllableUnit.destinationPosition);
            SetReachedDestinationState(controllableUnit, controllableUnitWaitAtPositionState);
            return controllableUnitMovingToDestinationState;
        }

        // With an active expedition that is not complete and has no construction target, the unit
        // keeps waiting.
        return controllableUnitWaitAtPositionState;
    }
    /// <summary>
    /// Mining idle handler. Guards run in order: module inactive, no mining relays in the scene, no
    /// assigned relay. A unit passing all of them mines either the relay's lowest resource or its
    /// already set target.
    /// </summary>
    public IControllable OnUpdateMiningSubmarineIdleState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.miningSubmarineModule.isActive == false)
        {
            return controllableUnitIdleState;
        }


        // Without any mining relay building in the scene, mining units stay idle.
        if (SceneReferenceController.SR.resourceManager.miningRelayBuildingModules.Count <= 0)
        {
            return controllableUnitIdleState;
        }


        // Without an assigned relay the unit goes home if it is undocked with no docking point,
        // and otherwise stays idle.
        if (controllableUnit.miningSubmarineModule.targetMiningRelayModule == null)
        {
            if ((!controllableUnit.isDocked && controllableUnit.targetDockingModuleIndex < -1))
            {
                return GoToDock(controllableUnit);
            }

            return controllableUnitIdleState;
        }


        // In lowest-resource mode the target is chosen again on every idle tick from the relay's
        // lowest resource.
        if (controllableUnit.miningSubmarineModule.isMiningLowestResource)
        {
            var closestResourcePoint = controllableUnit.miningSubmarineModule.targetMiningRelayModule.GetLowestResource();
            if (closestResourcePoint == null)
            {
                return controllableUnit.controllableUnitManager.controllableUnitIdleState;
            }

            // When the stockpile for that resource type is full, the unit docks or idles instead
            // of mining.
            if (SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int)closestResourcePoint.resourceType))
            {
                if ((!controllableUnit.isDocked && controllableUnit.targetDockingModuleIndex < -1))
                {
                    return GoToDock(controllableUnit);
                }
                else
                {
                    return controllableUnitIdleState;
                }
            }
            controllableUnit.miningSubmarineModule.targetResourceToMine = closestResourcePoint;

            // StartMineTargetResource sets the destination and arrival state that the returned
            // moving state uses.
            StartMineTargetResource(controllableUnit);


            return controllableUnitMovingToDestinationState;
        }

        if (controllableUnit.miningSubmarineModule.targetResourceToMine != null)
        {
            // The flag is set true first and cleared only when the stockpile limit is reached.
            controllableUnit.miningSubmarineModule.ableToMineTargetResource = true;

            if (SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int)controllableUnit.miningSubmarineModule.targetResourceToMine.resourceType))
            {
                controllableUnit.miningSubmarineModule.ableToMineTargetResource = false;
                if ((!controllableUnit.isDocked && controllableUnit.targetDockingModuleIndex < -1))
                {
                    return GoToDock(controllableUnit);
                }

                return controllableUnitIdleState;
            }

            // The unit leaves its docking point before the move starts.
            controllableUnit.ExitDockingPoint();
            StartMineTargetResource(controllableUnit);

            return controllableUnitMovingToDestinationState;
        }
        else
        {

            // With no lowest-resource mode and no target, the unit is unassigned from its relay
            // and idles.
            controllableUnit.miningSubmarineModule.targetMiningRelayModule.UnassignFromMiningRelay(controllableUnit);
            return controllableUnitIdleState;
        }
    }

    /// <summary>
    /// Decides whether a mining unit first delivers what it holds or goes straight to the resource.
    /// Example: holding 4 of the target's resource type sends it to a stockpile first with deliver
    /// on arrival; holding only other types sends it to the resource with mining on arrival.
    /// </summary>
    private void StartMineTargetResource(ControllableUnit controllableUnit)
    {
        // Any held entry of the same resource type, whatever its amount, triggers delivery first.
        if (controllableUnit.allHoldingResources.Count > 0)
        {
            foreach (ResourceCapacity resourceCapacity in controllableUnit.allHoldingResources)
            {
                if (resourceCapacity.resourceType == controllableUnit.miningSubmarineModule.targetResourceToMine.resourceType)
                {
                    SetReturnStockpile(controllableUnit);
                    return;
                }
            }
        }

        // The destination is the resource's transform position, not a point on a collider.
        SetDestination(controllableUnit, controllableUnit.miningSubmarineModule.targetResourceToMine.transform.position);
        SetReachedDestinationState(controllableUnit, controllableUnitMiningState);
    }

    /// <summary>
    /// Sends the unit to the closest point on its stockpile's collider, with deliver on arrival. A
    /// stockpile already stored on the unit is reused; otherwise the nearest one is looked up and
    /// kept.
    /// </summary>
    private void SetReturnStockpile(ControllableUnit controllableUnit)
    {
        if (controllableUnit.targetStockPile == null)
        {
            controllableUnit.targetStockPile = controllableUnit.controllableUnitManager.GetNearestStockpile(controllableUnit.transform.position);
            controllableUnit.controllableUnitManager.SetDestination(controllableUnit, controllableUnit.targetStockPile.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
        }
        else
        {
            controllableUnit.controllableUnitManager.SetDestination(controllableUnit, controllableUnit.targetStockPile.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
        }
        controllableUnit.controllableUnitManager.SetReachedDestinationState(controllableUnit, controllableUnit.controllableUnitManager.controllableUnitDeliverResourceState);
    }

    /// <summary>
    /// Hunting idle handler. It needs a cloning lab somewhere in the scene and an active hunt, then
    /// locks onto the first eligible animal within captureRadius and heads for it, collecting on
    /// arrival.
    /// </summary>
    public IControllable OnUpdateHuntingSubmarineIdleState(ControllableUnit controllableUnit)
    {
        //Check for cloning lab
        BuildingModule hasCloningLab = buildingManager.buildingModules.FirstOrDefault(x => x.buildingType == BuildingTypesEnum.CloningLab);
        // With no cloning lab in buildingModules the unit never hunts.
        if (hasCloningLab == null)
        {
            return controllableUnitIdleState;
        }

        if (controllableUnit.huntingSubmarineModule.hunting == false)
        {
            return controllableUnitIdleState;
        }

        // The cloning lab becomes the unit's target building.
        controllableUnit.targetBuildingModule = hasCloningLab;

        // Candidates are animals not yet marked for capture that have a pooled object. Both
        // branches below use this same filter.
        List<AnimalInstance> closeByAnimals = new List<AnimalInstance>();
        if (controllableUnit.huntingSubmarineModule.catchingSpecificGenomeType == true)
        {
            closeByAnimals = controllableUnit.wildlifeManager.allAnimals.Where(x => x.markedForCapture == false && x.animalObject != null).ToList();
        }
        else
        {
            closeByAnimals = controllableUnit.wildlifeManager.allAnimals.Where(x => x.markedForCapture == false && x.animalObject != null).ToList();
        }

        // Candidates are checked in list order, and the first animal within captureRadius that is
        // not leaving is taken.
        for (int i = 0; i < closeByAnimals.Count; i++)
        {
            // Fetches the animal's pooled object to read its current position and state.
            ObjectToPool animalObject = controllableUnit.wildlifeManager.wildlifeObjectPoolManager.GetAnimalObject(closeByAnimals[i]);

            //This should only find the first fish in the list, therefore this should be the closest animal
            if (Vector3.Distance(animalObject.transform.position, controllableUnit.transform.position) <= controllableUnit.huntingSubmarineModule.captureRadius && animalObject.animal.currentStateInterface != wildlifeManager.animalLeaveState)
            {
                controllableUnit.huntingSubmarineModule.targetAnimal = animalObject.animal;
                // Marking the animal for capture excludes it from other hunting units' candidate
                // lists.
                controllableUnit.huntingSubmarineModule.targetAnimal.AssignUnitForCapture();

                controllableUnit.huntingSubmarineModule.targetAnimal.animalObject = wildlifeManager.wildlifeObjectPoolManager.GetAnimalObject(controllableUnit.huntingSubmarineModule.targetAnimal);
                // The stockpile nearest the unit now is stored for the later delivery.
                controllableUnit.targetStockPile = GetNearestStockpile(controllableUnit.transform.position);

                // The animal's position is read once, when the move starts.
                controllableUnit.huntingSubmarineModule.targetFishLockedIn = true;

                SetDestination(controllableUnit, controllableUnit.huntingSubmarineModule.targetAnimal.animalObject.transform.position);
                SetReachedDestinationState(controllableUnit, controllableUnitCollectResourceState);
                return controllableUnitMovingToDestinationState;

            }
        }

        return controllableUnitIdleState;
    }


    #endregion

    #region sub state methods
    /// <summary>
    /// Sets the state directly, without OnEnterState or OnExitState. The update loop calls
    /// OnEnterState on its next tick because the state then differs from previousStateInterface.
    /// </summary>
    public void AssignState(ControllableUnit controllableUnit, IControllable newstate)
    {
        controllableUnit.CurrentState = newstate;
    }

    /// <summary>
    /// True only when, for each required resource, the unit's first held entry of that type has at
    /// least the required amount. Example: holding 5 of type A against a requirement of A = 3
    /// passes, while A = 6 or a missing type fails.
    /// </summary>
    public bool isHoldingRequiredResources(ControllableUnit controllableUnit, List<ResourceCapacity> allRequiredResources)
    {
        // A unit holding nothing returns false, even for an empty requirement list.
        if (controllableUnit.allHoldingResources.Count <= 0)
        {
            return false;
        }

        for (int i = 0; i < allRequiredResources.Count; i++)
        {
            ResourceCapacity foundResource = controllableUnit.allHoldingResources.FirstOrDefault(x => x.resourceType == allRequiredResources[i].resourceType);
            if (foundResource == null)
            {
                return false;
            }
            else
            {
                if (foundResource.amount < allRequiredResources[i].amount)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Stores the destination on the unit, which FixedUpdate reads for vertical movement, and
    /// passes it to the unit's SetDestinationPos.
    /// </summary>
    public void SetDestination(ControllableUnit controllableUnit, Vector3 destinationPosition)
    {
        controllableUnit.destinationPosition = destinationPosition;
        controllableUnit.SetDestinationPos(destinationPosition);

    }

    /// <summary>
    /// Only records which state the unit enters when it reaches its destination; the current state
    /// is left unchanged.
    /// </summary>
    public void SetReachedDestinationState(ControllableUnit controllableUnit, IControllable controllableUnitDoState)
    {
        controllableUnit.onDestinationReachedState = controllableUnitDoState;
    }

    #endregion

    /// <summary>
    /// This function looks for the nearest stockpile to return the resources they gathered
    /// </summary>
    /// <param name="currentPosition">Position of sub</param>
    /// <returns></returns>
    public BuildingModule GetNearestStockpile(Vector3 currentPosition)
    {
        // Searches every building with a stockpile module and returns the nearest to
        // currentPosition. At least one must exist, because BM[0] is read without a check.
        List<BuildingModule> BM = buildingManager.buildingModules.Where(x => x.stockpileModule != null).ToList();

        BuildingModule closestStockpile = BM[0];
        for (int i = 0; i < BM.Count; i++)
        {

            // Only a strictly closer stockpile replaces the current one, so on a tie the earlier
            // building wins.
            if (Vector3.Distance(currentPosition, BM[i].transform.position) < Vector3.Distance(currentPosition, closestStockpile.transform.position))
            {
                closestStockpile = BM[i];
            }
        }

        return closestStockpile;
    }
    #endregion



    #region save and load

    /// <summary>
    /// Stores one submarine type per live unit, in list order, together with the mining and upgrade
    /// settings.
    /// </summary>
    public object SaveData()
    {
        List<SubmarineType> submarineTypes = new List<SubmarineType>();
        for (int i = 0; i < controllableUnits.Count; i++)
        {
            submarineTypes.Add(controllableUnits[i].submarineType);
        }

        var saveData = new SaveEntityData
        {
            submarineTypes = submarineTypes,
            mineableResources = mineableResources,
            subInventoryUpgrade = subInventoryUpgrade
        };

        return saveData;
    }

    /// <summary>
    /// Restores the mineable resources list and the inventory-upgrade flag from the saved struct.
    /// </summary>
    public void LoadData(object loadData)
    {
        // The object must be a SaveEntityData, or the cast throws.
        var castedData = (SaveEntityData)loadData;


        for (int i = 0; i < castedData.submarineTypes.Count; i++)
        {
        }

        mineableResources = castedData.mineableResources;
        subInventoryUpgrade = castedData.subInventoryUpgrade;

    }

    #endregion

    /// <summary>
    /// Links a new unit to this manager and its shared services, registers it, and activates its
    /// type-specific behaviour. SpawnDrone calls it once per unit; the Add below does not check for
    /// duplicates.
    /// </summary>
    public void SubmarineSetup(ControllableUnit controllableUnit)
    {
        controllableUnit.resourceController = resourceController;

        #region Adding this submarine to respective list or dictionary

        // Added before the module-specific setup, so the update loops see the unit from their next
        // run.
        controllableUnits.Add(controllableUnit);

        #endregion

        controllableUnit.controllableUnitManager = this;
        controllableUnit.wildlifeManager = wildlifeManager;
        controllableUnit.buildingManager = buildingManager;
        controllableUnit.objectPlacement = SceneReferenceController.SR.objectPlacement;
        controllableUnit.gameObject.GetComponent<ClickableObject>().objectPlacement = SceneReferenceController.SR.objectPlacement;
        // The area-of-effect object is moved under controllableUnitParent.
        if (controllableUnit.hasAreaOfEffect)
        {
            controllableUnit.objectAreaOfEffect.gameObject.transform.parent = controllableUnitParent.transform;
        }

        if (controllableUnit.explorationSubmarineModule != null)
        {

            // The name is generated before the unit joins explorationSubs, so it is compared only
            // against other subs' names.
            controllableUnit.explorationSubmarineModule.subName = GenerateUniqueSubName();
            if (!explorationManager.explorationSubs.Contains(controllableUnit))
            {
                explorationManager.explorationSubs.Add(controllableUnit);
            }
        }

        // Mining and hunting modules start active, so their idle handlers act at once.
        if (controllableUnit.miningSubmarineModule != null)
        {
            controllableUnit.miningSubmarineModule.isActive = true;
        }

        if (controllableUnit.huntingSubmarineModule != null)
        {
            controllableUnit.huntingSubmarineModule.hunting = true;
        }

        // Every unit ends up parented under controllableUnitParent.
        controllableUnit.transform.SetParent(controllableUnitParent);
    }
    /// <summary>
    /// Hands the unit to its current state's OnLoad. A unit with no current state is only logged.
    /// </summary>
    public void LoadState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.CurrentState != null)
        {
            controllableUnit.CurrentState.OnLoad(controllableUnit);
            return;
        }

        Debug.LogError("No state to load for current drone");

    }

    /// <summary>
    /// Calls LoadState for each unit in controllableUnits order.
    /// </summary>
    public void OnLoadGameControllableUnitStates()
    {
        for (int i = 0; i < controllableUnits.Count; i++)
        {
            LoadState(controllableUnits[i]);
        }
    }
    /// <summary>
    /// Returns the first localized name and number not already used by an exploration sub. All keys
    /// are tried with 1, then all with 2, and so on. Example: if every key is already taken with 1,
    /// the first key with 2 is returned.
    /// </summary>
    private string GenerateUniqueSubName()
    {
        List<string> currentSubNames = new List<string>();

        int addNumber = 1;

        string testString = "";

        // Collects the names currently in use, one per sub in explorationSubs.
        for (int i = 0; i < explorationManager.explorationSubs.Count; i++)
        {
            currentSubNames.Add(explorationManager.explorationSubs[i].explorationSubmarineModule.subName);
        }

        // Existing names are finite, so some number is eventually free and the loop returns.
        while (true)
        {
            for (var i = 0; i < uniqueExplorationSubNameKeys.Count; i++)
            {
                // Builds the name as the localized key, a space, and the number.
                testString = string.Format("{0} {1}", LocalizationManager.Localize(uniqueExplorationSubNameKeys[i]), addNumber);

                if (currentSubNames.Contains(testString))
                {
                    continue;
                }
                else
                {
                    return testString;
                }
            }

            addNumber++;
        }

    }

    /// <summary>
    /// Returns the resourece costs of a selected submarine as a list of ints.
    /// </summary>
    /// <param name="submarineType"></param>
    /// <returns></returns>
    public List<int> GetSubmarineCostList(int submarineType)
    {
        // Returns the raw per-resource amounts for a submarine type, indexed by resource.
        return submarineResourceCostList[submarineType][0];
    }

    /// <summary>
    /// Checks the global stockpile against a submarine's cost and shows an alert when it falls
    /// short. Instant-build mode always passes.
    /// </summary>
    public bool CheckResourcesForSubmarine(int submarineType)
    {
        List<int> submarineCostList = new List<int>();
        List<int> requiredResources = new List<int>();
        List<int> requiredResourcesIndex = new List<int>();

        submarineCostList = GetSubmarineCostList(submarineType);

        // Keeps only positive costs, paired with their resource index. Example: the cost row [0,
        // 5, 0, 3] gives amounts [5, 3] at indices [1, 3].
        for (var i = 0; i < submarineCostList.Count; i++)
        {
            if (submarineCostList[i] > 0)
            {
                requiredResources.Add(submarineCostList[i]);
                requiredResourcesIndex.Add(i);
            }
        }

        bool checkForResources = true;

        // Every required resource is checked; a single shortfall makes the result false.
        for (var i = 0; i < requiredResources.Count; i++)
        {
            if (resourceController.allResources[requiredResourcesIndex[i]] < requiredResources[i])
            {
                checkForResources = false;
            }
        }
        // Instant-build mode overrides the result after the check, so no alert is shown in that
        // mode.
        if (DeveloperMode.DM.instantBuildMode)
        {
            checkForResources = true;
        }
        if (checkForResources == false)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertNotEnoughResourcesToProduceVehicleText", OutcomePanels.Invalid);
        }

        return checkForResources;
    }

    /// <summary>
    /// Adds each positive cost of the given submarine type back into the global stockpile.
    /// </summary>
    public void RefundCostFromCancelledDroneConstruction(int buildingType)
    {
        List<int> submarineCostList = GetSubmarineCostList(buildingType);

        //the following few lines of code could be optimised by moving it into test when scene reference first loads up. It doesn't need to recalculate twice.

        List<int> requiredResources = new List<int>(0);

        List<int> requiredResourcesIndex = new List<int>(0);

        for (var i = 0; i < submarineCostList.Count; i++)
        {
            if (submarineCostList[i] > 0)
            {
                requiredResources.Add(submarineCostList[i]);
                requiredResourcesIndex.Add(i);
            }
        }

        //Returns resources to player materials
        for (var i = 0; i < requiredResources.Count; i++)
        {
            // A positive amount is added, the mirror of the negative amount used when deducting.
            SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(requiredResources[i], requiredResourcesIndex[i]);
        }
    }


    /// <summary>
    /// Deducts a submarine's cost from the global stockpile. Nothing happens when deductResources
    /// is false.
    /// </summary>
    public void DeductPlayerResourcesForSubmarine(int buildingType, bool deductResources)
    {
        if (deductResources == true)
        {
            //This deducts player resources to produce anything!

            List<int> submarineCostList = new List<int>();

            submarineCostList = GetSubmarineCostList(buildingType);

            //the following few lines of code could be optimised by moving it into test when scene reference first loads up. It doesn't need to recalculate twice.

            List<int> requiredResources = new List<int>(0);

            List<int> requiredResourcesIndex = new List<int>(0);

            // Builds the same positive-cost amounts and indices as CheckResourcesForSubmarine.
            for (var i = 0; i < submarineCostList.Count; i++)
            {
                if (submarineCostList[i] > 0)
                {
                    requiredResources.Add(submarineCostList[i]);
                    requiredResourcesIndex.Add(i);
                }
            }

            // All resources are checked before any is removed, so a shortfall alerts and returns
            // with nothing deducted.
            for (var i = 0; i < requiredResources.Count; i++)
            {
                if (resourceController.allResources[requiredResourcesIndex[i]] < requiredResources[i])
                {
                    SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertNotEnoughResourcesToProduceVehicleText", OutcomePanels.Invalid);
                    return;
                }
            }

            // Instant-build mode still runs the shortfall check above but skips the deduction.
            if (!DeveloperMode.DM.instantBuildMode)
            {
                //Subtracts from player materials
                for (var i = 0; i < requiredResources.Count; i++)
                {
                    SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-requiredResources[i], requiredResourcesIndex[i]);
                }
            }
        }
    }



    /// <summary>
    /// This function finds an available submarine with a specific module. It is to be used when a command is given that requires a sub with a specific module
    /// the other option would be to manipulate a filter on the UI but that could be expensive and slow down the game
    /// </summary>
    /// <param name="type"></param>
    public ControllableUnit GetAvailableSubmarine(SubmarineType type)
    {
        // Only the Exploration type is handled; any other type returns null.
        ControllableUnit availableSubmarine = null;
        // Picks the first exploration sub in controllableUnits order with no active expedition, or
        // null when every one is busy.
        if (type == SubmarineType.Exploration)
        {
            List<ControllableUnit> allexplorationSubs = controllableUnits.Where(x => x.explorationSubmarineModule != null).ToList();
            for (int i = 0; i < allexplorationSubs.Count; i++)
            {
                if (allexplorationSubs[i].explorationSubmarineModule.expeditionActive == false)
                {
                    availableSubmarine = allexplorationSubs[i];
                    break;
                }
            }
        }


        return availableSubmarine;
    }

    /// <summary>
    /// Click to move function.
    /// </summary>
    /// <param name="clickedControllableUnit"></param>
    /// <param name="newPosition"></param>
    public void ClickToMoveSubmarine(ControllableUnit clickedControllableUnit, Vector3 newPosition)
    {
        // Leaves the dock and makes sure a path line renderer exists before the move starts.
        clickedControllableUnit.ExitDockingPoint();

        if (clickedControllableUnit.pathLinerenderer == null)
        {
            clickedControllableUnit.ActivatePathLinerenderer();
        }
        // The state is set directly, so OnEnterState for the moving state runs on the next update
        // tick, and the unit becomes idle on arrival.
        AssignState(clickedControllableUnit, controllableUnitMovingToDestinationState);
        SetDestination(clickedControllableUnit, newPosition);
        SetReachedDestinationState(clickedControllableUnit, controllableUnitIdleState);
    }

    /// <summary>
    /// Goes through the property so the tooltip refresh runs.
    /// </summary>
    public void AddToMaxSubmarineAmount(int value)
    {
        CurrentMaxSubmarineAmount += value;
    }

    /// <summary>
    /// Counts live units of one type.
    /// </summary>
    public int GetSubmarineCount(SubmarineType submarineType)
    {
        return controllableUnits.Count(x => x.submarineType == submarineType);
    }

    /// <summary>
    /// Removes a unit from the game. It releases building, mining and exploration assignments,
    /// kills any crew, leaves a wreck for exploration subs, optionally sends a message and refunds
    /// the full cost, closes the panel if the unit is selected, then destroys the GameObject.
    /// </summary>
    public void DestroyControllableUnit(ControllableUnit controllableUnit, bool requiresMessage = false, bool returnResources = true, bool suppressCrewAlert = false)
    {
        // Releases the unit from gathering, repair and construction on its target building.
        if (controllableUnit.targetBuildingModule != null)
        {
            BuildingModule bm = controllableUnit.targetBuildingModule;
            bm.DeassignResourceGatheringUnit(controllableUnit);
            bm.DeassignUnitFromRepair(controllableUnit);
            bm.DeassignUnitFromConstruction(controllableUnit);
        }
        // A mining unit is taken off its resource and then out of its relay.
        if (controllableUnit.miningSubmarineModule != null)
        {
            if (controllableUnit.miningSubmarineModule.targetMiningRelayModule != null)
            {
                controllableUnit.miningSubmarineModule.targetMiningRelayModule.UnassignMiningSubmarineFromResource(controllableUnit, controllableUnit.miningSubmarineModule.targetMiningRelayModule != null);

                controllableUnit.miningSubmarineModule.targetMiningRelayModule.UnassignFromMiningRelay(controllableUnit);
            }
        }
        //clearning up assigning expedition variables

        if (controllableUnit.submarineType == SubmarineType.Exploration)
        {
            // The exploration list is updated before crew are handled, so the destroyed sub no
            // longer counts as available.
            explorationManager.explorationSubs.Remove(controllableUnit);
            if (controllableUnit.explorationSubmarineModule.submarineRoles.Count > 0)
            {
                for (int i = 0; i < controllableUnit.explorationSubmarineModule.submarineRoles.Count; i++)
                {
                    if (controllableUnit.explorationSubmarineModule.submarineRoles[i].crewMemberInRole != null)
                    {
                        Crew c = controllableUnit.explorationSubmarineModule.submarineRoles[i].crewMemberInRole;

                        // Each crew member in a role is killed with the drowned cause;
                        // suppressCrewAlert is passed through.
                        SceneReferenceController.SR.crewManager.crewDeathManager.KillCrew(c, CrewDeathType.Drowned, true, suppressCrewAlert);
                    }
                }
            }

            // The wreck is initialised from the unit while the unit still exists.
            var obj = Instantiate(destroyedSubPrefab);
            obj.GetComponent<DestroyedSubmarine>().Initialize(controllableUnit);
        }

        controllableUnits.Remove(controllableUnit);

        if (requiresMessage)
        {
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.RecieveMessage(DestroyedControllableUnitMessage);
        }

        if (returnResources)
        {
            // The refund is the whole cost of the unit's type, turned into ResourceCapacity
            // entries.
            List<ResourceCapacity> submarineResourceCost = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCostList(controllableUnit.submarineType);

            SceneReferenceController.SR.buildingManager.ReturnResources(submarineResourceCost, true);

        }

        // Closes the open panels when the destroyed unit is the selected one.
        if (controllableUnit == SceneReferenceController.SR.clickController.clickedControllableUnit)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.CloseAllPanels();
        }


        // The path line and tag subscriptions are removed before the GameObject is destroyed.
        controllableUnit.DeactivatePathLinerenderer();


        controllableUnit.UnsubscribeTagFunctions();
        controllableUnits.Remove(controllableUnit);
        // Destroy takes effect at the end of the frame, so code that still holds the unit sees it
        // as null afterwards.
        Destroy(controllableUnit.gameObject);
    }

    /// <summary>
    /// Turns a submarine type's cost row into ResourceCapacity entries, one per positive cost. An
    /// empty list is returned when the cost table has not been built.
    /// </summary>
    public List<ResourceCapacity> GetSubmarineCostList(SubmarineType submarineType)
    {
        if (submarineResourceCostList == null)
        {
            Debug.LogError("No Submarine cost sheet found");
            return new List<ResourceCapacity>(0);
        }

        // The enum value of the submarine type indexes the table.
        List<int> intSubmarineCostList = submarineResourceCostList[(int)submarineType][0];

        List<ResourceCapacity> allResourceCapacity = new List<ResourceCapacity>(0);

        // Example: the cost row [0, 5, 0, 3] gives two entries, resource type 1 with amount 5 and
        // resource type 3 with amount 3.
        for (var i = 0; i < intSubmarineCostList.Count; i++)
        {
            if (intSubmarineCostList[i] > 0)
            {
                ResourceCapacity resourceCapacity = new ResourceCapacity();
                // A position in the row is cast straight to ResourceType, so the row's order has
                // to match the enum's values.
                resourceCapacity.resourceType = (ResourceType)i;
                resourceCapacity.amount = intSubmarineCostList[i];
                allResourceCapacity.Add(resourceCapacity);
            }
        }

        return allResourceCapacity;
    }
}
