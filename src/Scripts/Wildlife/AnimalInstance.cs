/*
 * Per-animal record for the wildlife system. It holds the animal's pooled object, definition,
 * current and previous states, movement values and capture and building-assignment data. SaveData
 * writes only the unique id, the definition id and the ids of the capture-source and assigned
 * building modules. LoadData resolves these through scene managers. The unique id is a new GUID
 * unless one is passed in or loaded.
 */
using System;
using UnityEngine;
public class AnimalInstance : ISaveable
{
	[Header("General References")]
	[HideInInspector]
	public WildlifeManager wildlifeManager;

	public ObjectToPool animalObject;

	public AnimalDefinition animalDefinition;

	public ClickableObject clickableObject;

	[Header("Animal Details")]
	public int animalInstanceID;

	public string uniqueId { get; private set; }

	[Header("State Properties")]
	public string currentStateString;

	public IAnimalDoCurrentState previousStateInterface;

	public IAnimalDoCurrentState currentStateInterface;

	public float stateTime = 0f;

	public Vector3 currentPosition = Vector3.zero;

	public Vector3 lastViewedPosition = Vector3.zero;

	public int wanderPositionsRemaining = 0;

	public bool discovered = false;

	public bool markedForCapture = false;

	public float maxAnimalSpeed = 0f;

	public bool hasLastViewedPosition = false;

	public float heightAboveTerrain;

	public float terrainHeight;

	public Biome currentBiome;

	public bool isAssigned;

	public BuildingModule capturedFrom;

	public BuildingModule assignedTo;

	public AnimalInstance()
	{
		uniqueId = Guid.NewGuid().ToString();
	}

	public AnimalInstance(string id)
	{
		uniqueId = id;
	}

	public void AssignUnitForCapture()
	{
		markedForCapture = true;
	}

	public void DeassignUnitForCapture()
	{
		markedForCapture = false;
	}

	public void SetAssignedBuilding(BuildingModule buildingModule)
	{
		assignedTo = buildingModule;
		// isAssigned follows whether the module is null, so passing null also clears the
		// assignment.
		isAssigned = assignedTo != null;
	}

	public void ClearAssignedBuilding()
	{
		assignedTo = null;
		isAssigned = false;
	}

	public void AssignWildlifeController(WildlifeManager _wildlifeManager)
	{
		wildlifeManager = _wildlifeManager;
	}

	/// <summary>
	/// Checks in a fixed order: cloning lab, then genome hunting, then destroyed lab. A module with
	/// several of these returns the first match. Idle is returned when unassigned or when none
	/// match.
	/// </summary>
	public GenomeHuntingModule.CapturedFaunaUsage GetUsage()
	{
		if (isAssigned)
		{
			if (assignedTo.cloningLabModule != null)
			{
				return GenomeHuntingModule.CapturedFaunaUsage.CloningLab;
			}
			if (assignedTo.genomeHuntingModule != null)
			{
				return GenomeHuntingModule.CapturedFaunaUsage.Bait;
			}
			if (assignedTo.destroyedLab != null)
			{
				return GenomeHuntingModule.CapturedFaunaUsage.ResearchLab;
			}
		}
		return GenomeHuntingModule.CapturedFaunaUsage.Idle;
	}

	public object SaveData()
	{
		// A missing building is saved as a null id, and LoadData skips null or empty ids.
		return new SaveEntityData
		{
			uniqueId = uniqueId,
			animalDefinitionID = animalDefinition.animalID,
			capturedFromID = ((capturedFrom == null) ? null : capturedFrom.savableEntity.uniqueID),
			assignedToId = ((assignedTo == null) ? null : assignedTo.savableEntity.uniqueID)
		};
	}

	public void LoadData(object loadData)
	{
		SaveEntityData saveEntityData = (SaveEntityData)loadData;
		animalDefinition = SceneReferenceController.SR.wildlifeManager.wildlifeSCManager.GetAnimalDefinition(saveEntityData.animalDefinitionID);
		// An empty saved id keeps the GUID made by the constructor.
		if (!string.IsNullOrEmpty(saveEntityData.uniqueId))
		{
			uniqueId = saveEntityData.uniqueId;
		}
		if (!string.IsNullOrEmpty(saveEntityData.capturedFromID))
		{
			capturedFrom = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveEntityData.capturedFromID);
		}
		if (!string.IsNullOrEmpty(saveEntityData.assignedToId))
		{
			// Goes through SetAssignedBuilding so isAssigned is set as well. A null lookup result
			// leaves it false.
			SetAssignedBuilding(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveEntityData.assignedToId));
		}
	}

	[Serializable]
	public struct SaveEntityData
	{
		public string uniqueId;

		public int animalDefinitionID;

		public string capturedFromID;

		public string assignedToId;
	}
}
