/*
 * Drives a pathfinding submarine unit: it holds the unit's state object, integrity, light
 * exposure, cargo and docking data, and turns a completed path into per-node height offsets,
 * speeds and accelerations for MoveableObject to follow. ControllableUnitManager assigns states
 * and is told through UpdateState when a target is reached or integrity reaches zero. The
 * CurrentState setter reports each change through OnSubStatusChange. Whether the unit is lit
 * decides whether it is in the threat manager's attackable units. SaveData flattens references to
 * unique IDs and state indexes, and LoadData resolves them back after the manager's SubmarineSetup
 * has run.
 */
using System.Collections.Generic;
using Pathfinding;
using PrimeTween;
using UnityEngine;

public class ControllableUnit : MoveableObject, ISaveable {
    [Header("General References")]
    public MenuControllerClickableObject menuControllerClickableObject;
    public ControllableUnitManager controllableUnitManager;
    public WildlifeManager wildlifeManager;

    public ResourceController resourceController;

    public BuildingManager buildingManager;

    public GameObject visableObject;

    public GameObject lightObject;
    public Animator animatorController;

    [Header("Resource Gathering")]
    public List<ResourceCapacity> allHoldingResources = new();


    [Header("Modules")]
    public Seeker seeker;
    public ConstructionFunctions constructionFunctions;
    public ConstructionSubmarineModule constructionSubmarineModule;
    public MiningSubmarineModule miningSubmarineModule;
    public HuntingSubmarineModule huntingSubmarineModule;
    public ExplorationSubmarineModule explorationSubmarineModule;
    public TransportationSubmarineModule transportationSubmarineModule;

    [Header("Type")]
    public SubmarineType submarineType;
    
    [Header("State")]
    public IControllable currentState;
    public IControllable previousStateInterface;
    public IControllable onDestinationReachedState;

    /// <summary>
    /// Setting a different state refreshes StateDescription from the new state's text and raises
    /// OnSubStatusChange, while assigning the same state does nothing. LoadData writes the backing
    /// field directly, so a loaded state raises no event and leaves StateDescription as it was.
    /// </summary>
    public IControllable CurrentState {
        get => currentState;
        set {
            if (value != currentState) {
                currentState = value;
                StateDescription = currentState.SetControllableUnitText(this);
                OnSubStatusChange?.Invoke(this, this);
            }
        }
    }
    public System.EventHandler<ControllableUnit> OnSubStatusChange;

    // Positional stuff

    public float defaultPathHeightOffset = 6;
    public string StateDescription;

    [Header("Target")]
    public Vector3 destinationPosition;
    
    /// <summary>
    /// GetHeightPath fills these arrays with one entry per path node, and they are saved and loaded
    /// with the unit.
    /// </summary>
    public float[] pathOffsets;
    public float[] speeds;
    public float[] accelerations;
    
    public BuildingModule targetBuildingModule;
    /// <summary>
    /// -2 means no docking point is held, and ExitDockingPoint ignores it. -1 makes RotateInDock
    /// turn the unit to face away from its home building. 0 or more indexes the home dock module's
    /// docking points.
    /// </summary>
    public int targetDockingModuleIndex = -2;
    public BuildingModule targetStockPile;
    public LineRenderer pathLinerenderer;
    /// <summary>
    /// Reused buffer that GetRemainingPath fills for the drawn path line on each update.
    /// </summary>
    private List<Vector3> pathPoints = new(0);
    public ParticleSystem bubbleTrail;
    public BuildingModule homeBuildingModule;
    public bool isDocked;
    public int targetPathPoint = 2;

    [Header("Position")]
    public float restingYPosition = 25f;
    
    [Header("Light")]
    private bool isLit;

    /// <summary>
    /// Only a change of value acts. Going dark while integrity is above zero adds the unit to the
    /// threat manager's attackable units, and becoming lit removes it. A unit with zero integrity
    /// that goes dark is not added.
    /// </summary>
    public bool IsLit {
        get => isLit;
        set {
            if (isLit == value) {
                return;
            }
			isLit = value;
            if (!isLit && Integrity > 0) {
                SceneReferenceController.SR.threatManager.attackableControllableUnits.Add(this);
			}
			else if (isLit) {
				SceneReferenceController.SR.threatManager.attackableControllableUnits.Remove(this);
			}
        }
    }

    public int pathLength;

    [Header("Integrity")]
    public int integrity = 100;

