/*
 * Drives one building through placement, construction, power, oxygen, crew, damage and save/load,
 * and shows its state as status tags, shader properties and events. Setters such as BuildingStage,
 * CurrentPower, CurrentOxygen, BuildingIntegrity and BuildingActivityToggle do work when assigned:
 * they add or remove status tags and usually end in BuildingFullyFunctionalCheck. That check
 * decides FullyFunctional, whose setter then calls OnFunctional or OnNonFunctional on the
 * IBuildingFunctions components of the object. Scene-wide managers are reached through
 * SceneReferenceController.SR, so most paths need those references in place. Construction goes
 * SetConstruction, then unit assignment, then CompleteConstruction. LoadData replays saved values
 * through the same setters and resolves references from saved unique ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = System.Object;
using Random = UnityEngine.Random;

/// <summary>
/// The class implements IBuildingFunctions itself, so GetComponents&lt;IBuildingFunctions&gt; in
/// FunctionComponents returns this component too. Its own OnFunctional, OnNonFunctional and
/// OnConstructionComplete therefore run in the same loops as the other modules' handlers.
/// </summary>
public class BuildingModule : NonLivingObject, ISaveable, IModdable, IBuildingFunctions {
	public BuildingConstructionPrioirty constructionPrioirty = BuildingConstructionPrioirty.Medium;
	public SeekerTag seekerTag = SeekerTag.BuildingShort;
	/// <summary>
	/// Whole-number part of BuildingPriority. It is saved as priority, and LoadData uses 1 instead
	/// when the save's saveVersion is below 2.
	/// </summary>
	public int userPriority = 1;
	/// <summary>
	/// Raised from the FullyFunctional setter only when the stored flag actually flips, with the
	/// new value as the argument.
	/// </summary>
	public event EventHandler<bool> OnBuildingFullyFunctional;
	/// <summary>
	/// Raised at the very start of OnDestroyBuilding, before any handler is unhooked.
	/// </summary>
	public event EventHandler<bool> OnThisBuildingDestroyed;
	/// <summary>
	/// Raised by CompleteConstruction with true, after the build menu is updated and before oxygen
	/// and power are reset to zero.
	/// </summary>
	public event EventHandler<bool> OnBuildingComplete;
	public bool attackable = false;
	public float attackableBufferTime = 3;
	/// <summary>
	/// Source of the category, crew, oxygen, power, tunnel and specialist settings.
	/// SyncModdableValues copies them onto this building at spawn and at load, and GetModProperties
	/// returns this struct.
	/// </summary>
	[SerializeField] private ModdableValues moddableValues;
	/// <summary>
	/// Prefers the sonar tower module and falls back to the defensive tower module, so it is null
	/// only when neither is assigned.
	/// </summary>
	[HideInInspector] public ScanModule scanModule => sonarTowerModule != null ? sonarTowerModule : defensiveTowerModule;
	
	/// <summary>
	/// Paths of models loaded through the mod loader. They are kept so SaveData can write them and
	/// LoadData can load the same models again.
	/// </summary>
	private string exteriorMeshPath;
	private string interiorMeshPath;
	private string navMeshPath;
	
	[Serializable]
	public class AttachedModules {
		public BuildingModule buildingModule;
		public LightModule lightModule;
		public PowerGeneratorModule powerGeneratorModule;
		public ProductionModule productionModule;
		public OxygenGeneratorModule oxygenGeneratorModule;
		public VehicleManufacturingModule vehicleManufacturingModule;
		public CloningLabModule cloningLabModule;
		public SonarModule sonarModule;
		public SonarTowerModule sonarTowerModule;
		public StockpileModule stockpileModule;
		public ElevatorModule elevatorModule;
		public TunnelModule tunnelModule;
		public TunnelConnectionPrefab tunnelConnectionModule;
		public HabitationModule habitationModule;
		public SubmarineCommandModule submarineCommandModule;
		public PowerLineModule powerLineModule;
		public RecreationalModule recreationalModule;
		public ResearchModule researchModule;
		public HospitalModule hospitalModule;
		public Footprint footprint;
		public AreaOfEffectModule areaOfEffectModule;
		public DockModule dockModule;
		public StabiliserModule stabiliserModule;
		public CoolingModule coolingModule;
		public DestroyedLabModule destroyedLab;
	}

	/// <summary>
	/// Construction priority bands, ordered so that a larger value means a higher priority.
	/// </summary>
	public enum BuildingConstructionPrioirty {
		Low = 0,
		Medium = 1,
		High = 2,
	}

	/// <summary>
	/// AwaitingConstruction is an alias of Placed, so the two compare equal and the Placed case in
	/// the BuildingStage switch covers both. NotPlaced is the starting value of buildingStage.
	/// </summary>
	public enum BuildingConstructionStage {
		Placed = 0,
		UnderConstruction = 1,
		ConstructionComplete = 2,
		NotPlaced = 3,
		AwaitingConstruction = Placed,
	}

	/// <summary>
	/// Undamaged is an alias of Normal. LoadData sets Load just before it replays
	/// BuildingIntegrity. Because Load is none of Repairing, Damaged or Destroyed, the setter can
	/// run its damage branch (particles and tag) for a saved value under 100. The saved state is
	/// written back straight afterwards.
	/// </summary>
	public enum BuildingIntegrityState {
		Normal = 0,
		LowPower = 1,
		LowOxygen = 2,
		Damaged = 3,
		MarkedForRepair = 4,
		Repairing = 5,
		Destroyed = 6,
		Load = 7,
		Undamaged = Normal,
	}

	[Header("Attached Modules")]
	public AttachedModules attachedModules;
	/// <summary>
	/// Saved as its unique id, or "-1" when unset. LoadData looks it up again by that id.
	/// </summary>
	[HideInInspector] public Habitat snappedHabitat;
	[HideInInspector] public PointOfInterest snappedPointOfInterest;
	
	//Save Load
	[HideInInspector]
	[Header("Save Load")]
	public SavableEntity savableEntity;
	
	//Status
	[Header("Building Status")] 
	public BuildingIntegrityState currentBuildingIntegrityState;
	/// <summary>
	/// Every assignment runs the switch again, even with the same value, so tags can be added
	/// again. Placed adds the waiting-for-resources tag. UnderConstruction swaps it for the
	/// under-construction tag. ConstructionComplete calls OnConstructionComplete on every function
	/// component and then removes both tags. NotPlaced changes no tags. Air-quality tags are
	/// refreshed on every path because UpdateAirQualityStatusTags depends on whether the stage is
	/// NotPlaced.
	/// </summary>
	public BuildingConstructionStage BuildingStage { 
		get => buildingStage; 
		set {
			buildingStage = value; 
			switch(buildingStage) {
				case BuildingConstructionStage.Placed:
					// Tags are keyed by numeric strings so later calls can remove them with the
					// same key. Each key is used with one subtype throughout this class.
					AddStatusTag(TagType.Building, 23.ToString(), 11, SubTagTypes.WaitingForResourcesToBeDelivered, gameObject, transform.position);
					break;
				case BuildingConstructionStage.UnderConstruction:
					RemoveObjectStatusTag(23.ToString());
					AddStatusTag(TagType.Building, 4.ToString(), 10, SubTagTypes.UnderConstruction, gameObject, transform.position);
					break;
				case BuildingConstructionStage.ConstructionComplete:
					// This component is in FunctionComponents, so its own OnConstructionComplete
					// runs here as well. That method switches the building on and refreshes the
					// power and oxygen systems.
					foreach(IBuildingFunctions comp in FunctionComponents) {
						comp.OnConstructionComplete();
					}
					RemoveObjectStatusTag(4.ToString());
					RemoveObjectStatusTag(23.ToString());
					break;
			}
			UpdateAirQualityStatusTags();
		} 
	}
	
	/// <summary>
	/// Starts at NotPlaced, so a building that is still being positioned can show its air-quality
	/// tag. UpdateAirQualityStatusTags tests this field directly.
	/// </summary>
	private BuildingConstructionStage buildingStage = BuildingConstructionStage.NotPlaced;
	/// <summary>
	/// Start wires the handlers. Workplace changes trigger both the functional check and the
	/// crew-tag handler, while residential changes trigger only the crew-tag handler. The
	/// recreation and prisoner lists get no handlers here.
	/// </summary>
	public ObservableCollection<Crew> allResidentialCrew = new ObservableCollection<Crew>();
	public ObservableCollection<Crew> allWorkplaceCrew = new ObservableCollection<Crew>();
	public ObservableCollection<Crew> allRecreationCrew = new ObservableCollection<Crew>();
	public ObservableCollection<Crew> allPrisonerCrew = new ObservableCollection<Crew>();
	/// <summary>
	/// UpdateOxygenStatusTag clears this while the building lacks oxygen and sets it again once
	/// supply meets the requirement. CheckIfBuildingRequiresCrew only requests crew while it is
	/// true.
	/// </summary>
	[HideInInspector] public bool crewCanAssign = true;
	
	/// <summary>
	/// The user priority gives the whole part and the type priority, clamped to 0..9, gives the
	/// tenths, so a higher user priority always outranks any type priority. Example: userPriority 2
	/// with buildingTypePriority 12 gives 2 + 9/10 = 2.9. With buildingTypePriority -3 it gives
	/// 2.0.
	/// </summary>
	public float BuildingPriority => userPriority + Mathf.Clamp(buildingTypePriority, 0, 9) / 10f;
	
	public CrewSpecialistType buildingRequiredSpecialistType = CrewSpecialistType.Scientist;
	
	// Building Footprint
	[Header("Building Footprint and Volume")] 
	public MeshCollider buildingFootprintCollider;
	public MeshRenderer buildingFootprintMeshRenderer;
	/// <summary>
	/// LoadData hides this object unless the building is a tunnel connection piece.
	/// </summary>
	public GameObject buildingFootprintAreaObj;
	
	// Building Volume
	public Collider buildingVolumeCollider;
	
	// Building Parent GameObject
	public GameObject buildingAssets;
	
	// Building Type
	[Header("Building Type")] 
	public BuildingTypesEnum buildingType;
	public BuildingCategoryEnum buildingCategory;
	public ThreatAttackGroup threatAttackGroup;
	/// <summary>
	/// Only its 0..9 clamp reaches BuildingPriority, so values outside that range act as the
	/// nearest end.
	/// </summary>
	public float buildingTypePriority;
	
	// Building Crew
	[Header("Building Crew")] 
	public bool requiresCrew;
	/// <summary>
	/// With requiresCrew also set, the functional check fails while fewer workplace crew are
	/// assigned than there are building roles. Every role counts, automated ones included.
	/// </summary>
	public bool requiresFullyCrewed;
	
	// Building Roles
	[Header("Building Roles")] 
	public List<BuildingRole> buildingRoles;

	/// <summary>
	/// Secondary roles get their ids in BuildingSpawnStart and have their own save list.
	/// CheckIfBuildingRequiresCrew uses them as recreation slots.
	/// </summary>
	public List<BuildingRole> secondaryBuildingRoles;
	public bool buildingHasSpecialist = false;
	
	// Recreation
	public List<BuildingModule> recreationModulesInRange = new List<BuildingModule>();
	/// <summary>
	/// When true, OnDestroyBuilding tells the recreation manager that this building is gone.
	/// </summary>
	[Header("Recreation")]
	public bool recreationBuildingInRange = false;
	
	// Building Efficiency
	[NonSerialized] [Header("Cooling")] 
	public HashSet<BuildingModule> coolingModulesInRange = new HashSet<BuildingModule>();
	
	// Building Efficiency
	[Header("Building Efficiency")] 
	public bool ignoreEfficiency = false;
	/// <summary>
	/// Backing store for buildingEfficiencyScore. It only changes when a new value differs by more
	/// than 0.5.
	/// </summary>
	private float _buildingEfficiencyScore = 0;
	
	// Upgrade Level
	public int buildingLevel = 0;

	// Child Building Prefab
	[Header("Child Building Prefab")] 
	public ChildBuildingPrefab childBuildingPrefab;
	
	//Repair
	[Header("Building Repair")] 
	public float timeToRepair = 45;
	
	[SerializeField]
	private float remainingTimeToRepair = 45;
	
	/// <summary>
	/// BuildingRepairComplete resets this to timeToRepair. Unlike RemainingTimeToConstruct, the
	/// setter only stores the value and raises no event.
	/// </summary>
	public float RemainingTimeToRepair {
		get => remainingTimeToRepair;
		set {
			if(remainingTimeToRepair != value) {
				remainingTimeToRepair = value;
			}
		}
	}

	//Construction
	[Header("Building Construction")]
	public bool playerCanDestroyInMenu = true;
	/// <summary>
	/// Denominator of buildingConstructionNormalFillAmount. RemainingTimeToConstruct is reset to
	/// this value when construction completes.
	/// </summary>
	public float timeToConstruct = 90; 
	
	[SerializeField]
	private float remainingTimeToConstruct = 90;
	
	/// <summary>
	/// Raises OnBuildingConstructionPercentageChange only on a real change, so listeners can
	/// recompute progress from buildingConstructionNormalFillAmount.
	/// </summary>
	public float RemainingTimeToConstruct {
		get => remainingTimeToConstruct;
		set {
			if(remainingTimeToConstruct != value) {
				remainingTimeToConstruct = value;
				OnBuildingConstructionPercentageChange?.Invoke(this, this);
			}
		}
	}

	/// <summary>
	/// Chooses SetConstruction's path. When true, the building gets the wireframe and the Placed
	/// stage. When false, it goes straight to ConstructionComplete and is switched on, and
	/// OnPlacementComplete also plays the constructed animation.
	/// </summary>
	public bool buildingRequiresConstruction = true;

	/// <summary>
	/// Raised by CheckIfBuildingRequiresCrew when more residents or workers are wanted. It fires
	/// again on every check while the shortfall lasts.
	/// </summary>
	public event EventHandler<BuildingModule> OnBuildingRequestCrew;
	/// <summary>
	/// Raised by the BuildingActivityToggle setter on each accepted assignment, and raised again by
	/// ToggleActivity when switching off.
	/// </summary>
	public event EventHandler<BuildingModule> OnBuildingActivityToggleChange;
	public event EventHandler<BuildingModule> OnBuildingConstructionPercentageChange;
	/// <summary>
	/// Raised with null arguments whenever the efficiency score moves by more than 0.5.
	/// </summary>
	public event EventHandler OnBuildingEfficiencyScoreChange;
	[HideInInspector]
	public float buildingConstructionShaderFillAmount = -5;
	/// <summary>
	/// Fraction built, from 0 to 1. With timeToConstruct 90 and 30 seconds left it gives 1 - 30/90
	/// = 0.67. A timeToConstruct of 0 gives an infinite or NaN float result rather than an
	/// exception.
	/// </summary>
	public float buildingConstructionNormalFillAmount => 1 - (RemainingTimeToConstruct/timeToConstruct);
	/// <summary>
	/// Like currentFadeAmount, this class only saves and loads it.
	/// </summary>
	private float currentTargetFadeAmount = 260;

	/// <summary>
	/// Set whenever a construction material or a single-slot material replaces the building's own.
	/// ResetBuildingMaterial only restores materials while this is set, and then clears it.
	/// </summary>
	[HideInInspector] [Header("Materials")]
	public bool originalMaterialChanged = false;
	private float currentFadeAmount = 0;
	
	// Building Functional
	[Header("Building Functional")]
	public bool showStatusTags = true;

	/// <summary>
	/// Reading is not passive. The getter runs BuildingFullyFunctionalCheck, which assigns through
	/// the setter, and pushes the result to the _IsFunctional shader property, except on connecting
	/// tunnels. The setter raises OnBuildingFullyFunctional only on a change. On every assignment
	/// it recalculates the efficiency score and calls OnFunctional or OnNonFunctional on each
	/// function component, so repeated checks repeat those calls.
	/// </summary>
	public bool FullyFunctional {
		get {
			BuildingFullyFunctionalCheck();
			if(buildingType != BuildingTypesEnum.ConnectingTunnel)
				SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyIsFunctional, fullyFunctional);
			return fullyFunctional;
		} 
		set {
			if (fullyFunctional != value) {
				fullyFunctional = value;
				if (buildingType != BuildingTypesEnum.ConnectingTunnel)
					SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyIsFunctional, fullyFunctional);
				OnBuildingFullyFunctional?.Invoke(this, value);
			}
			CalculateBuildingSkillScore();
			if (fullyFunctional) {
				foreach(IBuildingFunctions component in FunctionComponents) {
					component.OnFunctional();
				}
			} else {
				foreach(IBuildingFunctions component in FunctionComponents) {
					component.OnNonFunctional();
				}
			}
		}
	}

	/// <summary>
	/// Raw flag. LoadData writes the saved value here directly, so that write skips the setter's
	/// event and component callbacks.
	/// </summary>
	private bool fullyFunctional = false;
	
	public bool RequiresCrew {
		get => requiresCrew;
		set => requiresCrew = value;
	}

	private IBuildingFunctions[] functionComponents;

	/// <summary>
	/// Fetched on first read and then cached. BuildingSpawnStart fetches it again, so a component
	/// added after the first read is only seen after a new fetch or an explicit assignment.
	/// </summary>
	public IBuildingFunctions[] FunctionComponents {
		get {
			if(functionComponents == null) {
				functionComponents = gameObject.GetComponents<IBuildingFunctions>();
				return functionComponents;
			} else {
				return functionComponents;
			}
		}
		set => functionComponents = value;
	}
	
	[Header("Building Lit Area Checks")]
	public bool canBePlacedInDarkness = false;
	/// <summary>
	/// A separate copy of the placement wireframe material for each building, made in
	/// SetConstruction, so writing _Fill on it affects only this building.
	/// </summary>
	[HideInInspector]
	public Material constructionMaterialInstance;
	/// <summary>
	/// Units working on this building. The deassign methods clear each unit's targetBuildingModule
	/// so both sides stay in step, and the lists are saved as unit unique ids.
	/// </summary>
	public List<ControllableUnit> constructionUnits;
	public List<ControllableUnit> repairUnits;
	
	//Resource Gathering
	[Header("Resource Gathering")]
	public List<ControllableUnit> resourceGatheringUnits;

	//Oxygen
	[Header("Oxygen")]
	public OxygenGeneratorModule connectedOxygenGenerator;
	/// <summary>
	/// When set, an oxygen shortfall calls OnNoOxygen on every function component during the
	/// functional check. Unlike a power shortfall, it does not make the check return false.
	/// LoadData also registers the building with the oxygen manager when this is set.
	/// </summary>
	public bool requiresOxygen;
	[SerializeField]
	private float requiredOxygen;

	/// <summary>
	/// Scales the stored base by the building type's oxygen multiplier. The upgrade record is
	/// looked up once and cached, and while the lookup gives null it is tried again on each read.
	/// Example: base 10 with oxygenMult 0.8 reads as 8. The setter stores the base, so assigning 8
	/// and reading back gives 6.4.
	/// </summary>
	public float RequiredOxygen {
		get {
			if (cachedBuildingModuleUpgrades == null) {
				cachedBuildingModuleUpgrades = SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingType)?.BuildingModuleUpgrades;
			}
			return requiredOxygen * (cachedBuildingModuleUpgrades != null ? cachedBuildingModuleUpgrades.oxygenMult : 1);
		}
		set => requiredOxygen = value;
	}

	/// <summary>
	/// Shared by RequiredOxygen and RequiredPower; whichever is read first fills it.
	/// </summary>
	private UpgradeController.BuildingModuleUpgrades cachedBuildingModuleUpgrades;

	public bool isConnectedOxygenGenerator = false;
	[SerializeField]
	private float currentOxygen = 0;
	[HideInInspector]
	public float TempOxygen = 0;
	public float oxygenSupplyFloat = 0;
	
	/// <summary>
	/// Every assignment, even of the same value, refreshes the oxygen tag, runs the functional
	/// check and runs the crew request check. Any oxygen update can therefore trigger a crew
	/// request.
	/// </summary>
	public float CurrentOxygen {
		get => currentOxygen;
		set {
			currentOxygen = value;
			UpdateOxygenStatusTag();
			BuildingFullyFunctionalCheck();
			CheckIfBuildingRequiresCrew();
		}
	}

	/// <summary>
	/// The loop ORs and ANDs IsAutomated over buildingRoles. onlyAutomations is therefore true
	/// exactly when the list has at least one role and every role is automated; with no roles it is
	/// false.
	/// </summary>
	public void UpdateOxygenStatusTag() {
		bool automatedRoles = false;
		bool automatedSecondaryRoles = true;
		foreach (BuildingRole role in buildingRoles) {
			bool isAutomated = role.IsAutomated;
			automatedRoles |= isAutomated;
			automatedSecondaryRoles &= isAutomated;
		}
		bool onlyAutomations = automatedRoles && automatedSecondaryRoles;
		
		// A shortfall adds the tag and blocks crew only if tags are shown, the player has not
		// powered the building down, and at least one role is not automated. Example: required 10,
		// current 4, two roles with one automated gives the tag and crewCanAssign false. A fully
		// automated building only has the tag removed, and crewCanAssign stays as it was.
		if(CurrentOxygen < RequiredOxygen && showStatusTags && !buildingManuallyPoweredDown && !onlyAutomations) {
			AddStatusTag(TagType.Building, 3.ToString(), 10, SubTagTypes.RequiresOxygen, gameObject, buildingStatusTagPosition);
			crewCanAssign = false;
		} else if(CurrentOxygen >= RequiredOxygen && showStatusTags) {
			RemoveObjectStatusTag(3.ToString());
			crewCanAssign = true;
		} else if (onlyAutomations) {
			RemoveObjectStatusTag(3.ToString());
		}
	}
	
	//Power
	[Header("Power")]
	public bool requiresPower;
	/// <summary>
	/// CheckPower only lights the building when this is set and current power equals required power
	/// exactly.
	/// </summary>
	public bool isConnectedPowerGenerator = false;
	
	/// <summary>
	/// Stores the value, runs CheckPower, then picks one power tag. With no power grid reference, a
	/// shortfall shows the powerline-required tag. With a grid, it shows the unpowered tag, except
	/// for steam generators and buildings the player powered down. Meeting the requirement clears
	/// both tags under the same exceptions. Example: RequiredPower 5, value 3, powerGridRef null
	/// and tags shown gives the powerline-required tag.
	/// </summary>
	public float CurrentPower {
		get => currentPower;
		set {
			currentPower = value;
			CheckPower();

			if(value < RequiredPower) {
				if(showStatusTags && powerGridRef == null) {
					RemoveObjectStatusTag(2.ToString());
					AddStatusTag(TagType.Building, 11.ToString(), 10, SubTagTypes.PowerlineRequired, gameObject, buildingStatusTagPosition);
				} else if( showStatusTags && buildingType != BuildingTypesEnum.SteamGenerator && !buildingManuallyPoweredDown) {
					RemoveObjectStatusTag(11.ToString());
					AddStatusTag(TagType.Building, 2.ToString(), 9, SubTagTypes.Unpowered, gameObject, buildingStatusTagPosition);
				}
			} else if(value >= RequiredPower && buildingType != BuildingTypesEnum.SteamGenerator && !buildingManuallyPoweredDown) {
				RemoveObjectStatusTag(2.ToString());
				RemoveObjectStatusTag(11.ToString());
			}

			BuildingFullyFunctionalCheck();
			CheckIfBuildingRequiresCrew();
		}
	}

	/// <summary>
	/// Same scheme as RequiredOxygen, using powerRequiredMult. Example: base 20 with multiplier 1.5
	/// reads as 30. SaveData writes this upgraded reading, and LoadData divides by the multiplier
	/// to get back the base.
	/// </summary>
	public float RequiredPower {
		get {
			if (cachedBuildingModuleUpgrades == null) {
				cachedBuildingModuleUpgrades = SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingType)?.BuildingModuleUpgrades;
			}
			return requiredPower * (cachedBuildingModuleUpgrades != null ? cachedBuildingModuleUpgrades.powerRequiredMult : 1);
		}
		set => requiredPower = value;
	}

	private float currentPower = 0;
	public float TempPower = 0;
	public bool IsNearConstructionPowerline = false;
	
	[SerializeField]
	private float requiredPower;

	/// <summary>
	/// Records that CheckPower last switched the interior light on, so the off path runs only once
	/// per drop in power.
	/// </summary>
	private bool buildingLightsOn;
	public float powerSupplyFloat;
	
	// Power Grid
	[Header("Power Grid")]
	public PowerGrid powerGridRef;
	[HideInInspector] public GameObject powerSplineConnector;
	[HideInInspector] public MeshRenderer powerLineConnectorMeshRenderer;
	[HideInInspector] public Vector3 powerSplineConnectorTargetPosition;

	// Oxygen Grid
	[Header("Oxygen Grid")]
	public OxygenGrid oxygenGridRef;
	
	// Building Integrity
	[Header("Building Integrity")]
	public int buildingIntegrity = 100;
	
	/// <summary>
	/// Values at or below zero are clamped to 0. The warning threshold starts the light flicker.
	/// The first drop below 100 marks the building Damaged, and reaching 0 marks it Destroyed. Only
	/// values of 100 or more return it to Normal.
	/// </summary>
	public int BuildingIntegrity {
		get => buildingIntegrity;
		set {
			if(value <= 0) {
				// tried to damage an already destroyed building, return
				if(buildingIntegrity <= 0) {
					buildingIntegrity = 0;
					return;
				}
				// Crew are removed only by the assignment that first reaches zero, before the
				// stored integrity changes.
				SceneReferenceController.SR.crewManager.crewAssignmentManager.RemoveAllCrewFromBuilding(this);
				buildingIntegrity = 0;
			} else {
				buildingIntegrity = value;
			}

			// Uses the incoming value rather than the clamped field. This setter only switches the
			// flicker on, never off.
			if(value <= SceneReferenceController.SR.buildingManager.buildingIntegrityWarningThreshold) {
				if(lightModule && !lightModule.lightFlicker.enabled) {
					lightModule.LightFlickerOn();
				}
			}
		
			// Runs once per damage episode: after it sets Damaged, further hits skip this block
			// until the state is Normal again. It also runs for a lethal value. A building taken
			// straight from 100 to 0 therefore first becomes Damaged, with particles and the
			// damaged tag, and the block below then turns it Destroyed.
			if(currentBuildingIntegrityState != BuildingIntegrityState.Repairing && currentBuildingIntegrityState != BuildingIntegrityState.Damaged && currentBuildingIntegrityState != BuildingIntegrityState.Destroyed && value < 100) {
				currentBuildingIntegrityState = BuildingIntegrityState.Damaged;
				// Particles sit a quarter of the first exterior mesh's bounding height above the
				// building's origin, because extents.y is half the height and is halved again. For
				// a 12-unit-tall mesh they sit 3 units up. This needs at least one exterior mesh.
				damagedParticleSystem = Instantiate(SceneReferenceController.SR.buildingManager.damageParticleSystem, new Vector3(transform.position.x, transform.position.y + childBuildingPrefab.exteriorMeshes[0].bounds.extents.y/2, transform.position.z), Quaternion.identity);
				AddStatusTag(TagType.Building, 5.ToString(), 12, SubTagTypes.BuildingDamaged, gameObject, buildingStatusTagPosition);
				if(value <= SceneReferenceController.SR.buildingManager.buildingIntegrityDamagedThreshold) {
					ToggleActivity(false);
				}
			}
		
			// A repair in progress keeps the building from being marked Destroyed, even at zero
			// integrity.
			if(currentBuildingIntegrityState != BuildingIntegrityState.Repairing && value <= 0) {
				currentBuildingIntegrityState = BuildingIntegrityState.Destroyed;
				AddStatusTag(TagType.Building, 29.ToString(), 17, SubTagTypes.BuildingDestoryed, gameObject, buildingStatusTagPosition);
				ToggleActivity(false);
				SceneReferenceController.SR.buildingManager.UpdatePowerOxygenSystems();
			} else {
				RemoveObjectStatusTag(5.ToString());
				RemoveObjectStatusTag(29.ToString());
			}
			
			// Only a Repairing or Damaged building returns to Normal here, and only once the
			// stored value reaches 100. Repair units are released from the end of the list so that
			// removal does not skip any. The damage particles are destroyed, and power is switched
			// back on through the menu unless the player powered the building down.
			if(currentBuildingIntegrityState == BuildingIntegrityState.Repairing || currentBuildingIntegrityState == BuildingIntegrityState.Damaged) {
				if(buildingIntegrity >= 100) {
					currentBuildingIntegrityState = BuildingIntegrityState.Normal;
					RemoveObjectStatusTag(15.ToString());
					RemoveObjectStatusTag(5.ToString());
					for(int i = repairUnits.Count-1; i >= 0; i--) {
						DeassignUnitFromRepair(repairUnits[i]);
					}
					if(damagedParticleSystem != null) {
						Destroy(damagedParticleSystem.gameObject);	
					}
					if(!buildingManuallyPoweredDown) {
						SceneReferenceController.SR.menuController.menuControllerClickableObject.BuildingTogglePower(this, true);	
					}
				}
			}
			
			// Clamps overshoot and forces Normal whatever the state was, even Destroyed. Example:
			// assigning 130 stores 100 and sets Normal.
			if(value >= 100) {
				buildingIntegrity = 100;
				currentBuildingIntegrityState = BuildingIntegrityState.Normal;
			}
		}
	}
	
	//Power Lines
	[Header("Power Lines")]
	public List<PowerLineModule> allPowerlines = new List<PowerLineModule>();
	
	//Building Activity Toggle
	[Tooltip("Should this building module have the button option in the selected building UI to be turned on/off.")]
	[Header("Building Activity Toggle")]
	public bool showBuildingActivityToggle = true;
	[SerializeField]
	private bool buildingActivityToggle = true;
	/// <summary>
	/// Switching on is refused while integrity is 0 or below; switching off always goes through.
	/// The functional shader property is pushed before the new value is stored. Every accepted
	/// assignment raises OnBuildingActivityToggleChange and refreshes the power and oxygen systems,
	/// even when the value did not change.
	/// </summary>
	public bool BuildingActivityToggle {
		get => buildingActivityToggle;
		set {
			if(value && buildingIntegrity <= 0) {
				return;
			}
			
			if(buildingType != BuildingTypesEnum.ConnectingTunnel) {
				SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyIsFunctional, fullyFunctional);
			}

			buildingActivityToggle = value; 
			OnBuildingActivityToggleChange?.Invoke(this, this);
			SceneReferenceController.SR.buildingManager.UpdatePowerOxygenSystems();
		}
	}
	
	private bool _buildingManuallyPoweredDown;

	/// <summary>
	/// Adds the manual power-down tag when the value turns true. Turning it false removes nothing
	/// here; ToggleActivity(true) removes that tag. The flag also suppresses the oxygen and
	/// unpowered tags and the power restore after a repair.
	/// </summary>
	public bool buildingManuallyPoweredDown {
		get => _buildingManuallyPoweredDown;
		set {
			if(_buildingManuallyPoweredDown != value) {
				_buildingManuallyPoweredDown = value;
				if(value) {
					AddStatusTag(TagType.Building, 12.ToString(), 20, SubTagTypes.ManuallyPoweredDown, gameObject, buildingStatusTagPosition);
				} 
			}
		}
	}

	/// <summary>
	/// Acts only when the last tunnel is gone and the building is not the central hub. It then
	/// empties every occupied role and runs the functional check again. With even one tunnel still
	/// connected it returns at once.
	/// </summary>
	public void CheckCrewAfterTunnelRemoved() {
		if(connectedTunnels.Count > 0) return;
		if(SceneReferenceController.SR.buildingManager.centralHubModule == this) return;
		foreach(BuildingRole buildingRole in buildingRoles) {
			if(buildingRole.crewMemberInRole != null) {
				buildingRole.RemoveCrewFromRole(false, true);
			}
		}
		BuildingFullyFunctionalCheck();
	}
	
	//Tunnel Connection
	[Header("Connecting Tunnels")]
	public bool canConnectTunnels = true;
	public bool hasTunnelConnected;
	/// <summary>
	/// Tunnel modules touching this building. CompleteConstruction joins the oxygen grid of the
	/// first tunnel, and GetConnectedTunnelParents maps tunnel connection pieces to their parent
	/// tunnels. Saved as the unique ids of the owning building modules.
	/// </summary>
	public List<TunnelModule> connectedTunnels;
	
	/// <summary>
	/// Extra objects tied to this building. DestroyAdditionalTunnelPieces destroys them,
	/// SetAdditionalTunnelsMaterial recolours them, and they are saved by unique id.
	/// </summary>
	private List<GameObject> additionalTunnelPieces = new List<GameObject>();
	
	//Building Adjacency
	public List<BuildingModule> connectedAdjacentBuildings = new List<BuildingModule>();
	/// <summary>
	/// This building's own connection points. They are saved whole and replaced wholesale on load.
	/// CheckForAutoConnections searches them on other buildings.
	/// </summary>
	public List<TunnelConnection> tunnelConnections;
	
	//Damage
	[HideInInspector]
	public GameObject damagedParticleSystem;
	[HideInInspector]
	public GameObject damagedSmoke;
	/// <summary>
	/// True while the cooling set has any member; this class never adds to that set.
	/// </summary>
	public bool isCooled => coolingModulesInRange.Count > 0; 
	/// <summary>
	/// CompleteConstruction sets this from the nearest biome within 400. A volcanic biome turns on
	/// alwaysDegradeIntegrity unless the type is excluded.
	/// </summary>
	public Biome buildingParentBiome;
	public bool alwaysDegradeIntegrity = false;
	public bool ImmuneToHeatDamage = false;
	public bool litByUV;
	private List<string> uvLightSources = new List<string>();

	/// <summary>
	/// Building types that never get alwaysDegradeIntegrity from a volcanic biome in
	/// CompleteConstruction.
	/// </summary>
	private List<BuildingTypesEnum> exculsionList = new List<BuildingTypesEnum>() {
		BuildingTypesEnum.CentralHub,
		BuildingTypesEnum.MiniHub,
		BuildingTypesEnum.ConnectingTunnel,
		BuildingTypesEnum.Elevator,
		BuildingTypesEnum.CoolingBuilding
	};
	
	/// <summary>
	/// Adds or removes the requires-cooling tag only on a change. While it is true, the functional
	/// check fails before power is even examined.
	/// </summary>
	public bool TakingHeatDamage {
		get => _takingHeatDamage;
		set {
			if(_takingHeatDamage != value) {
				_takingHeatDamage = value;
				if(_takingHeatDamage) {
					AddStatusTag(TagType.Building, 33.ToString(), 110, SubTagTypes.RequiresCooling, gameObject, buildingStatusTagPosition);
				} else {
					RemoveObjectStatusTag(33.ToString());
				}
			}
		}
	}
	
	private bool _takingHeatDamage;
	
	//Attacks
	[HideInInspector]
	public bool underAttackFromThreat = false;

	/// <summary>
	/// Turning on sets the under-threat shader property and the under-attack tag. Turning off
	/// removes the tag and, unless a repair is running, settles the state from current integrity.
	/// Above 0 and below 100 becomes Damaged, and 0 or below becomes Destroyed; both switch the
	/// building off. At 100 the state is left alone.
	/// </summary>
	public bool UnderAttackFromThreat {
		get => underAttackFromThreat;
		set {
			underAttackFromThreat = value;

			if(value) {
				SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyUnderThreat, value);
				AddStatusTag(TagType.Building, 10.ToString(), 13, SubTagTypes.UnderAttack, gameObject, buildingStatusTagPosition);
			} else {
				RemoveObjectStatusTag(10.ToString());
				if(currentBuildingIntegrityState != BuildingIntegrityState.Repairing) {
					if(BuildingIntegrity > 0 && BuildingIntegrity < 100) {
						currentBuildingIntegrityState = BuildingIntegrityState.Damaged;
						AddStatusTag(TagType.Building, 5.ToString(), 12, SubTagTypes.BuildingDamaged, gameObject, buildingStatusTagPosition);
						ToggleActivity(false);
					} else if(BuildingIntegrity <= 0) {
						currentBuildingIntegrityState = BuildingIntegrityState.Destroyed;
						AddStatusTag(TagType.Building, 29.ToString(), 17, SubTagTypes.BuildingDestoryed, gameObject, buildingStatusTagPosition);
						ToggleActivity(false);
					}
				}
			}
		}
	}

	public string objectTabDescription;

	// Snap To Resource
	[Header("SnapToResource")]
	public bool snapToResource;
	public SnapToType snapToType;
	public bool directConnectionToBuildingRequired;
	public List<BuildingTypesEnum> directConnectionToBuildingTypes = new List<BuildingTypesEnum>();
	public bool canRotate = true;
	
	//Status tags
	[HideInInspector]
	public Vector3 buildingStatusTagPosition;

	// Building Connection Elements / Stack
	[Header("Building Connection Elements / Stack")]
	public bool snapToBuilding;
	public bool addSnappedBuildingToStack;
	public bool mustBeSnappedToBuilding;
	public int currentBuildingFloor;
	[HideInInspector]
	public int totalConnectedBuildings = 1;

	// Modules to Attach
	[Header("Modules to Attach")]
	public LightModule lightModule;
	/// <summary>
	/// References this class reads itself: lightModule for flicker and InLight,
	/// powerGeneratorModule in Deselect, habitationModule and recreationalModule in the crew
	/// checks, and tunnelModule, powerLineModule and productionModule in load registration.
	/// </summary>
	public PowerGeneratorModule powerGeneratorModule;
	public ProductionModule productionModule;
	public OxygenGeneratorModule oxygenGeneratorModule;
	public VehicleManufacturingModule vehicleManufacturingModule;
	public BrigModule brigmodule;
	public CloningLabModule cloningLabModule;
	public DestroyedLabModule destroyedLab;
	public EmbryonicsModule embryonicsModule;
	public SonarModule sonarModule;
	public SonarTowerModule sonarTowerModule;
	public StockpileModule stockpileModule;
	public ElevatorModule elevatorModule;
	public TunnelModule tunnelModule;
	public TunnelConnectionPrefab tunnelConnectionModule;
	public HabitationModule habitationModule;
	public SubmarineCommandModule submarineCommandModule;
	public PowerLineModule powerLineModule;
	public RecreationalModule recreationalModule;
	public CoolingModule coolingModule;
	public ResearchModule researchModule;
	public HospitalModule medicalBayModule;
	public Footprint footprint;
	public DockModule dockModule;
	public GenomeHuntingModule genomeHuntingModule;
	public GenomeModule genomeProductionModule;
	public MiningRelayModule miningRelayModule;
	public OilDrillModule oilThumperModule;
	public OilWellModule oilWellModule;
	public PowerGridModule powerGridModule;
	public TimedBuildingModule timedBuildingModule;
	public AreaOfEffectModule areaOfEffectModule;
	public StabiliserModule stabiliserModule;
	public DemolitionBeaconModule demolitionModule;
	/// <summary>
	/// Receives this building's OnFunctional and OnNonFunctional calls. When it is set and its
	/// canBeDisabled is false, OnConstructionComplete hides the on/off button.
	/// </summary>
	public AttachmentBase attachmentModuleBuilding;
	public List<AttachmentBase> attachmentModules = new List<AttachmentBase>();
	public DefensiveTowerModule defensiveTowerModule;

	/// <summary>
	/// Saved and restored unchanged.
	/// </summary>
	public int builtOrderID;

	private int currentAirQuality = 50;
	[Header("Air Quality")]
	public int airQualityModifier;

	public int CurrentAirQuality {
		get => currentAirQuality;
		set {
			if(currentAirQuality != value) {
				currentAirQuality = value;
			}
		}
	}

	/// <summary>
	/// Read-only view of airQualityModifier. The air-quality tag can only show when this is
	/// nonzero.
	/// </summary>
	public int CurrentAirQualityModifier { get => airQualityModifier; }
	
	/// <summary>
	/// Shows the air-quality tag only for buildings with a nonzero modifier, and only while they
	/// are being placed, a tunnel is being built, or the oxygen lens is active; otherwise it
	/// removes the tag. Start hooks this method to the tunnel builder's start and finish events and
	/// to the lens event, so the tag follows those modes.
	/// </summary>
	private void UpdateAirQualityStatusTags() {
		if(!showStatusTags) return;
		if( (buildingStage == BuildingConstructionStage.NotPlaced || SceneReferenceController.SR.tunnelBuilder.IsBuildingTunnel || SceneReferenceController.SR.lensController.o2LensActive) && CurrentAirQualityModifier != 0) {
			AddStatusTag(TagType.Building, 32.ToString(), 0, SubTagTypes.AirQuality, gameObject, buildingStatusTagPosition);
		} else {
			RemoveObjectStatusTag(32.ToString());
		}
	}
	
	//Material Properties
	[Header("Material Properties")]
	public static int MaterialPropertyUnderThreat = Shader.PropertyToID("_UnderThreat");		// 0 for not under attack from a threat, 1 for threat underattack
	public static int MaterialPropertyIsLit = Shader.PropertyToID("_IsLit");					// 0 for off, 1 for on
	public static int MaterialPropertyIsFunctional = Shader.PropertyToID("_IsFunctional");		// 0 for non functional, 1 for functional
	
	public static int MaterialPropertyMaxEmission = Shader.PropertyToID("_MaxEmission");
	public static int MaterialPropertyMinEmission = Shader.PropertyToID("_MinEmission");
	public static int MaterialPropertyThreatWarningEmission = Shader.PropertyToID("_ThreatWarningEmission");		// used to toggle red flashing texture
	
	/// <summary>
	/// Values that ResetEmissionMatieralValues writes back into _MinEmission and _MaxEmission.
	/// </summary>
	private static float OriginalMinEmission = 0.025f;
	private static float OriginalMaxEmission = 1f;

	public void ResetEmissionMatieralValues() {
		SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyMaxEmission, OriginalMaxEmission);
		SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyMinEmission, OriginalMinEmission);
	}

	/// <summary>
	/// Subscriptions made here are undone in two places: OnDestroyBuilding removes the collection
	/// and lit handlers, and OnDestroy removes the tunnel builder and lens handlers. Exterior
	/// meshes move to the non-highlighted building layer unless the building is a tunnel or power
	/// line, has no child prefab, or has its highlight locked. The first mesh must be non-null for
	/// any of them to move.
	/// </summary>
	public void Start() {
		allWorkplaceCrew.CollectionChanged += BuildingFullyFunctionalCheck;
		allWorkplaceCrew.CollectionChanged += OnBuildingCrewChange;
		allResidentialCrew.CollectionChanged += OnBuildingCrewChange;
		
		SceneReferenceController.SR.tunnelBuilder.OnStartBuildingTunnel += UpdateAirQualityStatusTags;
		SceneReferenceController.SR.tunnelBuilder.OnFinishBuildingTunnel += UpdateAirQualityStatusTags;
		SceneReferenceController.SR.lensController.O2LensEventHandler += LensControllerOnO2LensEventHandler;

		onLit.AddListener(OnBuildingLit);
		
		if(childBuildingPrefab && buildingType != BuildingTypesEnum.ConnectingTunnel && buildingType != BuildingTypesEnum.PowerLine && !lockObjectHighlight) {
			if(childBuildingPrefab.exteriorMeshes.Length != 0 && childBuildingPrefab.exteriorMeshes[0] != null) {
				for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
					childBuildingPrefab.exteriorMeshes[i].gameObject.layer = ClickableObject.HIGHLIGHT_OFF_BUILDING_VISIBLE_MESH_LAYER;
				}
			}
		}
	}

	/// <summary>
	/// Raises OnThisBuildingDestroyed before unhooking anything, so listeners still see a fully
	/// wired building. Exceptions from the light lookup, the shadow map update or the tag removal
	/// are caught and ignored, so this method finishes either way. A throw before the tag removal
	/// leaves the air-quality tag in place.
	/// </summary>
	public void OnDestroyBuilding() {
		OnThisBuildingDestroyed?.Invoke(this, true);
		allWorkplaceCrew.CollectionChanged -= BuildingFullyFunctionalCheck;
		allWorkplaceCrew.CollectionChanged -= OnBuildingCrewChange;
		allResidentialCrew.CollectionChanged -= OnBuildingCrewChange;
		onLit.RemoveListener(OnBuildingLit);
		
		if(recreationBuildingInRange) {
			SceneReferenceController.SR.recreationManager.BuildingDestroyedInRecreationRange(this);
		}

		try {
			LightModule lM = SceneReferenceController.SR.areaLightManager.FindNearestLight(
				new Vector3(transform.position.x, transform.position.y, transform.position.z));
			if(lM != null) {
				lM.UpdateShadowMap();
			}
			
			RemoveObjectStatusTag(32.ToString());
		} catch(Exception)
		{

		}
	}
	
	/// <summary>
	/// Unhooks the scene-wide events added in Start before the base teardown, so the scene stops
	/// calling back into a destroyed building.
	/// </summary>
	public override void OnDestroy() {
		SceneReferenceController.SR.tunnelBuilder.OnStartBuildingTunnel -= UpdateAirQualityStatusTags;
		SceneReferenceController.SR.tunnelBuilder.OnFinishBuildingTunnel -= UpdateAirQualityStatusTags;
		SceneReferenceController.SR.lensController.O2LensEventHandler -= LensControllerOnO2LensEventHandler;
		base.OnDestroy();
	}

	private void LensControllerOnO2LensEventHandler(object sender, bool e) {
		UpdateAirQualityStatusTags();
	}

	/// <summary>
	/// Setup for a newly spawned building, matching the material part of LoadData. It fetches the
	/// function components again, copies the moddable values, hides the volume collider, gives the
	/// central hub full power and oxygen, and gives each role an id. It then applies materials and
	/// mesh layers and ends with SetBuildingOriginalMaterials.
	/// </summary>
	public void BuildingSpawnStart(){
		FunctionComponents = GetComponents<IBuildingFunctions>();
		// Runs before the central hub branch, so RequiredPower and RequiredOxygen already hold the
		// moddable values when they are read.
		SyncModdableValues(moddableValues);

		if(buildingVolumeCollider) {
			buildingVolumeCollider.gameObject.SetActive(false);
		}
		
		if(buildingType == BuildingTypesEnum.CentralHub) {
			// The central hub is supplied to its own requirement without any grid. The setters
			// also refresh tags and run the functional and crew checks.
			CurrentPower = RequiredPower;
			CurrentOxygen = RequiredOxygen;
		}
		
		for(int i = 0; i < buildingRoles.Count; i++) {
			buildingRoles[i].GenerateUniqueID();
		}

		for(int i = 0; i < secondaryBuildingRoles.Count; i++) {
			secondaryBuildingRoles[i].GenerateUniqueID();
		}

		if(buildingType == BuildingTypesEnum.DestroyedCentralHub) {
			childBuildingPrefab.ResetBuildingMaterialsDestroyedLab();
		} else if(buildingType == BuildingTypesEnum.DefensiveTower || buildingType == BuildingTypesEnum.MunitionsFactory) {
			SetAllMaterialsOnBuildingExteriorMeshArray(childBuildingPrefab.exteriorMeshes[0].materials[0]);
		} else {
			SetAllMaterialsOnBuildingExteriorMeshArray(SceneReferenceController.SR.objectPlacement.metalMaterial);
		}
		
		if(buildingType == BuildingTypesEnum.ConnectingTunnel) {
			SetAllLayersOnBuildingExteriorMeshArray(ClickableObject.HIGHLIGHT_OFF_TUNNEL_VISIBLE_LAYER);
		}
		else {
			SetAllLayersOnBuildingExteriorMeshArray(ClickableObject.HIGHLIGHT_OFF_BUILDING_VISIBLE_MESH_LAYER);
		}

		childBuildingPrefab.SetBuildingOriginalMaterials();
	}

	public void OnBuildingPlaced() {
	}
	
	/// <summary>
	/// Only updates the lights; it does not change isConnectedPowerGenerator.
	/// </summary>
	public void ConnectPowerGenerator() {
		CheckPower();
	}

	/// <summary>
	/// Lights come on only when current power equals the requirement exactly and a generator is
	/// connected, so a surplus counts as not equal. The off path runs only if the lights were on,
	/// and buildingLightsOn stops it from repeating. Both paths write the glass material into slot
	/// 1 of the first exterior mesh when it has a second slot, and switch the interior HD light if
	/// there is one.
	/// </summary>
	private void CheckPower() {
		if(CurrentPower == RequiredPower && isConnectedPowerGenerator) {
			// Renderer.materials returns an array, so the edited array must be assigned back for
			// the change to take effect.
			Material[] buildingMaterials = childBuildingPrefab.exteriorMeshes[0].materials;
			if(buildingMaterials.Length > 1) {
				buildingMaterials[1] =  objectPlacement.glassMaterial;
			}
			childBuildingPrefab.exteriorMeshes[0].materials = buildingMaterials;

			if(childBuildingPrefab.buildingInterior != null && childBuildingPrefab.buildingInterior.interiorLightHD != null) {
				childBuildingPrefab.buildingInterior.interiorLightHD.gameObject.SetActive(true);
			}
			
			buildingLightsOn = true;
		} else {
			if(buildingLightsOn) {
				Material[] buildingMaterials = childBuildingPrefab.exteriorMeshes[0].materials;
				if(buildingMaterials.Length > 1) {
					buildingMaterials[1] =  objectPlacement.glassMaterial;
				}
				childBuildingPrefab.exteriorMeshes[0].materials = buildingMaterials;
				
				if(childBuildingPrefab.buildingInterior != null && childBuildingPrefab.buildingInterior.interiorLightHD != null) {
					childBuildingPrefab.buildingInterior.interiorLightHD.gameObject.SetActive(false);
				}
				
				buildingLightsOn = false;
			}
		}
	}

	/// <summary>
	/// No duplicate check: assigning the same unit twice lists it twice.
	/// </summary>
	public void AssignUnitForResourceCollection(ControllableUnit controllableUnit) {
		resourceGatheringUnits.Add(controllableUnit);
	}

	public void DeassignResourceGatheringUnit(ControllableUnit controllableUnit) {
		resourceGatheringUnits.Remove(controllableUnit);
	}

	/// <summary>
	/// No duplicate check here either; DeassignUnitFromRepair removes one entry per call.
	/// </summary>
	public void AssignUnitToRepair(ControllableUnit controllableUnit) {
		repairUnits.Add(controllableUnit);
	}

	/// <summary>
	/// Clears the unit's target before removing it. A unit that is not in the list still has its
	/// target cleared.
	/// </summary>
	public void DeassignUnitFromRepair(ControllableUnit controllableUnit) {
		controllableUnit.targetBuildingModule = null;
		repairUnits.Remove(controllableUnit);
	}

	/// <summary>
	/// Drives the integrity setter to 40. A Normal building becomes Damaged, and it is switched off
	/// if 40 is at or below the damaged threshold.
	/// </summary>
	public void BuildingDamagedFunctionality() {
		BuildingIntegrity = 40;
	}

	/// <summary>
	/// Setting integrity to 100 through the setter returns the building to Normal and releases its
	/// repair units. RemainingTimeToRepair is then reset for the next repair.
	/// </summary>
	public void BuildingRepairComplete() {
		BuildingIntegrity = 100;
		RemainingTimeToRepair = timeToRepair;
		
		if(currentBuildingIntegrityState == BuildingIntegrityState.Repairing) {
			TimeInDarkness = 0;
			currentBuildingIntegrityState = BuildingIntegrityState.Normal;
		}
		
		for(int i = repairUnits.Count-1; i >= 0; i--) {
			DeassignUnitFromRepair(repairUnits[i]);
		}
	}
	
	//Construction

	public void AssignUnitToConstruction(ControllableUnit controllableUnit) {
		// Duplicates are not filtered. Adding a unit does not change the stage.
		constructionUnits.Add(controllableUnit);
	}

	/// <summary>
	/// When the last unit leaves mid-build, the stage drops back to Placed, which adds the
	/// waiting-for-resources tag again.
	/// </summary>
	public void DeassignUnitFromConstruction(ControllableUnit controllableUnit) {
		controllableUnit.targetBuildingModule = null;
		
		constructionUnits.Remove(controllableUnit);
		
		if(constructionUnits.Count <= 0 && BuildingStage == BuildingConstructionStage.UnderConstruction ) {
			BuildingStage = BuildingConstructionStage.Placed;		
		}
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift entries not yet visited. Unlike the single-unit
	/// method, it falls back from UnderConstruction to Placed whether or not any units were listed.
	/// </summary>
	public void DeassignAllUnitsFromConstruction() {
		for(int i = constructionUnits.Count - 1; i >= 0; i--) {
			constructionUnits[i].targetBuildingModule = null;
			constructionUnits.RemoveAt(i);
		}

		if(BuildingStage == BuildingConstructionStage.UnderConstruction) {
			BuildingStage = BuildingConstructionStage.Placed;
		}
	}
	
	/// <summary>
	/// The sender and bool parameters give the method the EventHandler&lt;bool&gt; shape so it can
	/// subscribe to events; both are ignored. The stage is set first so every function component
	/// gets OnConstructionComplete and the functional check can pass. Oxygen and power are then
	/// zeroed. The building joins grids through its first tunnel and first adjacent building, and
	/// if its neighbours span two or more distinct grids, those grids are merged.
	/// </summary>
	public void CompleteConstruction(object sender = null, bool value = false) {
		BuildingStage = BuildingConstructionStage.ConstructionComplete;
		
		buildingParentBiome = SceneReferenceController.SR.biomeController.GetNearestBiome(transform.position, 400);

		if(buildingParentBiome.biomeType == BiomeTypes.Volcanic && !exculsionList.Contains(buildingType)) {
			alwaysDegradeIntegrity = true;
		}

		if(SceneReferenceController.SR.lensController.AnyBuildingLensActive()) {
			SceneReferenceController.SR.lensController.UpdateBuildingVisualsBasedOnActiveLens(new List<BuildingModule>(){ this });
		} else {
			ResetBuildingMaterial();
		}
		
		CalculateBuildingSkillScore();
		
		if(childBuildingPrefab) {
			// Starts at 1 because SetConstructionMaterial hid every exterior mesh after the first,
			// and the first carried the wireframe.
			for(int i = 1; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
				childBuildingPrefab.exteriorMeshes[i].gameObject.SetActive(true);
			}
			
			if(childBuildingPrefab.animationController) {
				childBuildingPrefab.animationController.PlayAnim("Constructed");
			}
		}
		
		constructionUnits.Clear();
		
		SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateBuildingMenuAfterConstruction(this);
		OnBuildingComplete?.Invoke(this, true);
		SceneReferenceController.SR.buildingManager.buildingConstructionFinished?.Invoke(this);
		
		// Zeroing runs the oxygen setter and then the power setter, so the building shows
		// shortfall tags until a grid supplies it. The explicit functional check that follows
		// confirms the state.
		CurrentOxygen = 0;
		CurrentPower = 0;
		
		BuildingFullyFunctionalCheck();
		
		if(buildingRoles.Count > 0) {
			SceneReferenceController.SR.recreationManager.CheckRecreationBuildingsInRange(this);
		}
		
		SceneReferenceController.SR.coolingManager.CheckCoolingBuildingsInRange(this);
		
		// Only the first tunnel and the first adjacent building are used to join a grid. The loops
		// below collect every distinct grid among all neighbours.
		if(connectedTunnels.Count > 0 && connectedTunnels[0].buildingModule.oxygenGridRef != null) {
			SceneReferenceController.SR.oxygenGridManager.AddBuildingToGrid(connectedTunnels[0].buildingModule.oxygenGridRef, this);
		}
		
		if(connectedAdjacentBuildings.Count > 0 && connectedAdjacentBuildings[0].oxygenGridRef != null) {
			SceneReferenceController.SR.oxygenGridManager.AddBuildingToGrid(connectedAdjacentBuildings[0].oxygenGridRef, this);
		}
		
		List<OxygenGrid> grids = new List<OxygenGrid>();
		for(int i = 0; i < connectedAdjacentBuildings.Count; i++) {
			if(connectedAdjacentBuildings[i].oxygenGridRef != null && !grids.Contains(connectedAdjacentBuildings[i].oxygenGridRef)) {
				grids.Add(connectedAdjacentBuildings[i].oxygenGridRef);
			}
		}
		
		for(int i = 0; i < connectedTunnels.Count; i++) {
			if(connectedTunnels[i].buildingModule.oxygenGridRef != null && !grids.Contains(connectedTunnels[i].buildingModule.oxygenGridRef)) {
				grids.Add(connectedTunnels[i].buildingModule.oxygenGridRef);
			}
		}

		// Example: a building touching neighbours on grids A and B collects [A, B] and merges
		// them. If every neighbour is on A, it collects [A] and nothing merges.
		if(grids.Count > 1) {
			SceneReferenceController.SR.oxygenGridManager.CombineGrids(grids);
		}
		
		// Resets the timer so a later rebuild or upgrade starts from the full time. This raises
		// the construction-progress event once more.
		RemainingTimeToConstruct = timeToConstruct;
		CalculateBuildingSkillScore();
	}
	
	/// <summary>
	/// Called on placement, and by LoadData for unfinished buildings. With construction required,
	/// it makes a wireframe material for this building with _Fill at -5, applies it, switches the
	/// building off silently and hides its on/off button, then enters Placed. Without construction,
	/// it enters ConstructionComplete and switches the building on silently.
	/// </summary>
	public void SetConstruction(){
		if(buildingRequiresConstruction) {
			constructionMaterialInstance = new Material(SceneReferenceController.SR.objectPlacement.wireFrameMaterial);
			constructionMaterialInstance.SetFloat("_Fill", -5f);
			SetConstructionMaterial();
			// playAudio false keeps the on and off sounds from playing for a building that is only
			// being placed.
			ToggleActivity(false, false);
			showBuildingActivityToggle = false;
			BuildingStage = BuildingConstructionStage.Placed;
		} else {
			// Setting the stage first runs OnConstructionComplete on every function component, and
			// this component's handler already switches the building on.
			BuildingStage = BuildingConstructionStage.ConstructionComplete;
			ToggleActivity(true, false);
			showBuildingActivityToggle = true;
		}
	}

	/// <summary>
	/// Runs the whole completion path again, including the grid joins and resetting oxygen and
	/// power to zero.
	/// </summary>
	public void InstantUpgradeToCurrentLevel() {
		CompleteConstruction(null, false);
	}

	/// <summary>
	/// Restores the building's look only when construction is complete and something replaced the
	/// materials. Moddable prefabs get metal in every slot, the destroyed central hub gets its own
	/// reset, and other types get their original materials back. The lit, threat and functional
	/// shader properties are then pushed again so the restored materials match current state.
	/// Before completion, the construction material is applied again.
	/// </summary>
	public void ResetBuildingMaterial() {
		if(BuildingStage == BuildingConstructionStage.ConstructionComplete) {
			if(originalMaterialChanged) {
				if(buildingType == BuildingTypesEnum.ModdableBuildingPrefab) {
					for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
						Material[] newMaterials = new Material[childBuildingPrefab.exteriorMeshes[i].materials.Length];
						for(int j = 0; j < childBuildingPrefab.exteriorMeshes[i].materials.Length; j++) {
							newMaterials[j] = objectPlacement.metalMaterial;
						}
						childBuildingPrefab.exteriorMeshes[i].materials = newMaterials;
					}
				} else if(buildingType == BuildingTypesEnum.DestroyedCentralHub) {
					childBuildingPrefab.ResetBuildingMaterialsDestroyedLab();
					SetAllLayersOnBuildingExteriorMeshArray(ClickableObject.HIGHLIGHT_OFF_BUILDING_VISIBLE_MESH_LAYER);
				} else {
					SetAllMaterialsOnBuildingExteriorMeshArray(childBuildingPrefab.buildingOriginalMaterials);
					SetAllLayersOnBuildingExteriorMeshArray(ClickableObject.HIGHLIGHT_OFF_BUILDING_VISIBLE_MESH_LAYER);
				}

				originalMaterialChanged = false;
				
				SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyIsLit, Lit);
				SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyUnderThreat, underAttackFromThreat);
				SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyIsFunctional, fullyFunctional);
			}
		} else {
			SetConstructionMaterial();
		}
	}
	
	/// <summary>
	/// Replaces one slot on the first exterior mesh only, and marks the materials changed so
	/// ResetBuildingMaterial will restore them. An index beyond that mesh's slot count throws.
	/// </summary>
	public void SetMaterialOnBuildingExteriorMeshArray(Material newMaterial, int materialIndex) {
		if(childBuildingPrefab.exteriorMeshes.Length != 0) {
			originalMaterialChanged = true;
			
			Material[] buildingMaterials = childBuildingPrefab.exteriorMeshes[0].materials;
			buildingMaterials[materialIndex] = newMaterial;
			
			childBuildingPrefab.exteriorMeshes[0].materials = buildingMaterials;
		}
	}
	
	/// <summary>
	/// Assigns the same array to every exterior mesh's shared materials, so every mesh ends up with
	/// the array's slot count.
	/// </summary>
	public void SetAllMaterialsOnBuildingExteriorMeshArray(Material[] newMaterials) {
		for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
			childBuildingPrefab.exteriorMeshes[i].sharedMaterials = newMaterials;
		}
	}
	
	/// <summary>
	/// Keeps each mesh's slot count and fills every slot with the one material. It writes
	/// sharedMaterials, so no per-renderer copies are made.
	/// </summary>
	public void SetAllMaterialsOnBuildingExteriorMeshArray(Material newMaterial) {
		for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
			Material[] newMaterials = new Material[childBuildingPrefab.exteriorMeshes[i].sharedMaterials.Length];
			for(int j = 0; j < childBuildingPrefab.exteriorMeshes[i].sharedMaterials.Length; j++) {
				newMaterials[j] = newMaterial;
			}
			
			childBuildingPrefab.exteriorMeshes[i].sharedMaterials = newMaterials;
		}
	}
	
	/// <summary>
	/// Does nothing while the highlight is locked, so locked objects keep their current layer.
	/// </summary>
	public void SetAllLayersOnBuildingExteriorMeshArray(int layer) {
		if(lockObjectHighlight) return;
		for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
			childBuildingPrefab.exteriorMeshes[i].gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Hides every exterior mesh except the first. It puts this building's wireframe copy in slot 0
	/// of that mesh and, for powered buildings with a second slot, glass in slot 1. It then moves
	/// the meshes to the default non-highlight layer. The destroyed central hub keeps its materials
	/// but still has its other meshes hidden and its layers changed.
	/// </summary>
	private void SetConstructionMaterial() {
		if(childBuildingPrefab == null) {
			return;
		}
		originalMaterialChanged = true;

		for(int k = 1; k < childBuildingPrefab.exteriorMeshes.Length; k++) {
			if(childBuildingPrefab.exteriorMeshes[k] != null) {
				childBuildingPrefab.exteriorMeshes[k].gameObject.SetActive(false);
			}
		}

		Material[] materials;
		if(childBuildingPrefab.exteriorMeshes.Length != 0) {
			materials = childBuildingPrefab.exteriorMeshes[0].materials;
		} else {
			materials = childBuildingPrefab.exteriorMeshes[0].materials;
		}
		
		if(buildingType != BuildingTypesEnum.DestroyedCentralHub) {
			materials[0] = constructionMaterialInstance;
			if(requiresPower && materials.Length > 1) {
				materials[1] = SceneReferenceController.SR.objectPlacement.glassMaterial;
			}
			
			if(childBuildingPrefab.exteriorMeshes.Length != 0) {
				childBuildingPrefab.exteriorMeshes[0].materials = materials;
			} else {
				childBuildingPrefab.exteriorMeshes[0].materials = materials;
			}
		}

		SetAllLayersOnBuildingExteriorMeshArray(ClickableObject.HIGHLIGHT_OFF_DEFAULT_LAYER);
	}
	
	//Highlight

	[HideInInspector]
	public bool isHovered;
	[HideInInspector]
	public bool isSelected;

	/// <summary>
	/// Tunnel connection pieces use the base hover only and skip the highlight and crew lens
	/// updates. For everything else, power line meshes move to the highlight layer and the shared
	/// highlight and crew lens updates run.
	/// </summary>
	public override void HoverEnter() {
		isHovered = true;
		if(tunnelConnectionModule) {
			base.HoverEnter();
			return;
		}
		
		if(powerLineModule != null) {
			for(int i = 0; i < powerLineModule.powerLineMeshRenderers.Count; i++) {
				powerLineModule.powerLineMeshRenderers[i].gameObject.layer = ClickableObject.HIGHLIGHT_ON_DEFAULT_LAYER;
			}
		}

		UpdateHighlight();
		UpdateCrewLens();
	}

	/// <summary>
	/// Mirrors HoverEnter. Power line meshes return to the power line layer, not to whatever layer
	/// they had before.
	/// </summary>
	public override void HoverExit() {
		isHovered = false;
		if(tunnelConnectionModule) {
			base.HoverExit();
			return;
		}
		
		if(powerLineModule != null) {
			for(int i = 0; i < powerLineModule.powerLineMeshRenderers.Count; i++) {
				powerLineModule.powerLineMeshRenderers[i].gameObject.layer = ClickableObject.POWERLINE_LAYER;
			}
		}

		UpdateHighlight();
		UpdateCrewLens();
	}

	/// <summary>
	/// The area-of-effect object shows only while the building is selected. Function components get
	/// OnSelect after the highlight update.
	/// </summary>
	public override void Select() {
		base.Select();
		isSelected = true;
		if(objectAreaOfEffect != null) {
			objectAreaOfEffect.SetActive(true);
		}

		UpdateHighlight();
		
		for(int i = 0; i < FunctionComponents.Length; i++) {
			FunctionComponents[i].OnSelect();
		}
		
		UpdateCrewLens();
	}

	public override void Deselect() {
		base.Deselect();
		isSelected = false;
		if(objectAreaOfEffect != null) {
			objectAreaOfEffect.SetActive(false);
		}

		UpdateHighlight();

		// Renderers are indexed by the count of allPowerlines, so allPowerlinesMeshRenderers must
		// be at least as long as that list.
		if(powerGeneratorModule != null) {
			for(int i = 0; i < powerGeneratorModule.allPowerlines.Count; i++) {
				powerGeneratorModule.allPowerlinesMeshRenderers[i].material = SceneReferenceController.SR.buildingManager.powerLineUnpoweredMaterial;
			}
		}

		for(int i = 0; i < FunctionComponents.Length; i++) {
			FunctionComponents[i].OnDeselect();
		}
		
		UpdateCrewLens();
	}

	/// <summary>
	/// Lets other systems force a highlight independently of hover and selection. Any one of the
	/// four sources in UpdateHighlight keeps the highlight on.
	/// </summary>
	private bool _externalHighlight;
	
	public void EnableExternalHighlight() {
		_externalHighlight = true;
		UpdateHighlight();
	}
	
	public void DisableExternalHighlight() {
		_externalHighlight = false;
		UpdateHighlight();
	}
	
	/// <summary>
	/// The layer pair depends on the stage: unfinished buildings use the default highlight layers
	/// and finished ones the building layers. Example: a hovered building under construction goes
	/// to HIGHLIGHT_ON_DEFAULT_LAYER; once complete, it goes to HIGHLIGHT_ON_BUILDINGS_LAYER. A
	/// locked highlight keeps the highlighted layer at all times.
	/// </summary>
	private void UpdateHighlight() {
		bool highlight = lockObjectHighlight || isHovered || isSelected || _externalHighlight;

		if(childBuildingPrefab == null) return;
		if(highlight) {
			for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
				childBuildingPrefab.exteriorMeshes[i].gameObject.layer = BuildingStage != BuildingConstructionStage.ConstructionComplete ? ClickableObject.HIGHLIGHT_ON_DEFAULT_LAYER : ClickableObject.HIGHLIGHT_ON_BUILDINGS_LAYER;
			}
		} else {
			for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
				childBuildingPrefab.exteriorMeshes[i].gameObject.layer = BuildingStage != BuildingConstructionStage.ConstructionComplete ? ClickableObject.HIGHLIGHT_OFF_DEFAULT_LAYER : ClickableObject.HIGHLIGHT_OFF_BUILDING_VISIBLE_MESH_LAYER;
			}
		}
	}

	public bool CrewLensEnabled { get; private set; }

	/// <summary>
	/// Calls the lens controller only when the hovered-or-selected result changes, so repeated
	/// hover events do not repeat the call. The external highlight does not count toward it.
	/// </summary>
	private void UpdateCrewLens() {
		bool toggle = isHovered || isSelected;
		if(CrewLensEnabled != toggle) {
			CrewLensEnabled = toggle;
			SceneReferenceController.SR.lensController.ToggleCrewLensBuilding(CrewLensEnabled, this);
		}
	}

	//Building Roles
	
	//Efficiency Score

	public float buildingEfficiencyScore {
		get => _buildingEfficiencyScore;
		set {
			// Changes of 0.5 or less are dropped, not stored. Example: from 50, assigning 50.4
			// keeps 50, while assigning 51 stores 51 and raises OnBuildingEfficiencyScoreChange.
			if(Math.Abs(_buildingEfficiencyScore - value) > 0.5f) {
				_buildingEfficiencyScore = value;
				OnBuildingEfficiencyScoreChange?.Invoke(this, null);
			}
		}
	}

	public bool isUniqueModule;

	/// <summary>
	/// Weights each role by its efficiency contribution and counts a role as filled when it has a
	/// crew member or is automated. Example: contributions 2, 3 and 5 with the second and third
	/// filled give (3+5)/10*100 = 80. A building that ignores efficiency, or whose contributions
	/// sum to less than 1, scores 100.
	/// </summary>
	public void CalculateBuildingSkillScore() {
		if(ignoreEfficiency) {
			buildingEfficiencyScore = 100;
			return;
		}
		
		buildingHasSpecialist = false;
		
		int totalEfficiencyUnits = 0;
		int currentEfficiencyUnits = 0;
		for(int i = 0; i < buildingRoles.Count; i++) {
			int roleEfficiencyContribution = buildingRoles[i].GetRoleEfficiencyContribution();
			totalEfficiencyUnits += roleEfficiencyContribution;
			if( buildingRoles[i].crewMemberInRole != null || buildingRoles[i].IsAutomated ) {
				currentEfficiencyUnits += roleEfficiencyContribution;
			}
		}

		if(totalEfficiencyUnits < 1) {
			buildingEfficiencyScore = 100;
			return;
		}

		buildingEfficiencyScore = ((float)currentEfficiencyUnits / totalEfficiencyUnits) * 100;
	}

	/// <summary>
	/// Truncates toward zero before formatting: 79.9 gives "79%" and -0.5 gives "0%".
	/// </summary>
	public string CalculateProductivity(float currentScore) {
		return ((int)currentScore).ToString() + "%";
	}
	
	// called when crewMemberInRole changes, or when building is destroyed
	public void OnBuildingCrewChange(object sender, NotifyCollectionChangedEventArgs args) {
		// Events that carry OldItems, such as removals, go through the full
		// CheckIfBuildingRequiresCrew. Additions and resets only refresh the requires-crew tag.
		// The tag shows when there are no workplace crew, no automated workplace role, at least
		// one workplace role, the building is not a habitation, and tags are shown.
		if(args.OldItems != null) {
			CheckIfBuildingRequiresCrew();
		} else {
			//Added or reset
			if(requiresCrew) {
				if(allWorkplaceCrew.Count <= 0) {
					if(buildingRoles.Where(x => x.roleType == RoleType.Workplace).Where(x => x.IsAutomated).ToArray().Length == 0) {
						if(buildingRoles.Where(x => x.roleType == RoleType.Workplace).Count() > 0 && !habitationModule && showStatusTags) {
							AddStatusTag(TagType.Building, 8.ToString(), 9, SubTagTypes.RequiresCrew, gameObject, buildingStatusTagPosition);
						} else {
							RemoveObjectStatusTag(8.ToString());
						}
					} else {
						RemoveObjectStatusTag(8.ToString());
					}
				} else {
					RemoveObjectStatusTag(8.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Does nothing before construction completes. It first brings the requires-crew tag up to
	/// date. Then, while the building is on and crew may be assigned, it asks for crew. Habitations
	/// request when residents are fewer than roles. Other buildings prompt the recreation manager
	/// and request workers when workers plus automated workplace roles fall short of all roles.
	/// </summary>
	public void CheckIfBuildingRequiresCrew() {
		if( BuildingStage != BuildingConstructionStage.ConstructionComplete ) {
			return;
		}
		
		if(requiresCrew) {
			if(allWorkplaceCrew.Count <= 0) {
				if(buildingRoles.Where(x => x.roleType == RoleType.Workplace).Where(x => x.IsAutomated).ToArray().Length == 0) {
					if(buildingRoles.Where(x => x.roleType == RoleType.Workplace).Count() > 0 && !habitationModule && showStatusTags) {
						AddStatusTag(TagType.Building, 8.ToString(), 9, SubTagTypes.RequiresCrew, gameObject, buildingStatusTagPosition);
					} else if(showStatusTags) {
						RemoveObjectStatusTag(8.ToString());
					}
				}  else {
					if(showStatusTags) {
						RemoveObjectStatusTag(8.ToString());	
					}
				}
			} else {
				if(showStatusTags) {
					RemoveObjectStatusTag(8.ToString());
				}
			}
		}
		
		if(BuildingActivityToggle && crewCanAssign) {
			if(habitationModule) {
				if(allResidentialCrew.Count < buildingRoles.Count) {
					OnBuildingRequestCrew?.Invoke(this, this);
				}
			} else {
				// The recreation manager is called once per empty secondary slot, so three empty
				// slots mean three calls.
				if(recreationalModule && allRecreationCrew.Count < secondaryBuildingRoles.Count) {
					for(int i = 0; i < secondaryBuildingRoles.Count; i++) {
						if(secondaryBuildingRoles[i].crewMemberInRole == null) {
							SceneReferenceController.SR.recreationManager.AssignCrewToRecreationBuilding();
						}
					}
				}
				
				// Example: four roles, one of them an automated workplace role, with two workers
				// assigned gives 2 + 1 = 3 < 4, so a crew request is raised.
				if(allWorkplaceCrew.Count + buildingRoles.Where(x => x.roleType == RoleType.Workplace).Where(x => x.IsAutomated).ToArray().Length < buildingRoles.Count) {
					OnBuildingRequestCrew?.Invoke(this, this);
				}
			}
		}
	}
	
	//External Highlight Methods

	public void OneShotBuildingHighlightOverlay() {
		// Schedules StopBuildingHighlightOverlay through Invoker to run after 0.4 seconds.
		Invoker.InvokeDelayed(StopBuildingHighlightOverlay, 0.4f);
	}
	
    private void StopBuildingHighlightOverlay() {
    }

    /// <summary>
    /// Tunnel connection pieces are replaced by their parent tunnel's building, so each tunnel
    /// appears once even if several of its pieces touch this building. The list is built from the
    /// end of connectedTunnels backwards.
    /// </summary>
    public List<BuildingModule> GetConnectedTunnelParents() {
	    List<BuildingModule> modules = new List<BuildingModule>();
	    for(int i = connectedTunnels.Count-1; i >= 0; i--) {
		    if(connectedTunnels[i].buildingModule.tunnelConnectionModule) {
			    if(!modules.Contains(connectedTunnels[i].buildingModule.tunnelConnectionModule.parentTunnelModule.buildingModule)) {
				    modules.Add(connectedTunnels[i].buildingModule.tunnelConnectionModule.parentTunnelModule.buildingModule);
			    }
		    } else {
			    if(!modules.Contains(connectedTunnels[i].buildingModule)) {
				    modules.Add(connectedTunnels[i].buildingModule);
			    }
		    }
	    }

	    return modules;
    }
    
    /// <summary>
    /// One candidate link: origTc on this building facing targetTc on targetBuilding.
    /// </summary>
    public struct AutoConnectionArgs {
	    public BuildingModule targetBuilding;
	    public TunnelConnection targetTc;
	    public TunnelConnection origTc;
    }
    
    /// <summary>
    /// Pairs this building's connection points with facing points on nearby buildings. Both points
    /// must have an octagon type that includes the placement's current tunnel octagon type, and
    /// they must point in opposite directions within 0.1. Box-cast mode sweeps a small box along
    /// each point's direction. Overlap mode tests a box around each point and also drops occupied
    /// or blocked targets, pairs further than 5 apart, and this building itself.
    /// </summary>
    public List<AutoConnectionArgs> CheckForAutoConnections(List<TunnelConnection> connectionsToTest, bool boxCast, float dist, LayerMask layer) {
	    List<AutoConnectionArgs> connections = new List<AutoConnectionArgs>();
	    
		for(int i = 0; i < connectionsToTest.Count; i++) {
			if(!connectionsToTest[i].octagonConnectionType.HasFlag(objectPlacement.tunnelOctagonConnection)) continue;
			// The cast start is the point's offset from the footprint collider, moved back 5 units
			// against its direction and raised 1.5. Example: a point at (10,0,0) facing (1,0,0)
			// starts the cast at footprint + (5,1.5,0).
			Vector3 origCenterPos = buildingFootprintCollider.transform.position + connectionsToTest[i].pos - (5*connectionsToTest[i].dirVector) + new Vector3(0, 1.5f, 0); 
			if(boxCast) {
				// The half extents of 0.5 make a 1-unit cube. Only the first hit is taken, so this
				// mode finds at most one building per point.
				if(Physics.BoxCast(origCenterPos, new Vector3(0.5f, 0.5f, 0.5f), connectionsToTest[i].dirVector, out RaycastHit result, Quaternion.identity, dist, layer)) {
					BuildingModule target = result.collider.GetComponentInParent<BuildingModule>();
					for(int j = 0; j < target.tunnelConnections.Count; j++) {
						if(!target.tunnelConnections[j].octagonConnectionType.HasFlag(objectPlacement.tunnelOctagonConnection)) continue;
						if(!((Vector3)target.tunnelConnections[j].dirVector + connectionsToTest[i].dirVector).EqualsWithErrorMargin(Vector3.zero, 0.1f)) continue;
						Vector3 hitCenterPos = target.buildingFootprintCollider.transform.position + target.tunnelConnections[j].pos - (4 * target.tunnelConnections[j].dirVector) + new Vector3(0, 1.5f, 0);
						Vector3 hitTcPos = buildingFootprintCollider.transform.position + connectionsToTest[i].pos;
						float distToHit = Vector3.Distance(hitCenterPos, hitTcPos);
						float angleAlignment = Vector3.SignedAngle(target.tunnelConnections[j].dirVector, hitCenterPos - origCenterPos, Vector3.up);
						float angleAlignment2 = Vector3.SignedAngle(target.tunnelConnections[j].dirVector, hitCenterPos - origCenterPos, Vector3.right);

						// Box-cast mode accepts only angles of exactly 0 or 180 degrees about both
						// axes.
						if(angleAlignment != 0 && angleAlignment != 180) continue;
						if(angleAlignment2 != 0 && angleAlignment2 != 180) continue;
						connections.Add(new AutoConnectionArgs() {
							targetBuilding = target,
							targetTc = target.tunnelConnections[j],
							origTc = connectionsToTest[i]
						});
					}
				} 
			} else {
				Vector3 center = buildingFootprintCollider.transform.position +
				                 connectionsToTest[i].pos;
				Vector3 size = Vector3.one * dist;

				// OverlapBox takes half extents, so each side spans 2*dist. Example: dist 3 tests
				// a 6-unit cube.
				Collider[] hitCols = Physics.OverlapBox(center, size, Quaternion.identity, layer);
				if(hitCols.Length == 0) continue;
				
				foreach(Collider col in hitCols) {
					BuildingModule target = col.GetComponentInParent<BuildingModule>();
					if(target.Equals(this)) continue;
					for(int j = 0; j < target.tunnelConnections.Count; j++) {
						if(!target.tunnelConnections[j].octagonConnectionType.HasFlag(objectPlacement.tunnelOctagonConnection)) continue;
						if(target.tunnelConnections[j].occupied || target.tunnelConnections[j].blocked) continue;
						if(!(target.tunnelConnections[j].dirVector.normalized + connectionsToTest[i].dirVector.normalized).EqualsWithErrorMargin(Vector3.zero, 0.1f)) continue;
						Vector3 hitCenterPos = target.buildingFootprintCollider.transform.position +
						                        target.tunnelConnections[j].pos + new Vector3(0, 1.5f, 0) - target.tunnelConnections[j].offset; 
						Vector3 hitTcPos = buildingFootprintCollider.transform.position + connectionsToTest[i].pos - connectionsToTest[i].offset;
						float distToHit = Vector3.Distance(hitCenterPos - new Vector3(0,1.5f,0), hitTcPos);

						float angleAlignment = Vector3.SignedAngle(target.tunnelConnections[j].dirVector, hitCenterPos - origCenterPos, Vector3.up);
						float angleAlignment2 = Vector3.SignedAngle(target.tunnelConnections[j].dirVector, hitCenterPos - origCenterPos, Vector3.right);

						// A pair is rejected only when neither angle is within 0.1 of 0 or 180
						// degrees in magnitude, so one aligned axis is enough.
						if(!angleAlignment.EqualsWithErrorMargin(0, 0.1f) && !Mathf.Abs(angleAlignment).EqualsWithErrorMargin(180, 0.1f) && !angleAlignment2.EqualsWithErrorMargin(0, 0.1f) && !Mathf.Abs(angleAlignment2).EqualsWithErrorMargin(180, 0.1f)) continue;
						
						// The distance is measured between the two points with their offsets
						// removed and the 1.5 lift taken off again; pairs more than 5 units apart
						// are dropped.
						if(distToHit > 5) {
							continue;
						}
						
						connections.Add(new AutoConnectionArgs() {
							targetBuilding = target,
							targetTc = target.tunnelConnections[j],
							origTc = connectionsToTest[i]
						});
					}
				}
			}
		}

		return connections;
	}

    /// <summary>
    /// Searches a box whose half extents are one grid space plus the footprint's half extents in x
    /// and z, and the footprint's half height in y. Without a footprint it uses two grid spaces and
    /// zero height. Example: grid 10 and extents (15,1,5) give (25,1,15). The terrain grid handler
    /// recomputes blocked connections once for each other building found.
    /// </summary>
    public void UpdateSurroundingBMConnections() {
	    Vector3 castBox = new Vector3(BTBUtilities.GridSpaceSize, 0f, BTBUtilities.GridSpaceSize);
	    if(buildingFootprintCollider != null) {
		    Bounds bounds = buildingFootprintCollider.bounds;
		    castBox += bounds.extents;
	    } else {
		    castBox += new Vector3(BTBUtilities.GridSpaceSize, 0f, BTBUtilities.GridSpaceSize);
    
	    }
        Collider[] hitCols = Physics.OverlapBox(transform.position, castBox, Quaternion.identity, SceneReferenceController.SR.buildingManager.tunnelConnectionBlockingLayer);
	    
        if(hitCols.Length == 0) return;
            
        List<BuildingModule> affectedBms = new List<BuildingModule>(0);
            
        foreach(Collider col in hitCols) {
	        BuildingModule bm = col.GetComponentInParent<BuildingModule>();
	        if(bm.Equals(this) || affectedBms.Contains(bm)) continue;
	        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetBlockedConnections(bm);
	        affectedBms.Add(bm);
        }
    }

    /// <summary>
    /// Each building records the other, and AddConnectedAdjacentBuilding ignores duplicates, so
    /// calling this again does not grow the lists. The connection is created from the hit point
    /// toward the origin point.
    /// </summary>
    public void AutoConnectToAdjacentBuilding(BuildingModule bm, TunnelConnection HitTc, TunnelConnection originTc) {
	    bm.hasTunnelConnected = true;
        hasTunnelConnected = true;
        HitTc.CreateConnection(originTc);
        bm.AddConnectedAdjacentBuilding(this);
        this.AddConnectedAdjacentBuilding(bm);
    }

    public void AddConnectedAdjacentBuilding(BuildingModule bm) {
	    if(connectedAdjacentBuildings.Contains(bm)) {
		    return;
	    }
	    connectedAdjacentBuildings.Add(bm);
    }
    
    /// <summary>
    /// The tunnel is found by searching up from bm for a TunnelModule, so bm may be a piece below
    /// the tunnel. This building and the tunnel then record each other.
    /// </summary>
    public void AutoConnectToAdjacentTunnel(BuildingModule bm, TunnelConnection hitTc, TunnelConnection originTc) {
	    TunnelModule parent = bm.GetComponentInParent<TunnelModule>();
	    hasTunnelConnected = true;
	    AddToConnectedTunnelsList(parent);
	    hitTc.CreateConnection(originTc);
	    parent.AddConnectedBuilding(this);
    }

    public void AddToConnectedTunnelsList(TunnelModule tm) {
	    if(!connectedTunnels.Contains(tm)) {
		    connectedTunnels.Add(tm);
	    }
    }

    /// <summary>
    /// Places tags at the origin plus the first exterior mesh's half height, or at the origin when
    /// there are no exterior meshes. Without a child prefab, the earlier position stays. Example:
    /// origin y 4 and half height 6 give y 10.
    /// </summary>
    public void SetUpBuildingStatusTags() {
	    if(childBuildingPrefab) {
		    if(childBuildingPrefab.exteriorMeshes.Length != 0) {
			    buildingStatusTagPosition = new Vector3(transform.position.x, transform.position.y +
				childBuildingPrefab.exteriorMeshes[0].bounds.extents.y, transform.position.z);
		    } else { 
			    buildingStatusTagPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		    }
	    }

		UpdateAirQualityStatusTags();
    }
    
    /// <summary>
    /// Sounds play only on a real change. Switching on removes the manual power-down tag and runs
    /// the crew and functional checks. Switching off adds that tag if the player powered the
    /// building down, raises OnBuildingActivityToggleChange, and calls this component's
    /// OnNonFunctional directly. If the setter refuses to switch on a building at zero integrity,
    /// the off branch runs instead.
    /// </summary>
    public void ToggleActivity(bool active, bool playAudio = true) {
	    if(BuildingActivityToggle == active) {
		    playAudio = false;
	    }
	    
	    BuildingActivityToggle = active;

	    if(BuildingActivityToggle) {
		    CheckIfBuildingRequiresCrew();
		    RemoveObjectStatusTag(12.ToString());
		    if(playAudio) {
			    SceneReferenceController.SR.gameAudioController.buildingOnAudio.Play();
		    }
		    BuildingFullyFunctionalCheck();
	    } else {
		    if(buildingManuallyPoweredDown && showStatusTags) {
			    AddStatusTag(TagType.Building, 12.ToString(), 20, SubTagTypes.ManuallyPoweredDown, gameObject, buildingStatusTagPosition);
		    }
		    
		    OnBuildingActivityToggleChange?.Invoke(this, this);
		    if(playAudio) {
			    SceneReferenceController.SR.gameAudioController.buildingOffAudio.Play();
		    }
		    OnNonFunctional();
	    }
    }

    /// <summary>
    /// Checks in a fixed order and stops at the first failure: unfinished, destroyed, overheating,
    /// switched off, short of power. A power shortfall also calls OnNoEnergy on every component.
    /// With crew required, it fails if the fully-crewed rule is unmet, or if there are no workers,
    /// no automated workplace role, at least one workplace role, and the building is not a
    /// habitation.
    /// </summary>
    public void BuildingFullyFunctionalCheck() {
	    if(BuildingStage != BuildingConstructionStage.ConstructionComplete) {
		    FullyFunctional = false;
		    return;
	    }
	    
	    if(currentBuildingIntegrityState == BuildingIntegrityState.Destroyed) {
		    FullyFunctional = false;
		    return;
	    }
	    
	    if(TakingHeatDamage) {
		    FullyFunctional = false;
		    return;
	    }
        	
        
        if(!BuildingActivityToggle) {
	        FullyFunctional = false;
	        return;
        }
        
        if(requiresPower && CurrentPower < RequiredPower) {
            for(int i = 0; i < FunctionComponents.Length; i++) {
	            FunctionComponents[i].OnNoEnergy();
            }
            FullyFunctional = false;
            return;
        }
        
        if(requiresOxygen && CurrentOxygen < RequiredOxygen) {
	        for(int i = 0; i < FunctionComponents.Length; i++) {
		        FunctionComponents[i].OnNoOxygen();
	        }
        }

        if(requiresCrew) {
        	if(requiresFullyCrewed && allWorkplaceCrew.Count < buildingRoles.Count) {
		        FullyFunctional = false;
		        return;
	        }
	        
	        if(allWorkplaceCrew.Count <= 0) {
		        if(buildingRoles.Where(x => x.roleType == RoleType.Workplace).Where(x => x.IsAutomated).ToArray().Length == 0) {
			        if(buildingRoles.Where(x => x.roleType == RoleType.Workplace).Count() > 0 && !habitationModule) {
				        FullyFunctional = false;
				        return;
			        }
		        }
	        }
        }
        
        FullyFunctional = true;
    }

    /// <summary>
    /// Collection-changed adapter so allWorkplaceCrew can call the check directly.
    /// </summary>
    public void BuildingFullyFunctionalCheck(object sender, NotifyCollectionChangedEventArgs args) {
	    BuildingFullyFunctionalCheck();
    }

    /// <summary>
    /// Ignored when the value is unchanged. When outside light is lost, a building with its own
    /// light module stays lit only while fully functional, and reading FullyFunctional here runs
    /// the functional check.
    /// </summary>
    public void InLight(bool inLight) {
	    if(Lit == inLight) return;
	    if(!inLight && lightModule != null) {
		    Lit = FullyFunctional;
	    } else {
		    Lit = inLight;
	    }
    }

    /// <summary>
    /// Registered on onLit in Start. On every lit event, the destroyed central hub is given its
    /// full power and oxygen and allowed to show tags. Tunnels, power lines, crew, both hub types
    /// and mining relays return before the unlit tag and shader property, so they never get either.
    /// Other buildings show the unlit tag while dark and standing, clear it when lit, and pass the
    /// state to _IsLit.
    /// </summary>
    public void OnBuildingLit(bool lit) {
	    if(buildingType == BuildingTypesEnum.DestroyedCentralHub) {
		    showStatusTags = true;
		    CurrentPower = RequiredPower;
		    CurrentOxygen = RequiredOxygen;
	    }

	    if(buildingType == BuildingTypesEnum.ConnectingTunnel || buildingType == BuildingTypesEnum.PowerLine || buildingType == BuildingTypesEnum.Crew || buildingType == BuildingTypesEnum.DestroyedCentralHub || buildingType == BuildingTypesEnum.CentralHub || buildingType == BuildingTypesEnum.MiningRelay) return;
	    if(!lit && BuildingIntegrity > 0 && showStatusTags) {
		    AddStatusTag(TagType.Building, 1.ToString(), 11, SubTagTypes.Unlit, gameObject, buildingStatusTagPosition);
	    } else if(lit) {
		    RemoveObjectStatusTag(1.ToString());
	    }
	    
	    SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyIsLit, lit);
    }
    
    /// <summary>
    /// The height is fixed at 1000; only x and z come from the argument.
    /// </summary>
    public void UpdateAreaOfEffectSize(Vector3 areaOfEffectSize) {
	    objectAreaOfEffect.transform.localScale = new Vector3(areaOfEffectSize.x, 1000, areaOfEffectSize.z);
    }
    
    public void AddAdditionalTunnelPiece(GameObject objectToDestroy) {
	    additionalTunnelPieces.Add(objectToDestroy);
    }

    /// <summary>
    /// Skips entries that are already destroyed, then empties the list.
    /// </summary>
    public void DestroyAdditionalTunnelPieces() {
	    for(int i = 0; i < additionalTunnelPieces.Count; i++) {
		    if(additionalTunnelPieces[i] != null) {
			    Destroy(additionalTunnelPieces[i]);
		    }
	    }
	    additionalTunnelPieces.Clear();
    }

    /// <summary>
    /// Walks backwards so that removing destroyed entries skips none. Each live piece must have a
    /// MeshRenderer.
    /// </summary>
    public void SetAdditionalTunnelsMaterial(Material mat) {
	    for(int i = additionalTunnelPieces.Count-1; i >= 0; i--) {
		    if(additionalTunnelPieces[i] != null) {
			    additionalTunnelPieces[i].GetComponent<MeshRenderer>().material = mat;
		    } else {
			    additionalTunnelPieces.RemoveAt(i);
		    }
	    }
    }

    #region Save Load
	/// <summary>
	/// Snapshot of one building in which object references are stored as unique id strings, with
	/// "-1" marking a missing grid, habitat or point of interest.
	/// </summary>
	[Serializable]
	public struct SaveEntityData {
		public int builtOrderID;
		public SerializedTransform serializedTransform;
		public SerializedTransform buildingAssetsTransform;
		public BuildingIntegrityState currentState;
		public BuildingConstructionStage buildingStage;
		public bool buildingRequiresPlacementOnSpecificGroundTexture;
		public bool buildingRequiresConstruction;
		public bool originalMaterialChanged;
		public bool lit;
		public float TimeInDarkness;
		public bool isConnectedOxygenGenerator;
		public bool hasTunnelConnected;
		public List<TunnelConnection> _tunnelConnections;
		public int totalConnectedBuildings;
		public int previousPowerAmount;
		public int buildingIntegrity;
		public float currentFadeAmount;
		public float currentTargetFadeAmount;
		public float buildingConstructionFillAmount;
		public List<string> constructionUnitsUIDs;
		public List<string> repairUnitsUIDs;
		public List<string> resourceGatheringUnitsUIDs;
		public float currentOxygen;
		public float requiredOxygen;
		public float oxygenSupplyFloat;
		public float currentPower;
		public float previousPower;
		/// <summary>
		/// Holds the upgraded RequiredPower reading, while requiredOxygen holds the raw base.
		/// LoadData removes the multiplier for power only.
		/// </summary>
		public float requiredPower;
		public float buildingSkillScore;
		public List<string> connectedTunnelModuleUIDs;
		public List<string> connectedAdjacentBuildingUIDs;
		public List<string> allPowerLinesUIDs;
		public bool isManuallyPoweredDown;
		public bool isActivityToggle;
		public bool hasRecreationBuildingInRange;
		
		public string exteriorMeshPaths;
		public string interiorMeshPath;
		public string navMeshPath;
		public bool isFullyFunctional;
		public List<object> buildingRoleData;
		public List<object> secondaryBuildingRoleData;
		
		public string powerGridRefUID;
		public string oxygenGridRefUID;
		
		public SerializableVector3 statusTagPosition;
		public float remainingTimeToConstruct;
		public float remainingTimeToRepair;
		public SnapPoint.SavableData[] snapPoints;
		public string snappedHabitatUID;
		public string snappedPOIUID;
		public bool uvLit;
		public bool hullDamage;
		public string[] additionalTunnelPieces;
		public int priority;
	}

    /// <summary>
    /// Converts every reference list to unique ids and copies the scalar state. Role data is saved
    /// in list order so LoadData can match it by index.
    /// </summary>
    public object SaveData() {
	    List<string> tunnelUIDs = new List<string>();
	    for(int i = 0; i < connectedTunnels.Count; i++) {
		    if(connectedTunnels[i] == null) {
			    Debug.LogError("Tried to save null building into connected tunnels lists, this is likely a deleted tunnel that has not been removed from this list. " + objectName + ". " + connectedTunnels[i].buildingModule.objectName);
			    continue;
		    }
		    tunnelUIDs.Add(connectedTunnels[i].buildingModule.savableEntity.uniqueID);
	    }
	    
	    List<string> adjacentBuildingUIDs = new List<string>();
	    for(int i = 0; i < connectedAdjacentBuildings.Count; i++) {
		    adjacentBuildingUIDs.Add(connectedAdjacentBuildings[i].savableEntity.uniqueID);
	    }

	    List<string> powerlineUIDs = new List<string>();
	    for(int i = 0; i < allPowerlines.Count; i++) {
		    powerlineUIDs.Add(allPowerlines[i].buildingModule.savableEntity.uniqueID);
	    }
	    
	    List<string> constructionUnitUIDs = new List<string>();
	    for(int i = 0; i < constructionUnits.Count; i++) {
		    constructionUnitUIDs.Add(constructionUnits[i].savableEntity.uniqueID);
	    }

	    List<string> repairUnitUIDs = new List<string>();
	    for(int i = 0; i < repairUnits.Count; i++) {
		    repairUnitUIDs.Add(repairUnits[i].savableEntity.uniqueID);
	    }
	    
	    List<string> gatheringUnitUIDs = new List<string>();
	    for(int i = 0; i < resourceGatheringUnits.Count; i++) {
		    gatheringUnitUIDs.Add(resourceGatheringUnits[i].savableEntity.uniqueID);
	    }
	    
	    List<object> roleData = new List<object>();
	    for(int i = 0; i < buildingRoles.Count; i++) {
		    roleData.Add(buildingRoles[i].SaveData());
	    }
	    
	    List<object> secondaryRoleData = new List<object>();
	    for(int i = 0; i < secondaryBuildingRoles.Count; i++) {
		    secondaryRoleData.Add(secondaryBuildingRoles[i].SaveData());
	    }

	    string powerGridID = "-1";
	    if(powerGridRef != null) {
		    powerGridID = powerGridRef.powerGridUID;
	    }
	    
	    string oxGridID = "-1";
	    if(oxygenGridRef != null) {
		    oxGridID = oxygenGridRef.OxygenGridUID;
	    }
	    
	    SnapPoint.SavableData[] spData = new SnapPoint.SavableData[snapPoints.Length];
	    for(int i = 0; i < snapPoints.Length; i++) {
		    spData[i] = snapPoints[i];
	    }
		
	    string _snappedHabitatUID = snappedHabitat ? snappedHabitat.savableEntity.uniqueID : "-1";
	    
	    string _snappedPOIUID = snappedPointOfInterest ? snappedPointOfInterest.savableEntity.uniqueID : "-1";

	    // Slots for null pieces, or for pieces without a SavableEntity, stay null, so indices
	    // still line up with the list.
	    string[] additionalTunnelStrings = new string[additionalTunnelPieces.Count];

	    for(int i = 0; i < additionalTunnelStrings.Length; i++) {
		    if(additionalTunnelPieces[i] == null) {
			    Debug.LogError("Save Error: Tried to save with null elements in additionaTunnelPieces. StackTraxce: " + Environment.StackTrace);
			    continue;
		    }
		    SavableEntity se = additionalTunnelPieces[i].GetComponent<SavableEntity>();
		    if(se != null) {
			    additionalTunnelStrings[i] = se.uniqueID;
		    }
	    }
	    
	    // Values are read through properties where those exist, so requiredPower here includes its
	    // upgrade multiplier.
	    return new SaveEntityData {
		    builtOrderID = builtOrderID,
		    serializedTransform = new SerializedTransform (transform),
		    buildingAssetsTransform = new SerializedTransform (buildingAssets.transform),
		    currentState = currentBuildingIntegrityState, 
			buildingStage = BuildingStage,
		    buildingRequiresConstruction = buildingRequiresConstruction,
			originalMaterialChanged = originalMaterialChanged,
		    lit = Lit,
		    TimeInDarkness = TimeInDarkness,
		    isConnectedOxygenGenerator = isConnectedOxygenGenerator,
		    hasTunnelConnected = hasTunnelConnected,
		    totalConnectedBuildings = totalConnectedBuildings, 
			buildingIntegrity = BuildingIntegrity,
		    currentFadeAmount = currentFadeAmount,
		    currentTargetFadeAmount = currentTargetFadeAmount,
		    buildingConstructionFillAmount = buildingConstructionShaderFillAmount,
		    constructionUnitsUIDs = constructionUnitUIDs,
		    repairUnitsUIDs = repairUnitUIDs,
		    resourceGatheringUnitsUIDs = gatheringUnitUIDs,
		    currentOxygen = CurrentOxygen,
		    oxygenSupplyFloat = oxygenSupplyFloat,
		    requiredOxygen = requiredOxygen,
		    currentPower = CurrentPower,
			requiredPower = RequiredPower,
		    buildingSkillScore = buildingEfficiencyScore,
		    connectedTunnelModuleUIDs = tunnelUIDs,
		    connectedAdjacentBuildingUIDs = adjacentBuildingUIDs,
		    _tunnelConnections = tunnelConnections,
		    allPowerLinesUIDs = powerlineUIDs,
		    isManuallyPoweredDown = buildingManuallyPoweredDown,
		    isActivityToggle = BuildingActivityToggle,
		    hasRecreationBuildingInRange = recreationBuildingInRange,
		    exteriorMeshPaths = exteriorMeshPath,
		    interiorMeshPath = interiorMeshPath,
		    navMeshPath = navMeshPath,
		    isFullyFunctional = fullyFunctional,
		    buildingRoleData = roleData,
		    secondaryBuildingRoleData = secondaryRoleData,
		    powerGridRefUID = powerGridID,
		    oxygenGridRefUID = oxGridID,
		    statusTagPosition = buildingStatusTagPosition,
		    remainingTimeToConstruct = RemainingTimeToConstruct,
		    remainingTimeToRepair = RemainingTimeToRepair,
		    snapPoints = spData,
		    snappedHabitatUID = _snappedHabitatUID,
		    snappedPOIUID = _snappedPOIUID,
		    uvLit = litByUV,
		    priority = userPriority,
		    hullDamage = alwaysDegradeIntegrity,
		    additionalTunnelPieces = additionalTunnelStrings
	    };
    }
    
    /// <summary>
    /// Rebuilds a building from SaveEntityData in a fixed order. Moddable values and materials come
    /// first, then transform and stage. Next, scalar state is restored through setters that refresh
    /// tags, and integrity is replayed with the state held at Load. After that come references
    /// resolved by unique id, manager registration, activity, mod models, role data, grids, biome
    /// effects and tags, and finally the shader properties.
    /// </summary>
    public void LoadData(Object loadData) {
	    SaveEntityData saveData = (SaveEntityData)loadData;
	    
	    // Runs first so the base oxygen and power values, and the upgrade cache behind them, are
	    // in place before the power division further down.
	    SyncModdableValues(moddableValues);
	    
	    if(childBuildingPrefab != null) {
		    if(buildingType == BuildingTypesEnum.DestroyedCentralHub) {
			    childBuildingPrefab.ResetBuildingMaterialsDestroyedLab();
		    } else if(buildingType == BuildingTypesEnum.DefensiveTower || buildingType == BuildingTypesEnum.DestroyedCentralHub || buildingType == BuildingTypesEnum.MunitionsFactory) {
			    SetAllMaterialsOnBuildingExteriorMeshArray(childBuildingPrefab.exteriorMeshes[0].materials[0]);
		    } else {
			    SetAllMaterialsOnBuildingExteriorMeshArray(SceneReferenceController.SR.objectPlacement.metalMaterial);
			    
		    }
		    if(buildingType == BuildingTypesEnum.ConnectingTunnel) {
			    SetAllLayersOnBuildingExteriorMeshArray(ClickableObject.HIGHLIGHT_OFF_TUNNEL_VISIBLE_LAYER);
		    } else {
			    SetAllLayersOnBuildingExteriorMeshArray(ClickableObject.HIGHLIGHT_OFF_BUILDING_VISIBLE_MESH_LAYER);
		    }

		    childBuildingPrefab.SetBuildingOriginalMaterials();
		    
		    if(childBuildingPrefab.animationController) {
			    // A random start time spreads the constructed animation across loaded buildings.
			    childBuildingPrefab.animationController.PlayAnim("Constructed", -1, Random.Range(0f, 1f));
		    }
	    }

	    builtOrderID = saveData.builtOrderID;
	    
	    BTBUtilities.DeserializeTransform(transform, saveData.serializedTransform);

		// Connecting tunnels keep their assets transform as spawned; only other buildings restore
		// it.
		if(buildingType != BuildingTypesEnum.ConnectingTunnel) {
			BTBUtilities.DeserializeTransform(buildingAssets.transform, saveData.buildingAssetsTransform);
		} 

		// Setting the stage replays its tag and completion side effects, including
		// OnConstructionComplete on each component for finished buildings. An unfinished building
		// then goes through SetConstruction.
		BuildingStage = saveData.buildingStage;
		
		if(BuildingStage != BuildingConstructionStage.ConstructionComplete) {
			SetConstruction();
		}
		
		buildingRequiresConstruction = saveData.buildingRequiresConstruction;
		originalMaterialChanged = saveData.originalMaterialChanged;
	    
	    Lit = saveData.lit;
	    TimeInDarkness = saveData.TimeInDarkness;
	    
	    // Restored before oxygen and power, so their setters skip the shortfall tags for a
	    // building the player powered down.
	    buildingManuallyPoweredDown = saveData.isManuallyPoweredDown;

	    isConnectedOxygenGenerator = saveData.isConnectedOxygenGenerator;

	    hasTunnelConnected = saveData.hasTunnelConnected;
	    totalConnectedBuildings = saveData.totalConnectedBuildings;

	    currentFadeAmount = saveData.currentFadeAmount;
	    currentTargetFadeAmount = saveData.currentTargetFadeAmount;
	    
	    buildingConstructionShaderFillAmount = saveData.buildingConstructionFillAmount;
	    
	    // These setters refresh tags and run the functional and crew checks using only the values
	    // restored so far.
	    CurrentOxygen = saveData.currentOxygen;
	    oxygenSupplyFloat = saveData.oxygenSupplyFloat;
	    CurrentPower = saveData.currentPower;
	    buildingEfficiencyScore = saveData.buildingSkillScore;

	    tunnelConnections = saveData._tunnelConnections;
	    buildingStatusTagPosition = saveData.statusTagPosition;

	    RemainingTimeToRepair = saveData.remainingTimeToRepair;
	    RemainingTimeToConstruct = saveData.remainingTimeToConstruct;

	    litByUV = saveData.uvLit;
	    
	    // A saveVersion below 2 ignores the saved priority and uses 1.
	    userPriority = Game.current.saveVersion < 2 ? 1 : saveData.priority;

	    // Holding Load while the saved integrity is replayed lets the setter rebuild the damage
	    // particles and tags. The saved state is written straight afterwards.
	    currentBuildingIntegrityState = BuildingIntegrityState.Load;
	    BuildingIntegrity = saveData.buildingIntegrity;
	    currentBuildingIntegrityState = saveData.currentState;

	    alwaysDegradeIntegrity = saveData.hullDamage;

	    // A missing snap point array loads as an empty one.
	    int spDataCount = saveData.snapPoints != null ? saveData.snapPoints.Length : 0;
	    snapPoints = new SnapPoint.SavableData[spDataCount];
	    for(int i = 0; i < snapPoints.Length; i++) {
		    snapPoints[i] = saveData.snapPoints[i];
	    }
	    
	    // Units that no longer resolve are skipped. Found units are linked both ways, with the
	    // unit's construction target pointing back to this building.
	    for(int i = 0; i < saveData.constructionUnitsUIDs.Count; i++) {
		    ControllableUnit cu = SceneReferenceController.SR.prefabManager.GetControllableUnit(saveData.constructionUnitsUIDs[i]);
		    if(!cu) continue;
		    AssignUnitToConstruction(cu);
		    cu.constructionFunctions.constructionTarget = this;
	    }
	    
	    for(int i = 0; i < saveData.repairUnitsUIDs.Count; i++) {
		    ControllableUnit cu = SceneReferenceController.SR.prefabManager.GetControllableUnit(saveData.repairUnitsUIDs[i]);
		    if(!cu) continue;
		    AssignUnitToRepair(cu);
		    cu.constructionFunctions.repairTarget = this;
	    }
	    
	    for (int i = 0; i < saveData.resourceGatheringUnitsUIDs.Count; i++) {
		    ControllableUnit gu = SceneReferenceController.SR.prefabManager.GetControllableUnit(saveData.resourceGatheringUnitsUIDs[i]);
		    if(!gu) continue;
		    resourceGatheringUnits.Add(gu);
	    }
	    
	    // The saved ids belong to the tunnels' building modules, so each is mapped back to its
	    // tunnel module. A missing one is logged and skipped.
	    for(int i = 0; i < saveData.connectedTunnelModuleUIDs.Count; i++) {
		    BuildingModule cm = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveData.connectedTunnelModuleUIDs[i]);
		    if(cm) {
				connectedTunnels.Add(cm.tunnelModule);
		    } else {
			    Debug.LogError("Missing Building Module Save Entity. ID: " + saveData.connectedTunnelModuleUIDs[i] + ".  Building Name: " + name);
		    }
	    }
	    
	    for(int i = 0; i < saveData.connectedAdjacentBuildingUIDs.Count; i++) {
		    BuildingModule adj = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveData.connectedAdjacentBuildingUIDs[i]);
		    if(!adj) continue;
		    AddConnectedAdjacentBuilding(adj);
	    }

	    for(int i = 0; i < saveData.allPowerLinesUIDs.Count; i++) {
		    BuildingModule pl = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveData.allPowerLinesUIDs[i]);
		    if(!pl) continue;
		    allPowerlines.Add(pl.powerLineModule);
	    }
	    
	    // Connecting-tunnel objects join the building list only if they carry a tunnel module.
	    if(buildingType != BuildingTypesEnum.ConnectingTunnel || tunnelModule != null) {
		    SceneReferenceController.SR.buildingManager.buildingModules.Add(this);
	    }

	    if(buildingType == BuildingTypesEnum.CentralHub) {
		    SceneReferenceController.SR.buildingManager.centralHubModule = this;
	    }

	    if(buildingType == BuildingTypesEnum.DestroyedCentralHub) {
		    SceneReferenceController.SR.buildingManager.destroyedLab = this;
	    }
	    
	    objectPlacement = SceneReferenceController.SR.objectPlacement;
	    
	    // Runs after objectPlacement is set and gives the hub its full supply, as
	    // BuildingSpawnStart does.
	    if(buildingType == BuildingTypesEnum.CentralHub) {
		    SceneReferenceController.SR.buildingManager.centralHubModule = this;
		    CurrentPower = RequiredPower;
		    CurrentOxygen = RequiredOxygen;
	    }

	    
	    if(tunnelModule != null) {
		    SceneReferenceController.SR.buildingManager.tunnels.Add(tunnelModule);
	    }
	    
	    if(buildingFootprintAreaObj && tunnelConnectionModule == null)
		    buildingFootprintAreaObj.SetActive(false);
	    
	    if(requiresOxygen) {
		    SceneReferenceController.SR.oxygenManager.allBuildingModules.Add(this);
	    }
	    // A saved value of zero or less keeps the moddable base.
	    if(saveData.requiredOxygen > 0) {
		    requiredOxygen = saveData.requiredOxygen;
	    }
	    if(saveData.requiredPower > 0) {
		    requiredPower = 1; // the save holds RequiredPower, with its upgrade's multiplier: take that back off
		    requiredPower = saveData.requiredPower / RequiredPower;
	    }

	    if(powerLineModule) {
		    SceneReferenceController.SR.powerManager.powerLineBuildingModules.Add(this);
	    }
	    
	    if(productionModule) {
		    SceneReferenceController.SR.productionManager.productionModules.Add(this);
	    }
	    
	    if(recreationalModule) {
		    recreationalModule.SetAOEObjectScale();
	    }
	    
	    // Replayed after registration. A building at zero integrity stays off because the setter
	    // refuses to switch it on.
	    BuildingActivityToggle = saveData.isActivityToggle;
	    
	    // Mod models are loaded again only when an exterior path was saved. The interior and nav
	    // paths are then tried, and each is skipped if empty.
	    if(saveData.exteriorMeshPaths != null && saveData.exteriorMeshPaths.Length > 0) {
		    BuildingExteriorMeshChange(saveData.exteriorMeshPaths);
		    BuildingInteriorMeshChange(saveData.interiorMeshPath);
		    BuildingNavMeshChange(saveData.navMeshPath);
	    }
	    
	    fullyFunctional = saveData.isFullyFunctional;
	    
	    for(int i = 0; i < buildingRoles.Count; i++) {
		    // Roles beyond the saved count keep their defaults. Secondary roles stop at the first
		    // missing entry, and a save with no secondary data leaves them untouched.
		    if(i >= saveData.buildingRoleData.Count) { continue; }
		    buildingRoles[i].LoadData(saveData.buildingRoleData[i]);
	    }

	    if(saveData.secondaryBuildingRoleData != null) {
		    for(int i = 0; i < secondaryBuildingRoles.Count; i++) {
			    if(i >= saveData.secondaryBuildingRoleData.Count) { break; }
			    secondaryBuildingRoles[i].LoadData(saveData.secondaryBuildingRoleData[i]);
		    }
	    }

	    // Grids are matched by id. With no match, including "-1", the reference already set stays.
	    PowerGrid pg = SceneReferenceController.SR.powerGridManager.allPowerGrids.FirstOrDefault(x => x.powerGridUID == saveData.powerGridRefUID);
	    if(pg != null) {
		    powerGridRef = pg;	    
	    }
	    
	    OxygenGrid og = SceneReferenceController.SR.oxygenGridManager.allOxygenGrids.FirstOrDefault(x => x.OxygenGridUID == saveData.oxygenGridRefUID);
	    if(og != null) {
		    oxygenGridRef = og;
	    }
	    
	    // Biome effects use the nearest biome within 200 of the assets' position, a smaller radius
	    // than the 400 used at construction.
	    int nearIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(buildingAssets.transform.position, 200);
	    SceneReferenceController.SR.biomeController.SetBuildingBiomeEffects(this, nearIndex);
	    
	    // Recomputes the tag position from the current meshes, overriding the saved position
	    // whenever a child prefab exists, and refreshes the air-quality tag.
	    SetUpBuildingStatusTags();

	    
	    if(saveData.snappedHabitatUID != null && saveData.snappedHabitatUID != "-1") {
		   snappedHabitat = SceneReferenceController.SR.prefabManager.GetUniqueHabitat(saveData.snappedHabitatUID);
	    }
	    
	    if(saveData.snappedPOIUID != null && saveData.snappedPOIUID != "-1") {
		   snappedPointOfInterest = SceneReferenceController.SR.prefabManager.GetUniquePointOfInterest(saveData.snappedPOIUID);
	    }

	    if(saveData.additionalTunnelPieces != null) {
		    for(int i = 0; i < saveData.additionalTunnelPieces.Length; i++) {
			    if(SceneReferenceController.SR.prefabManager.GetUniqueGameObject(saveData.additionalTunnelPieces[i]) == null) continue;
			    additionalTunnelPieces.Add(SceneReferenceController.SR.prefabManager.GetUniqueGameObject(saveData.additionalTunnelPieces[i]));
		    }
	    }

	    SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyIsLit, Lit);
	    SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyUnderThreat, underAttackFromThreat);
	    SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(this, MaterialPropertyIsFunctional, fullyFunctional);
    }

    #endregion

	public object GetModProperties() {
		return moddableValues;
	}

	[Serializable]
	public struct ModdableValues {
		public bool stackable;
		public BuildingCategoryEnum buildingCategory;
		public bool requiresCrew;
		public bool requiresOxygen;
		public float requiredOxygen;
		public bool requiresPower;
		public float requiredPower;
		public bool canConnectTunnels;
		public CrewSpecialistType buildingRequiredSpecialistType;
	}

	/// <summary>
	/// Loads the model through the mod loader under the exterior parent and hides the old exterior
	/// meshes. Every Renderer in the new model becomes an exterior mesh, so later material, layer
	/// and highlight code acts on the new model. The path is kept for saving, and a null or empty
	/// path does nothing.
	/// </summary>
	public void BuildingExteriorMeshChange(string path) {
		if(string.IsNullOrEmpty(path)) return;
		exteriorMeshPath = path;
		GameObject model = SceneReferenceController.SR.modLoader.LoadModel(path);
		model.transform.SetParent(childBuildingPrefab.exteriorParent.transform, false);
		for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++) {
			childBuildingPrefab.exteriorMeshes[i].gameObject.SetActive(false);
		}
		childBuildingPrefab.exteriorMeshes = model.GetComponentsInChildren<Renderer>();
	}

	/// <summary>
	/// Adds the model under the interior without hiding what is already there.
	/// </summary>
	public void BuildingInteriorMeshChange(string path) {
		if(string.IsNullOrEmpty(path)) return;
		interiorMeshPath = path;
		GameObject model = SceneReferenceController.SR.modLoader.LoadModel(path);
		model.transform.SetParent(childBuildingPrefab.buildingInterior.transform, false);
	}

	/// <summary>
	/// The first MeshFilter found in the new model becomes the navigation mesh filter.
	/// </summary>
	public void BuildingNavMeshChange(string path) {
		if(string.IsNullOrEmpty(path)) return;
		navMeshPath = path;
		GameObject model = SceneReferenceController.SR.modLoader.LoadModel(path);
		model.transform.SetParent(childBuildingPrefab.navParent.transform, false);
		childBuildingPrefab.navMeshFilter = model.GetComponentInChildren<MeshFilter>();
	}
	
	/// <summary>
	/// Casts the boxed value, so an argument that is not a ModdableValues throws
	/// InvalidCastException. Oxygen and power go through their property setters, which store the
	/// base without any multiplier.
	/// </summary>
	public void SyncModdableValues(object values) {
		ModdableValues v = (ModdableValues)values;
		moddableValues = v;
		buildingCategory = v.buildingCategory;
		requiresCrew = v.requiresCrew;
		requiresOxygen = v.requiresOxygen;
		RequiredOxygen = v.requiredOxygen;
		requiresPower = v.requiresPower;
		RequiredPower = v.requiredPower;
		canConnectTunnels = v.canConnectTunnels;
		buildingRequiredSpecialistType = v.buildingRequiredSpecialistType;
	}

	/// <summary>
	/// Each field that differs is logged with the building type and overwritten from the moddable
	/// values. Oxygen and power are compared through their upgraded readings.
	/// </summary>
	public void SetModdableValuesVariable() {
		if(moddableValues.requiredOxygen != RequiredOxygen) {
			Debug.Log($"Oxygen value mismatch: MV: {moddableValues.requiredOxygen}, BM: {RequiredOxygen}. " + buildingType);
			RequiredOxygen = moddableValues.requiredOxygen;
		}

		if(moddableValues.requiredPower != RequiredPower) {
			Debug.Log($"Power value mismatch: MV: {moddableValues.requiredPower}, BM: {RequiredPower}. " + buildingType);
			RequiredPower = moddableValues.requiredPower;
		}

		if(moddableValues.requiresCrew != requiresCrew) {
			Debug.Log($"Requires crew value mismatch: " + buildingType);
			requiresCrew = moddableValues.requiresCrew;
		}

		if(moddableValues.requiresOxygen != requiresOxygen) {
			Debug.Log("Requires oxygen value mismatch: " + buildingType);
			requiresOxygen = moddableValues.requiresOxygen;
		}
		
		if(moddableValues.requiresPower != requiresPower) {
			Debug.Log("Requires power value mismatch: " + buildingType);
			requiresPower = moddableValues.requiresPower;
		}
		
		if(moddableValues.canConnectTunnels != canConnectTunnels) {
			Debug.Log("Tunnel value mismatch: " + buildingType);
			canConnectTunnels = moddableValues.canConnectTunnels;
		}
	}

	public void OnPrePlacement() {
	}

	public void OnCancelPrePlacement() {
	}

	/// <summary>
	/// Buildings that skip construction play their constructed animation at once. Power lines and
	/// tunnels are not marked ready to save here.
	/// </summary>
	public void OnPlacementComplete() {
		if(!buildingRequiresConstruction && childBuildingPrefab && childBuildingPrefab.animationController)
			childBuildingPrefab.animationController.PlayAnim("Constructed");

		OnBuildingPlaced();

		if(buildingType != BuildingTypesEnum.PowerLine && buildingType != BuildingTypesEnum.ConnectingTunnel) {
			savableEntity.isReadyToSave = true;
		}
	}
    
	/// <summary>
	/// Exterior meshes become static shadow casters and animated meshes do not, then the nearest
	/// light rebuilds its shadow map. The building is switched on silently. The on/off button is
	/// hidden only for an attachment that cannot be disabled.
	/// </summary>
	public void OnConstructionComplete() {
		if(childBuildingPrefab != null) {
			for(int i = 0; i < childBuildingPrefab.exteriorMeshes.Length; i++)
			{
				childBuildingPrefab.exteriorMeshes[i].staticShadowCaster = true;
			}
			for(int i = 0; i < childBuildingPrefab.animatedMeshes.Length; i++)
			{
				childBuildingPrefab.animatedMeshes[i].staticShadowCaster = false;
			}

			LightModule lM = SceneReferenceController.SR.areaLightManager.FindNearestLight(transform.position);
			if(lM != null) {
				lM.UpdateShadowMap();
			}
		}
		
		ToggleActivity(true, false);

		if(attachmentModuleBuilding == null || attachmentModuleBuilding.canBeDisabled) {
			showBuildingActivityToggle = true;
		} else {
			showBuildingActivityToggle = false;
		}

		SceneReferenceController.SR.buildingManager.UpdatePowerOxygenSystems();
	}

	/// <summary>
	/// Sets attackable after yielding attackableBufferTime.
	/// </summary>
	private IEnumerator AttackableBuffer() {
		yield return attackableBufferTime;
		attackable = true;
	}
	
	/// <summary>
	/// Animator hash of the On parameter, computed once per instance.
	/// </summary>
	private int onHash = Animator.StringToHash("On");
	
    public int OnHash
    {
        get
        {
            return onHash;
        }
    }
    
    /// <summary>
    /// Reached through FunctionComponents from the FullyFunctional setter. It sets the On animator
    /// bool and forwards the call to the attachment.
    /// </summary>
    public void OnFunctional() {
	    if(childBuildingPrefab != null && childBuildingPrefab.animationController != null) {
		    childBuildingPrefab.animationController.SetBoolParam(onHash, true);
	    }
	    
	    // apply power/oxygen/etc
	    if(attachmentModuleBuilding != null) {
		    attachmentModuleBuilding.OnFunctional();
	    }
    }

    /// <summary>
    /// Also called directly by ToggleActivity when switching off, so the animation stops without
    /// waiting for the functional check.
    /// </summary>
    public void OnNonFunctional() {
	    if(childBuildingPrefab != null && childBuildingPrefab.animationController != null) {
		    childBuildingPrefab.animationController.SetBoolParam(onHash, false);
	    }
	    
	    //remove power, etc
	    if(attachmentModuleBuilding != null) {
		    attachmentModuleBuilding.OnNonFunctional();
	    }
    }

    public void OnNoEnergy() {
	    return;
    }

    public void OnNoOxygen() {
	    return;
    }

    public void OnManualPowerToggle(bool toggle) {
	    return;
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule) {
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule) {
    }

    void IBuildingFunctions.OnDeselect() {
    }

    public void OnSelect() {
    }

    /// <summary>
    /// Always reports valid, with an empty message.
    /// </summary>
    public ValidityResponse OnValidityCheck() {
	    return new ValidityResponse(true, "");
    }

    [Header("Tutorial ID")]
    public int tutorialId = -1;
}
