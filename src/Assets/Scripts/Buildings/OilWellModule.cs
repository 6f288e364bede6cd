/*
 * Models an oil well attachment that, once attached, copies the target field, gathering rate zone,
 * rate and localisation key from the building it snapped to. It marks that field as having a well
 * and removes that building along with every oil drill building within 100 units. The well then
 * offers snap points for oil refinery buildings and tracks which are taken. Destroying the well
 * clears the field's well flag and destroys every attached refinery. Field and refinery references
 * are saved by unique ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OilWellModule : AttachmentBase, IBuildingFunctions, ISaveable
{
	[Header("Oil Refinery Snapping")]
	public List<GameObject> oilRefinerySnapGameObjects = new List<GameObject>();
	[HideInInspector]
	public List<BuildingModule> oilRefineryBuildingModules = new List<BuildingModule>();

	[Header("General References")]
	public BuildingModule buildingModule;

	/// <summary>
	/// Gathering rate value for the zone of the drill this well replaced, looked up from the field.
	/// </summary>
	[HideInInspector]
	public int maxGatheringRate;
	[HideInInspector]
	public OilField.GatheringRateZone currentGatherRateZone;
	[HideInInspector]
	public string oilAmountAtLocationKey;
	[HideInInspector]
	public OilField targetOilField;

	/// <summary>
	/// All values are read from the connected building before DestroyBuilding removes it, so the
	/// copying has to stay ahead of that call.
	/// </summary>
	public override void OnAttachmentComplete()
	{
		base.OnAttachmentComplete();

		connectedToBuildingModule.oilThumperModule.AddOilWell(this);
		connectedToBuildingModule.oilThumperModule.targetOilFieldResource.oilField.oilWellIsPlaced = true;
		maxGatheringRate = connectedToBuildingModule.oilThumperModule.targetOilFieldResource.oilField.GetGatheringRateValue(connectedToBuildingModule.oilThumperModule.currentGatherRateZone);
		targetOilField = connectedToBuildingModule.oilThumperModule.targetOilFieldResource.oilField;
		currentGatherRateZone = connectedToBuildingModule.oilThumperModule.currentGatherRateZone;
		oilAmountAtLocationKey = connectedToBuildingModule.oilThumperModule.oilAmountAtLocationKey;
		maxGatheringRate = targetOilField.GetGatheringRateValue(connectedToBuildingModule.oilThumperModule.currentGatherRateZone);
		targetOilField.oilWellIsPlaced = true;
		targetOilField.OnOilWellPlaced();
		// Removes the building this well attached to, passing true, whereas the area sweep below
		// passes false.
		SceneReferenceController.SR.buildingManager.DestroyBuilding(connectedToBuildingModule, true);

		try
		{
			LayerMask layerMask = LayerMask.GetMask("BuildingVolume", "ClickableObject");
			// Collects colliders on the BuildingVolume and ClickableObject layers within 100
			// units, then destroys each parent building whose type is OilDrill. Any exception in
			// this sweep ends the method without further work.
			Collider[] hitColliders = Physics.OverlapSphere(transform.position, 100, layerMask);
			if (hitColliders.Length > 0)
			{
				// Iterates from the end of the collider array.
				for (int i = hitColliders.Length - 1; i >= 0; i--)
				{

					var buildingModuleCache = hitColliders[i].GetComponentInParent<BuildingModule>();
					if (!(buildingModuleCache == null) && (buildingModuleCache.buildingType == BuildingTypesEnum.OilDrill))
					{
						SceneReferenceController.SR.buildingManager.DestroyBuilding(buildingModuleCache, false);
					}
				}
			}
		}
		catch (System.Exception e)
		{
			return;
		}
	}

	/// <summary>
	/// Returns the first snap point whose position matches no refinery. With slots A, B and C and a
	/// refinery on A, it returns 1. When every slot is taken it returns 0, so callers check
	/// IsModulePlacementValid first.
	/// </summary>
	public int GetNextSlotIndex()
	{
		int index = 0;
		for (int i = 0; i < oilRefinerySnapGameObjects.Count; i++)
		{
			var snapAreaOccupied = false;
			for (int j = 0; j < oilRefineryBuildingModules.Count; j++)
			{
				// Compares positions with Vector3 equality, so a refinery only occupies a slot
				// when it was snapped exactly onto it, as AddOilRefinery does.
				if (oilRefinerySnapGameObjects[i].transform.position == oilRefineryBuildingModules[j].transform.position)
				{
					snapAreaOccupied = true;
				}
			}
			if (!snapAreaOccupied)
			{
				index = i;
				break;
			}
		}
		return index;
	}

	public bool IsModulePlacementValid()
	{
		if (oilRefineryBuildingModules.Count >= oilRefinerySnapGameObjects.Count)
		{
			return false;
		}
		return true;
	}

	public void AddOilRefinery(AttachmentBase refineryModule)
	{
		// The slot is chosen before the module is added to the list, so the new refinery does not
		// count itself as occupying it.
		refineryModule.transform.position = oilRefinerySnapGameObjects[GetNextSlotIndex()].transform.position;
		oilRefineryBuildingModules.Add(refineryModule.attachmentBuildingModule);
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
		Achievements.AchievementManager.UnlockAchievement(Achievements.Achievement.Id26_BlackGold);
	}

	public void OnDestroyBuilding()
	{
		// Frees the field so a new well can be placed on it.
		targetOilField.oilWellIsPlaced = false;
		for (int i = 0; i < oilRefineryBuildingModules.Count; i++)
		{
			SceneReferenceController.SR.buildingManager.DestroyBuilding(oilRefineryBuildingModules[i], false);
		}
	}

	public void OnSelect()
	{
	}

	public void OnDeselect()
	{
	}

	public void OnFunctional()
	{
	}

	public void OnNonFunctional()
	{
	}
	public void OnNoEnergy()
	{
		return;
	}

	public void OnNoOxygen()
	{
		return;
	}

	public void OnManualPowerToggle(bool toggle)
	{
	}

	public void OnConnectionCompleteMale(BuildingModule buildingModule)
	{
	}
	public void OnConnectionCompleteFemale(BuildingModule buildingModule)
	{
		foreach (var item in buildingModule.GetComponents<AttachmentBase>())
		{
			item.OnAttachmentComplete();
		}
	}

	public ValidityResponse OnValidityCheck()
	{
		return new ValidityResponse(true, "");
	}

	#region Save/Load

	[System.Serializable]
	public struct SavableEntityData
	{
		public int maxGatheringRate;
		public string targetOilFieldUID;
		public List<string> oilRefineieUIDs;
		public int currentGaterRateZoneInt;
		public string oilAmountAtLocationKey;
	}

	public object SaveData()
	{
		// "-1" means no field. LoadData skips the lookup when it sees this marker.
		string targetOilFieldUID = "-1";
		if (targetOilField != null)
		{
			targetOilFieldUID = targetOilField.GetComponent<SavableEntity>().uniqueID;
		}

		var oilRefineryUIDs = new List<string>();

		for (var i = 0; i < oilRefineryBuildingModules.Count; i++)
		{
			oilRefineryUIDs.Add(oilRefineryBuildingModules[i].savableEntity.uniqueID);
		}

		return new SavableEntityData
		{
			maxGatheringRate = maxGatheringRate,
			targetOilFieldUID = targetOilFieldUID,
			oilRefineieUIDs = oilRefineryUIDs,
			currentGaterRateZoneInt = (int)currentGatherRateZone,
			oilAmountAtLocationKey = oilAmountAtLocationKey
		};
	}

	public void LoadData(object loadData)
	{
		SavableEntityData data = (SavableEntityData)loadData;
		maxGatheringRate = data.maxGatheringRate;

		currentGatherRateZone = (OilField.GatheringRateZone)data.currentGaterRateZoneInt;
		oilAmountAtLocationKey = data.oilAmountAtLocationKey;

		if (data.targetOilFieldUID != "-1")
		{
			targetOilField = SceneReferenceController.SR.prefabManager.GetUniqueResource(data.targetOilFieldUID).oilField;
		}

		// Refinery references are looked up by unique ID through the prefab manager.
		for (int i = 0; i < data.oilRefineieUIDs.Count; i++)
		{
			oilRefineryBuildingModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.oilRefineieUIDs[i]));
		}
	}
	#endregion
}