    /// <summary>
    /// Any value at or below zero is clamped to 0, and each such assignment removes the unit from
    /// the attackable units and asks the manager to update its state. Positive values are stored as
    /// given.
    /// </summary>
    public int Integrity {
        get => integrity;
        set {
            integrity = value;
            if (integrity <= 0) {
                integrity = 0;
                SceneReferenceController.SR.threatManager.attackableControllableUnits.Remove(this);
                SceneReferenceController.SR.controllableUnitManager.UpdateState(this); // So it knows that it's dead
            }
        }
    }

    [Header("Other")]
    public GameObject visualMeshGameObject;
    public Renderer meshRenderer;
    public SavableEntity savableEntity;

    /// <summary>
    /// Hash of the Animator bool that StartMovement sets true and OnTargetReached sets false.
    /// </summary>
    readonly int movingStateHash = Animator.StringToHash("Moving");
    private void Start() {
        // A new game starts the unit idle, while in a loaded game the state is restored by
        // LoadData instead.
        if (!SceneReferenceController.SR.persistantController.isLoadedGame) {
            SceneReferenceController.SR.controllableUnitManager.AssignState(this, SceneReferenceController.SR.controllableUnitManager.controllableUnitIdleState);
        }
    }
    /// <summary>
    /// Record written by SaveData and read by LoadData. References are kept as unique-ID strings,
    /// with "-1" for none. States are kept as indexes into the manager's allControllableUnitState,
    /// with -1 when absent.
    /// </summary>
    [System.Serializable]
    struct SaveEntityData {
        public SerializableVector3 position;
		public SerializableVector3 rotation;
		public SubmarineType submarineType;
        public List<ResourceCapacity> allHoldingResources;

        public SerializableVector3 destinationPosition;

        public int previousStateIndex;
		public int currentStateIndex;
		public int onDestinationtStateIndex;

        public int targetDockingPointIndex;

		public string targetBuildingModuleUID;
		public string targetStockPileUID;

        public string homeBuildingUID;

        public bool isCurrentlyDocked;

        public bool areLightsOn;

        public float[] pathOffsets;
        public float[] speeds;
        public float[] accelerations;

        //Construction Module
        public string constructionTargetUID;
		public string repairTargetUID;

    }


    /// <summary>
    /// Called on arrival. It stops the bubble trail, lets the manager choose the next state through
    /// UpdateState, and clears the Moving animation.
    /// </summary>
    public void OnTargetReached() {

        bubbleTrail.Stop();
        controllableUnitManager.UpdateState(this);
        SetAnimatorBool(movingStateHash, false);
    }

    /// <summary>
    /// Hover changes the highlight layer only while no selection has locked it, so leaving a
    /// selected unit keeps it highlighted.
    /// </summary>
    public override void HoverEnter() {
        if (!lockObjectHighlight) {
            visualMeshGameObject.gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
        }
    }

    public override void HoverExit() {
        if (!lockObjectHighlight) {
            visualMeshGameObject.gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
        }
    }

    /// <summary>
    /// Selecting highlights the unit and locks the layer until Deselect.
    /// </summary>
    public override void Select() {
        visualMeshGameObject.gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
        lockObjectHighlight = true;
    }

    public override void Deselect() {
        visualMeshGameObject.gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
        lockObjectHighlight = false;
    }

    public void InLight(bool b) {
        IsLit = b;
    }

    /// <summary>
    /// Rejects a path that has an error or no points, and logs an error. Otherwise it measures, on
    /// the horizontal plane, the heading to the second waypoint (or the first, when there is only
    /// one) against the unit's forward. It builds the height and speed profile. It then either
    /// starts moving at once, when the angle is within BTBUtilities' 1-degree margin of zero, or
    /// sets requiresRotation with that heading as targetDirection.
    /// </summary>
    public override void OnPathComplete(Path p) {
        if (p.error || p.vectorPath is null || p.vectorPath.Count <= 0) {
            Debug.LogError("Not a valid path: MoveableObject");
            return;
        }
        
        Vector3 initialDirection = p.vectorPath[0] - this.transform.position;
        if (p.vectorPath.Count > 1) {
            initialDirection = p.vectorPath[1] - this.transform.position;
        }

        // Zeroing y on both vectors makes the comparison a pure yaw angle that ignores depth
        // differences.
        initialDirection.y = 0;

        Vector3 forwardTemp = this.transform.forward;
        forwardTemp.y = 0;

        float angle = Vector3.SignedAngle(initialDirection, forwardTemp, Vector3.up);

        pathLength = p.vectorPath.Count;
        bubbleTrail.Play();

        GetHeightPath(p);

        if (BTBUtilities.EqualsWithErrorMargin(Mathf.Abs(angle), 0f, 1f)) {
            StartMovement();
        } else {
            requiresRotation = true;
            targetDirection = initialDirection;
        }
    }

