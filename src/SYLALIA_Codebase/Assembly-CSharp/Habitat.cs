/*
 * Represents an animal habitat: a clickable object holding one Habitant whose population drains
 * while captured and refills while stabilised. Tick passes frame time to the habitant's timer,
 * which moves captureCounter, changes Population and recomputes the status that the panel text and
 * alerts read. Stabiliser and restorer modules register with the habitant to switch it between
 * draining and refilling. A habitat is filled from a biome distribution, filled from an animal
 * definition, or rebuilt in LoadData; the last two paths also add it to the global habitat list
 * and parent it under the resource transform. Sonar tagging, lighting and selection decide whether
 * the player can see and pick it.
 */
using System;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using SYLALIAUnityEvents;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class Habitat : ClickableObject, ISaveable
{
	[Serializable]
	public class Habitant
	{
		public enum PopulationStatus
		{
			Idle,
			Stabilized,
			Depleting,
			Depleted
		}

		public Habitat parentHabitat;

		public AnimalDefinition AnimalDefinition;

		/// <summary>
		/// Carried through save and load as habitantReplenishCounter.
		/// </summary>
		public int counter;

		[Header("Population Variables")]
		public int maxPopulation;

		[SerializeField]
		private int population;

		[NonSerialized]
		public float captureTime;

		[NonSerialized]
		public float captureCounter;

		/// <summary>
		/// Depletion runs at 0.3 of real time: with captureTime 10, one animal is harvested every
		/// 10 / 0.3 ≈ 33.3 seconds.
		/// </summary>
		private const float CaptureTimeMulti = 0.3f;

		/// <summary>
		/// Sets count a module registered twice only once, and a single remaining stabiliser keeps
		/// the habitant stabilised.
		/// </summary>
		private HashSet<StabiliserModule> populationStabilisers = new HashSet<StabiliserModule>();

		private HashSet<RestoratorModule> populationRestorators = new HashSet<RestoratorModule>();

		private bool inUse;

		private float populationPercent;

		[FormerlySerializedAs("populationStabilised")]
		[SerializeField]
		private bool populationPermanentlyStabilised;

		private PopulationStatus _currentPopulationStatus = PopulationStatus.Idle;

		public event EventHandler<PopulationStatus> OnPopulationStatusChanged;

		public event EventHandler<int> OnPopulationChanged;

		public bool InUse
		{
			get
			{
				return inUse;
			}
			set
			{
				// Only a real change recomputes the status, so assigning the same value again
				// fires no event.
				if (inUse != value)
				{
					inUse = value;
					UpdatePopulationStatus();
				}
			}
		}

		public int Population
		{
			get
			{
				return population;
			}
			set
			{
				// Clamps upward only; values below zero pass through, and the status then reads
				// Depleted.
				if (value > maxPopulation)
				{
					value = maxPopulation;
				}
				// Equal values return early with no percent update and no events, so a new
				// Habitant built with pop 0 keeps percent 0 and status Idle until something else
				// updates them.
				if (population != value)
				{
					population = value;
					// The percent is refreshed before the event fires, so listeners read the new
					// value.
					UpdatePopulationPercent();
					this.OnPopulationChanged?.Invoke(this, population);
					UpdatePopulationStatus();
				}
			}
		}

		private void UpdatePopulationPercent()
		{
			// num is the part of the current capture cycle still to run, and subtracting it from
			// the count gives a smooth bar: population 5 of 10 with the counter at half of
			// captureTime gives (5 - 0.5) / 10 = 0.45, shown as 45%.
			float num = 1f - captureCounter / captureTime;
			populationPercent = Mathf.Clamp01((population - num) / maxPopulation);
		}

		public float PopulationPercent
		{
			get
			{
				return populationPercent;
			}
			set
			{
				populationPercent = value;
			}
		}

		/// <summary>
		/// Floors the value, so 0.999 shows as 99%.
		/// </summary>
		public string PopulationPercentString => $"{Mathf.FloorToInt(populationPercent * 100f)}%";

		public bool IsDepleted()
		{
			return CurrentPopulationStatus == PopulationStatus.Depleted;
		}

		public PopulationStatus CurrentPopulationStatus
		{
			get
			{
				return _currentPopulationStatus;
			}
			set
			{
				if (_currentPopulationStatus != value)
				{
					_currentPopulationStatus = value;
					this.OnPopulationStatusChanged?.Invoke(this, CurrentPopulationStatus);
				}
			}
		}

		/// <summary>
		/// Checks in priority order: stabilised wins even at zero population, then an empty
		/// habitant is Depleted, then one in use is Depleting, otherwise Idle.
		/// </summary>
		private void UpdatePopulationStatus()
		{
			if (IsStabilised)
			{
				CurrentPopulationStatus = PopulationStatus.Stabilized;
			}
			else if (Population <= 0)
			{
				CurrentPopulationStatus = PopulationStatus.Depleted;
			}
			else if (InUse)
			{
				CurrentPopulationStatus = PopulationStatus.Depleting;
			}
			else
			{
				CurrentPopulationStatus = PopulationStatus.Idle;
			}
		}

		public int AnimalsGenerated
		{
			get
			{
				// Returns 2 while any restorer is registered, otherwise 1.
				if (!IsRestoring)
				{
					return 1;
				}
				return 2;
			}
		}

		public bool IsStabilised
		{
			get
			{
				// Abundant animals always count as stabilised, so they never deplete.
				if (AnimalDefinition.animalRarity == AnimalRarity.Abundant)
				{
					return true;
				}
				if (populationStabilisers == null)
				{
					return false;
				}
				// Without the permanent flag, stabilisation lasts only while at least one
				// stabiliser module is registered.
				if (!populationPermanentlyStabilised)
				{
					return populationStabilisers.Count > 0;
				}
				return true;
			}
		}

		public bool IsRestoring
		{
			get
			{
				if (populationRestorators == null)
				{
					return false;
				}
				return populationRestorators.Count > 0;
			}
		}

		public Habitant(int ID, int pop, int maxPop)
		{
			// The definition is looked up through the scene reference controller, which must exist
			// before construction.
			AnimalDefinition = SceneReferenceController.SR.wildlifeManager.wildlifeSCManager.GetAnimalDefinition(ID);
			captureTime = AnimalDefinition.captureTime;
			captureCounter = captureTime;
			maxPopulation = maxPop;
			// captureTime and maxPopulation are set first, because the Population setter clamps to
			// maxPopulation and divides by both when it computes the percent.
			Population = pop;
		}

		public Habitant(int ID, int pop, int maxPop, int _counter, float captureTimer)
			: this(ID, pop, maxPop)
		{
			counter = _counter;
			// The chained constructor runs first; this then replaces the full counter with the
			// saved one, and the percent is not recomputed until the next tick.
			captureCounter = captureTimer;
		}

		public void RegisterPopulationStabiliser(StabiliserModule stabiliser)
		{
			populationStabilisers.Add(stabiliser);
			// The status is recomputed so that a new stabiliser shows Stabilized at once.
			UpdatePopulationStatus();
		}

		public void RemovePopulationStabiliser(StabiliserModule stabiliser)
		{
			if (populationStabilisers.Contains(stabiliser))
			{
				populationStabilisers.Remove(stabiliser);
			}
			UpdatePopulationStatus();
		}

		public void RegisterPopulationRestorer(RestoratorModule restorator)
		{
			// Restorers leave the status alone; they only affect AnimalsGenerated and
			// HarvestHabitant.
			populationRestorators.Add(restorator);
		}

		public void RemovePopulationRestorer(RestoratorModule restorator)
		{
			if (populationRestorators.Contains(restorator))
			{
				populationRestorators.Remove(restorator);
			}
		}

		public void TickDepletionTimer(float deltaTime)
		{
			// A habitant that is neither stabilised nor populated does nothing, so a depleted one
			// stays as it is.
			if (IsStabilised || Population > 0)
			{
				// Refills when stabilised and either below 20 percent or not in use; a stabilised
				// habitant in use at 20 percent or more matches neither branch and holds still.
				// Example: captureTime 5, counter 4.9 and deltaTime 0.2 give 5.1 > 5, so one
				// animal is added and the counter resets to 0. At max population the counter is
				// pinned at captureTime instead.
				if (IsStabilised && (populationPercent < 0.2f || !InUse))
				{
					captureCounter += deltaTime;
					if (captureCounter > captureTime)
					{
						if (Population < maxPopulation)
						{
							captureCounter = 0f;
							Population++;
						}
						else
						{
							captureCounter = captureTime;
						}
					}
					UpdatePopulationPercent();
					UpdatePopulationStatus();
				}
				else if (InUse && !IsStabilised)
				{
					captureCounter -= deltaTime * CaptureTimeMulti;
					// When the countdown reaches zero, one animal is harvested and the cycle
					// restarts from the full captureTime.
					if (captureCounter <= 0f)
					{
						HarvestHabitant();
						captureCounter = captureTime;
					}
					UpdatePopulationPercent();
					UpdatePopulationStatus();
				}
			}
		}

		public void HarvestHabitant()
		{
			// Population falls unless the habitant is both restoring and stabilised, so a
			// restoring habitant that is not stabilised still loses animals.
			if (!IsRestoring || !IsStabilised)
			{
				Population--;
				// Checked after the decrement, so the alert fires once one animal or fewer is
				// left, and never for stabilised habitants.
				if (!IsStabilised && Population <= 1)
				{
					SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(parentHabitat, OutcomePanels.Habitat);
				}
			}
		}
	}

	[Serializable]
	public struct SavableEntityData
	{
		public SerializedTransform transform;

		public int animalID;

		public int animalPopulation;

		public int animalMaxPopulation;

		public int habitantReplenishCounter;

		public float captureTimer;

		public int[] animalIDs;

		public int[] animalPopulations;

		public int[] animalMaxPopulations;

		public int[] habitantReplenishCounters;

		public bool trackedBySonarTower;

		public bool discovered;

		public int biomeIndex;

		public bool isTaggedBySonarTower;

		public bool hasSnappedBuilding;

		public string snappedBuildingModuleUID;
	}

	public UnityAction habitatDiscoveredAction;

	public bool customVisuals;

	public Habitant habitant;

	[Header("Habitat Lens")]
	public List<GameObject> habitatLensGameObject;

	public List<MeshRenderer> habitatLensRenderer;

	public List<Renderer> visualObject;

	[Header("Mesh & Materials")]
	public List<MeshFilter> mainMesh;

	public List<MeshFilter> lensMesh;

	public Material defaultMat;

	public Material highlightMat;

	public Material depletedMat;

	[Header("Snapped Building Module")]
	public BuildingModule snappedBuildingModule;

	private bool discovered;

	public bool trapPlacementTriggersThreat;

	[HideInInspector]
	public float distanceToSonarTower = float.PositiveInfinity;

	[HideInInspector]
	public int rarityTagIndex;

	[Header("Save Load")]
	public SavableEntity savableEntity;

	public int biomeIndex;

	public bool Discovered
	{
		get
		{
			return discovered;
		}
		set
		{
			// Skips only the case of setting false when the flag is already true; setting true
			// reruns the whole block every time, including the discovered action.
			if (value || !discovered)
			{
				discovered = value;
				habitatDiscoveredAction?.Invoke();
				SetParentHabitat();
				// discovered is already assigned at this point, so TrackHabitat acts here only
				// when value is false, removing the habitat from the scan list and untagging it.
				if (IsTaggedBySonar)
				{
					TrackHabitat(track: false);
				}
				if (habitant != null && habitant.AnimalDefinition != null)
				{
					// Discovery is also passed on to the animal definition.
					habitant.AnimalDefinition.SetDiscovered(value);
				}
			}
		}
	}

	public bool EligibleToBeAddedToSonarList
	{
		get
		{
			// Habitats that are tagged, lit or already in the scan list are excluded.
			if (IsTaggedBySonar || Lit || SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Contains(this))
			{
				return false;
			}
			return true;
		}
	}

	public string GetPopulationStatus()
	{
		// Maps the status to a localization key; the default arm applies only to values outside
		// the four defined states.
		string key = habitant.CurrentPopulationStatus switch
		{
			Habitant.PopulationStatus.Idle => "_PopulationStatusIdle", 
			Habitant.PopulationStatus.Stabilized => "_PopulationStatusStabilized", 
			Habitant.PopulationStatus.Depleting => "_PopulationStatusDepleting", 
			Habitant.PopulationStatus.Depleted => "_PopulationStatusDepleted", 
			_ => "_PopulationStatusHigh", 
		};
		return LocalizationManager.Localize(key);
	}

	public void Tick(float deltaTime)
	{
		habitant.TickDepletionTimer(deltaTime);
	}

	internal override void Awake()
	{
		// The listener is added before base Awake runs and removed in OnDestroy.
		onLit.AddListener(OnHabitatLit);
		base.Awake();
	}

	private void OnDestroy()
	{
		onLit.RemoveListener(OnHabitatLit);
	}

	private void OnHabitatLit(bool toggle)
	{
		// When it turns lit while still in the scan list and at a lit position, the habitat
		// becomes tagged and leaves the list.
		if (toggle && SceneReferenceController.SR.sonarTowerManager != null && SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Contains(this) && SceneReferenceController.SR.areaLightManager.IsLitPosition(base.transform.position, true))
		{
			IsTaggedBySonar = true;
			SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Remove(this);
		}
		// Tags and adds the habitat when it goes dark while tagged, or when it is absent from the
		// scan list at a lit position; the second case also holds right after the block above has
		// removed it.
		if ((!toggle && IsTaggedBySonar) || (SceneReferenceController.SR.sonarTowerManager != null && !SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Contains(this) && SceneReferenceController.SR.areaLightManager.IsLitPosition(base.transform.position, true)))
		{
			IsTaggedBySonar = true;
			SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Add(this);
		}
	}

	public void Start()
	{
		if (habitant == null)
		{
			Debug.LogError("No habitants in Habitat");
			return;
		}
		// Each listed rarity sets a fixed rarityTagIndex; any other rarity keeps the current
		// value.
		switch (habitant.AnimalDefinition.animalRarity)
		{
		case AnimalRarity.Abundant:
			rarityTagIndex = 25;
			break;
		case AnimalRarity.Common:
			rarityTagIndex = 26;
			break;
		case AnimalRarity.Uncommon:
			rarityTagIndex = 27;
			break;
		case AnimalRarity.Rare:
			rarityTagIndex = 28;
			break;
		}
		ValidateSnappedBuildingModules();
	}

	private void ValidateSnappedBuildingModules()
	{
		for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
		{
			BuildingModule buildingModule = SceneReferenceController.SR.buildingManager.buildingModules[i];
			// Matches by saved unique ID rather than by reference; if several modules match, the
			// last one in the list is kept.
			if (buildingModule.snappedHabitat != null && buildingModule.snappedHabitat.savableEntity.uniqueID == savableEntity.uniqueID)
			{
				snappedBuildingModule = buildingModule;
			}
		}
	}

	public override string GetName()
	{
		if (habitant != null && habitant.AnimalDefinition != null)
		{
			// Also stores the key in objectName; it is built from the rarity's enum name, for
			// example _HabitatRare for a Rare habitat.
			return objectName = "_Habitat" + habitant.AnimalDefinition.animalRarity;
		}
		return base.GetName();
	}

	public override void HoverEnter()
	{
		// Unlit habitats get no hover highlight, and a locked selection keeps its material.
		if (Lit && !lockObjectHighlight)
		{
			UpdateHabitatHighlightMaterial();
		}
	}

	public override void HoverExit()
	{
		if (!lockObjectHighlight)
		{
			foreach (Renderer item in visualObject)
			{
				if (!(item == null))
				{
					item.material = defaultMat;
				}
			}
		}
	}

	public override void Select()
	{
		if (Lit)
		{
			base.Select();
			UpdateHabitatHighlightMaterial();
			// Locking the highlight stops hover events from replacing the selection material.
			lockObjectHighlight = true;
			SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectMainPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[2]);
			// The panel refresh delegate captures this habitat, so the open panel keeps showing it
			// until the delegate is replaced.
			SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = delegate
			{
				SceneReferenceController.SR.menuController.menuControllerClickableObject.DisplayHabitatPanel(this);
			};
		}
	}

	public override void Deselect()
	{
		base.Deselect();
		// Drops every subscriber to the discovered action.
		habitatDiscoveredAction = null;
		foreach (Renderer item in visualObject)
		{
			item.material = defaultMat;
		}
		lockObjectHighlight = false;
	}

	public void UpdateHabitatHighlightMaterial()
	{
		// An empty habitat shows depletedMat instead of the highlight; null renderers are skipped.
		if (habitant.Population < 1)
		{
			foreach (Renderer item in visualObject)
			{
				if (!(item == null))
				{
					item.material = depletedMat;
				}
			}
			return;
		}
		foreach (Renderer item2 in visualObject)
		{
			if (!(item2 == null))
			{
				item2.material = highlightMat;
			}
		}
	}

	public void TrackHabitat(bool track)
	{
		// Only undiscovered habitats can be added to or removed from the sonar scan list.
		if (!Discovered)
		{
			if (track)
			{
				SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Add(this);
			}
			else
			{
				SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Remove(this);
			}
			IsTaggedBySonar = track;
		}
	}

	public void PopulateHabitat(Biome newBiome, int index)
	{
		// The habitant and meshes are replaced only when the biome draw succeeds; otherwise the
		// habitat keeps its previous state.
		if (newBiome.GetHabitantFromDistribution(index, out var habitant))
		{
			this.habitant = habitant;
			if (mainMesh.Count > 0)
			{
				// Rarity meshes are indexed by the rarity's enum value minus one.
				mainMesh[0].mesh = SceneReferenceController.SR.terrainGenerator.habitatRarityMeshes[(int)(habitant.AnimalDefinition.animalRarity - 1)];
			}
			if (lensMesh.Count > 0)
			{
				lensMesh[0].mesh = SceneReferenceController.SR.terrainGenerator.habitatRarityMeshes[(int)(habitant.AnimalDefinition.animalRarity - 1)];
			}
		}
	}

	public void PopulateHabitat(AnimalDefinition animalDefinition)
	{
		// Writes the field directly, bypassing the Discovered setter, so no discovered action,
		// sonar untagging or definition update runs.
		discovered = true;
		IsTaggedBySonar = true;
		// Starts at full population, with both current and max taken from populationMax.
		habitant = new Habitant(animalDefinition.animalID, animalDefinition.populationMax, animalDefinition.populationMax);
		if (!customVisuals)
		{
			if (mainMesh.Count > 0)
			{
				mainMesh[0].mesh = SceneReferenceController.SR.terrainGenerator.habitatRarityMeshes[(int)(animalDefinition.animalRarity - 1)];
			}
			if (lensMesh.Count > 0)
			{
				lensMesh[0].mesh = SceneReferenceController.SR.terrainGenerator.habitatRarityMeshes[(int)(animalDefinition.animalRarity - 1)];
			}
		}
		// Has to follow habitant creation, because SetParentHabitat reads the habitant.
		SetParentHabitat();
		base.transform.SetParent(SceneReferenceController.SR.objectPlacement.resourceSceneParentTransform);
		SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats.Add(this);
		switch (habitant.AnimalDefinition.animalRarity)
		{
		case AnimalRarity.Abundant:
			rarityTagIndex = 25;
			break;
		case AnimalRarity.Common:
			rarityTagIndex = 26;
			break;
		case AnimalRarity.Uncommon:
			rarityTagIndex = 27;
			break;
		case AnimalRarity.Rare:
			rarityTagIndex = 28;
			break;
		}
	}

	public void HabitatTargeted()
	{
		if (trapPlacementTriggersThreat && !SceneReferenceController.SR.threatManager.isGatherGenomeTaskComplete)
		{
			SceneReferenceController.SR.threatManager.StartModifiedThreatWave(10f, 9999f, 9999, 70f);
		}
	}

	public object SaveData()
	{
		// The array fields and trackedBySonarTower are left unset; the counters come from the
		// habitant.
		return new SavableEntityData
		{
			transform = new SerializedTransform(base.transform),
			animalID = habitant.AnimalDefinition.animalID,
			animalPopulation = habitant.Population,
			animalMaxPopulation = habitant.maxPopulation,
			habitantReplenishCounter = habitant.counter,
			snappedBuildingModuleUID = ((snappedBuildingModule != null) ? snappedBuildingModule.savableEntity.uniqueID : null),
			discovered = discovered,
			biomeIndex = biomeIndex,
			isTaggedBySonarTower = IsTaggedBySonar,
			hasSnappedBuilding = hasSnappedBuilding,
			captureTimer = habitant.captureCounter
		};
	}

	public void LoadData(object loadData)
	{
		SavableEntityData savableEntityData = (SavableEntityData)loadData;
		SYLALIAUtilities.DeserializeTransform(base.transform, savableEntityData.transform);
		discovered = savableEntityData.discovered;
		biomeIndex = savableEntityData.biomeIndex;
		// Set through the property, while discovered is written to the field so the setter's side
		// effects don't run.
		IsTaggedBySonar = savableEntityData.isTaggedBySonarTower;
		hasSnappedBuilding = savableEntityData.hasSnappedBuilding;
		// The five-argument constructor restores the saved capture counter after the constructor
		// sets it to full.
		habitant = new Habitant(savableEntityData.animalID, savableEntityData.animalPopulation, savableEntityData.animalMaxPopulation, savableEntityData.habitantReplenishCounter, savableEntityData.captureTimer);
		if (!trapPlacementTriggersThreat && !customVisuals)
		{
			if (mainMesh.Count > 0)
			{
				mainMesh[0].mesh = SceneReferenceController.SR.terrainGenerator.habitatRarityMeshes[(int)(habitant.AnimalDefinition.animalRarity - 1)];
			}
			if (lensMesh.Count > 0)
			{
				lensMesh[0].mesh = SceneReferenceController.SR.terrainGenerator.habitatRarityMeshes[(int)(habitant.AnimalDefinition.animalRarity - 1)];
			}
		}
		// Save data whose four single-animal fields are all zero is read from the first array
		// entries instead, and in that case the saved counter and capture timer are not applied.
		if (savableEntityData.animalID == 0 && savableEntityData.animalPopulation == 0 && savableEntityData.animalMaxPopulation == 0 && savableEntityData.habitantReplenishCounter == 0)
		{
			habitant = new Habitant(savableEntityData.animalIDs[0], savableEntityData.animalPopulations[0], savableEntityData.animalMaxPopulations[0]);
		}
		SetParentHabitat();
		base.transform.SetParent(SceneReferenceController.SR.objectPlacement.resourceSceneParentTransform);
		SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats.Add(this);
		// A null UID means no module was snapped at save time; otherwise the module is found
		// through the prefab manager.
		if (savableEntityData.snappedBuildingModuleUID != null)
		{
			snappedBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(savableEntityData.snappedBuildingModuleUID);
		}
	}

	public void SetParentHabitat()
	{
		// Only the first habitat to claim the habitant becomes its parent, and later calls leave
		// it unchanged.
		if (habitant.parentHabitat == null)
		{
			habitant.parentHabitat = this;
		}
	}
}