    /// <summary>
    /// Moves visableObject vertically by Perlin noise times scale, roughly 0 to scale above the
    /// unit. The noise coordinates grow with position and time, so units at different spots drift
    /// differently.
    /// </summary>
    public void IdleAnimation(float scale) {
        float angle = Mathf.PerlinNoise(transform.position.x * Time.time * 0.00004f, transform.position.z * Time.time * 0.00004f) * scale;
        float angle2 = Mathf.PerlinNoise(transform.position.z * Time.time * 0.00004f, transform.position.x * Time.time * 0.00004f);

        if (visableObject != null) {
            visableObject.transform.position = new Vector3(transform.position.x, transform.position.y + angle, transform.position.z);
        }
    }
    /// <summary>
    /// Builds pathOffsets, speeds and accelerations with one entry per node of p.path. Plain tags
    /// get defaultPathHeightOffset. Tall and short buildings raise the offset to 19 and tunnels to
    /// 16 through SetPathOffsets, which also raises earlier nodes. Speeds start at 3 and are
    /// overwritten around tagged nodes.
    /// </summary>
    private void GetHeightPath(Path p) {
        // Restarts node tracking at the beginning of the new path.
        movingObjectPathfinding.currentNodeIndex = 0;

        pathOffsets = new float[p.path.Count];

        speeds = new float[p.path.Count];
        accelerations = new float[p.path.Count];

        for (int i = 0; i < speeds.Length; i++) {
            speeds[i] = 3f;
        }

        bool ascend = false;

        // The last node is skipped here and copies its neighbour's offset at the end.
        for (int i = 0; i < p.path.Count - 1; i++) {
            switch ((SeekerTag)System.Enum.ToObject(typeof(SeekerTag), p.path[i].Tag)) {
                case SeekerTag.Default:
                pathOffsets[i] = defaultPathHeightOffset;
                break;
                case SeekerTag.HeavyPenalty:
                pathOffsets[i] = defaultPathHeightOffset;
                break;
                case SeekerTag.Restricted:
                pathOffsets[i] = defaultPathHeightOffset;
                break;
                case SeekerTag.BuildingTall:
                SetPathOffsets(19, i, ref ascend);
                break;
                case SeekerTag.Tunnel:
                SetPathOffsets(16, i, ref ascend);
                break;
                case SeekerTag.BuildingShort:
                SetPathOffsets(19, i, ref ascend);
				break;
                default:
                pathOffsets[i] = defaultPathHeightOffset;
                break;
            }
        }

        // Finds the last node whose tag is nonzero and gives it, and every node after it, the
        // speed Count - i. For example, 10 nodes with the last tagged one at i = 7 gives
        // speeds[7..9] = 3.
        for (int i = p.path.Count - 1; i >= 0; i--) {
            if ((int)(SeekerTag)System.Enum.ToObject(typeof(SeekerTag), p.path[i].Tag) != 0) {
                for (int j = i; j < p.path.Count; j++) {
                    speeds[j] = p.path.Count - i;
                }
                break;
            }
        }

        // Acceleration is speed / 10 clamped to 0..1, so speed 3 gives 0.3 and speed 12 gives 1.
        for (int i = 0; i < speeds.Length; i++) {
            accelerations[i] = Mathf.Clamp(speeds[i] / 10, 0f, 1f);
        }

        // The last node takes the previous node's offset. A single-node path keeps the default 0.
        if (p.path.Count >= 2) {
            pathOffsets[p.path.Count - 1] = pathOffsets[p.path.Count - 2];
        }

    }

    /// <summary>
    /// Raises node i and every node before it to value, so no node from 0 to i ends lower than a
    /// later raised node. If an earlier node already sits higher, it restarts with that higher
    /// value, so nodes 0..i end at the maximum. For example, offsets [6, 19, _] with i = 2 and
    /// value 16 becomes [16, ...], meets 19, reruns with 19 and yields [19, 19, 19]. Only while
    /// ascend is still false does it also set speeds[0..i] to i, and ascend is true afterwards.
    /// </summary>
    public void SetPathOffsets(float value, int i, ref bool ascend) {
		pathOffsets[i] = value;
		for (int k = 0; k <= i; k++) {
			if (pathOffsets[k] > value) {
				SetPathOffsets(pathOffsets[k], i, ref ascend);
				break;
			}
			else {
				pathOffsets[k] = value;
				if (!ascend) {
					speeds[k] = i;
				}
			}
		}
		if (!ascend) {
			ascend = true;
		}
	}

    /// <summary>
    /// Null references are saved as "-1". At most one construction-module target is stored: a
    /// repair target takes precedence, and the construction target is saved only when there is no
    /// repair target.
    /// </summary>
    public object SaveData() {
        string targetBuildingModuleUID = "-1";
        if (targetBuildingModule != null) {
			targetBuildingModuleUID = targetBuildingModule.savableEntity.uniqueID;
		}

        string homeBuildingModuleUID = "-1";
        if (homeBuildingModule != null) {
            homeBuildingModuleUID = homeBuildingModule.savableEntity.uniqueID;
        }

		string stockPileUID = "-1";
        if (targetStockPile != null) {
            stockPileUID = targetStockPile.savableEntity.uniqueID;
        }

		string constructionTargetUID = "-1";
		string repairTargetUID = "-1";

		if (constructionSubmarineModule) {
            if (constructionSubmarineModule.repairTarget) {
                repairTargetUID = constructionSubmarineModule.repairTarget.savableEntity.uniqueID;
			}
            else if (constructionSubmarineModule.constructionTarget) {
                constructionTargetUID = constructionSubmarineModule.constructionTarget.savableEntity.uniqueID;
            }
		}

		// State indexes come from IndexOf, so a state missing from allControllableUnitState saves
		// as -1, which LoadData treats as absent. Lights are saved as off when there is no
		// lightObject.
		SaveEntityData returnValue = new() {
            position = transform.position,
			rotation = transform.rotation.eulerAngles,

			submarineType = submarineType,
			allHoldingResources = allHoldingResources,
			destinationPosition = destinationPosition,
			previousStateIndex = controllableUnitManager.allControllableUnitState.IndexOf(previousStateInterface),
			currentStateIndex = controllableUnitManager.allControllableUnitState.IndexOf(CurrentState),
			onDestinationtStateIndex = controllableUnitManager.allControllableUnitState.IndexOf(onDestinationReachedState),
            targetDockingPointIndex = targetDockingModuleIndex,
            targetBuildingModuleUID = targetBuildingModuleUID,
            targetStockPileUID = stockPileUID,
            homeBuildingUID = homeBuildingModuleUID,
            isCurrentlyDocked = isDocked,
            areLightsOn = lightObject != null ? lightObject.activeSelf : false,
            pathOffsets = pathOffsets,
            speeds = speeds,
            accelerations = accelerations,
            constructionTargetUID = constructionTargetUID,
            repairTargetUID = repairTargetUID
		};

        return returnValue;
    }

    public void LoadData(object SaveObject) {
        SaveEntityData saveData = (SaveEntityData)SaveObject;

        // SubmarineSetup runs first, and then the saved transform, cargo, path profile, docking
        // data and references are applied.
        SceneReferenceController.SR.controllableUnitManager.SubmarineSetup(this);

        transform.position = (Vector3)saveData.position;
        transform.rotation = Quaternion.Euler((Vector3)saveData.rotation);

        submarineType = saveData.submarineType;
        allHoldingResources = saveData.allHoldingResources;

        destinationPosition = (Vector3)saveData.destinationPosition;
        pathOffsets = saveData.pathOffsets;
        speeds = saveData.speeds;
        accelerations = saveData.accelerations;

        // A missing previous state is only logged, and the field keeps its current value.
        if (saveData.previousStateIndex != -1) {
            previousStateInterface = controllableUnitManager.allControllableUnitState[saveData.previousStateIndex];
        } else {
            Debug.LogError("No previous state to load for current drone");
        }

        targetDockingModuleIndex = saveData.targetDockingPointIndex;

        if (lightObject != null) {
            lightObject.SetActive(saveData.areLightsOn);
		}

        isDocked = saveData.isCurrentlyDocked;

        // Building references are looked up by UID through the prefab manager, and "-1" leaves the
        // field untouched.
        if (saveData.targetBuildingModuleUID != "-1") {
            targetBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveData.targetBuildingModuleUID);
        }

        if (saveData.targetStockPileUID != "-1") {
            targetStockPile = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveData.targetStockPileUID);
        }

        if (saveData.homeBuildingUID != "-1") {
            homeBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveData.homeBuildingUID);
        }

        if (saveData.onDestinationtStateIndex != -1) {
            onDestinationReachedState = controllableUnitManager.allControllableUnitState[saveData.onDestinationtStateIndex];
        }

        // The current state is restored last, after every reference above. A -1 index logs an
        // error and leaves the state unchanged.
        if (saveData.currentStateIndex != -1) {
            currentState = controllableUnitManager.allControllableUnitState[saveData.currentStateIndex];
        } else {
            Debug.LogError("No state to load for current drone");
        }
    }

    /// <summary>
    /// Destroys any existing line first, so each unit holds at most one, and then spawns a fresh
    /// copy of the manager's prefab.
    /// </summary>
    public void ActivatePathLinerenderer() {
        DeactivatePathLinerenderer();
        pathLinerenderer = Instantiate(SceneReferenceController.SR.controllableUnitManager.pathLineRenderer, Vector3.zero, Quaternion.identity);
        pathLinerenderer.gameObject.SetActive(true);
    }

    /// <summary>
    /// Redraws the line from the remaining path, and does nothing until ActivatePathLinerenderer
    /// has created a line.
    /// </summary>
    public void UpdatePathLineRenderer() {
        if (pathLinerenderer == null) {
            return;
        }
        movingObjectPathfinding.GetRemainingPath(pathPoints, out bool stale);
        
        if (!stale) {
            pathLinerenderer.positionCount = pathPoints.Count;
            pathLinerenderer.startWidth = SceneReferenceController.SR.controllableUnitManager.pathLinerendererWidth;
            pathLinerenderer.endWidth = SceneReferenceController.SR.controllableUnitManager.pathLinerendererWidth;
            for (int i = 0; i < pathPoints.Count; i++) {
                // Points are pinned to the unit's current height, so the line is drawn level with
                // the unit rather than at waypoint depths.
                pathPoints[i] = new Vector3(pathPoints[i].x, transform.position.y, pathPoints[i].z);
            }
        }
        pathLinerenderer.SetPositions(pathPoints.ToArray());
    }

    public void DeactivatePathLinerenderer() {
        if (pathLinerenderer != null) {
            Destroy(pathLinerenderer.gameObject);
        }
    }

    /// <summary>
    /// Advances one frame of turning while docked and clears requiresRotation once aligned. The
    /// step is rotationSpeed converted to radians times deltaTime, about 0.026 at 90 degrees per
    /// second and 1/60 s. An index of 0 or more slerps toward the docking point's rotation and
    /// snaps when within 0.01 degrees. An index of -1 turns the unit to face away from the home
    /// building, and -2 does nothing.
    /// </summary>
    public void RotateInDock() {

        if (targetDockingModuleIndex > -1) {
            float step =  movingObjectPathfinding.rotationSpeed * Mathf.Deg2Rad * Time.deltaTime;

            Quaternion to = homeBuildingModule.dockModule.dockingPoints[targetDockingModuleIndex].pos.rotation;

            transform.rotation = Quaternion.Slerp(transform.rotation, to, step);

            if (Quaternion.Angle(transform.rotation, to) <= 0.01f) {
                transform.rotation = to;
                requiresRotation = false;
            }
        } else if (targetDockingModuleIndex == -1) {
            targetDirection = this.transform.position - homeBuildingModule.transform.position;
            targetDirection.y = 0;

            float step = movingObjectPathfinding.rotationSpeed * Mathf.Deg2Rad * Time.deltaTime;

            Vector3 newDir = Vector3.RotateTowards(this.transform.forward, targetDirection, step, 0.0f);

            this.transform.rotation = Quaternion.LookRotation(newDir);
            float angle = Vector3.SignedAngle(targetDirection, this.transform.forward, Vector3.up);
            if (BTBUtilities.EqualsWithErrorMargin(Mathf.Abs(angle), 0f, 1f)) {
                requiresRotation = false;
            }
        }
  }
    /// <summary>
    /// Frees the held docking point (index -1 or above) on the home dock module, then resets to -2
    /// and undocked. With -2 it returns at once, so calling it again after an exit does nothing.
    /// </summary>
    public void ExitDockingPoint() {
        if (targetDockingModuleIndex < -1) {
            return;
        }
        homeBuildingModule.dockModule.FreeUpDockingPointByIndex(targetDockingModuleIndex);

        targetDockingModuleIndex = -2;
        isDocked = false;
    }

    /// <summary>
    /// Units without an Animator skip the parameter change.
    /// </summary>
    public void SetAnimatorBool(int parameter, bool value) {
        if (animatorController != null) {
            animatorController.SetBoolParam(parameter, value);
        }
    }

    public override void StartMovement() {
        base.StartMovement();
        SetAnimatorBool(movingStateHash, true);
    }

    /// <summary>
    /// The docking point is released before the base cleanup, so a destroyed unit does not keep it
    /// occupied.
    /// </summary>
    public void OnDestroy() {
        ExitDockingPoint();
        base.OnDestroy();
    }
}
