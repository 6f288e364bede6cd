/*
 * Lets an oil drill, while being placed, collect nearby oil field resources reported by its
 * area-of-effect module, and accept placement only where the position falls inside one of them. On
 * placement it picks the field whose maximum-efficiency point is closest and reads that field's
 * gathering rate zone. It then colours an info light and picks a localisation key for that zone.
 * Unless the zone is high, it briefly shows an indicator aimed roughly toward the field's best
 * spot. It also holds the snap points and list where oil well attachments are placed. Target
 * field, zone, key and light colour survive save and load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OilDrillModule : MonoBehaviour, IBuildingFunctions, ISaveable
{
	[Header("Directional Visuals")]
	[SerializeField]
	private float visualsFadeoutTimeSeconds = 5f;
	[SerializeField]
	private int maxAngleOffset = 25;

	[Header("General References")]
	public BuildingModule buildingModule;
	public AreaOfEffectModule areaOfEffectModule;

	[SerializeField]
	private GameObject visualDirectionIndicatorGameobject;
	[SerializeField]
	private MeshRenderer visualDirectionIndicatorRenderer;

	[Header("Gather Rate Indicator")]
	[SerializeField]
	private Light oilInfoLight;
	[SerializeField]
	private Color noOil;
	[SerializeField]
	private Color lowOil;
	[SerializeField]
	private Color mediumOil;
	[SerializeField]
	private Color highOil;

	/// <summary>
	/// Oil resources reported while placing, with no duplicates. It is filled by
	/// GetInRangeResources and read by validity checks and placement.
	/// </summary>
	private List<Resource> nearbyOilFields = new List<Resource>();

	[Header("Oil Amount at Location Description")]
	[SerializeField]
	private string highAmmountLocalisationKey;
	[SerializeField]
	private string mediumAmmountLocalisationKey;
	[SerializeField]
	private string lowAmmountLocalisationKey;
	[SerializeField]
	private string zeroAmmountLocalisationKey;
	[Header("Oil Drill Variables")]
	[HideInInspector]
	public string oilAmountAtLocationKey;

	[HideInInspector]
	public Resource targetOilFieldResource;
	[HideInInspector]
	public OilField.GatheringRateZone currentGatherRateZone;

	/// <summary>
	/// Stored so the same delegate instance can later be removed from the area-of-effect event.
	/// </summary>
	private UnityAction<List<Resource>> checkResourcesAction;

	/// <summary>
	/// Listener for the area-of-effect event. It keeps only resources of type Oil and skips ones
	/// already collected.
	/// </summary>
	private void GetInRangeResources(List<Resource> resources)
	{
		for (var i = 0; i < resources.Count; i++)
		{
			if (resources[i].resourceType == ResourceType.Oil)
			{
				if (!nearbyOilFields.Contains(resources[i]))
				{
					nearbyOilFields.Add(resources[i]);
				}
			}
		}
	}

	/// <summary>
	/// No hint is shown in the high zone. The running fade is stopped first, so calling this again
	/// restarts the full display time.
	/// </summary>
	public void DisplayVisualGameobject()
	{
		if (currentGatherRateZone == OilField.GatheringRateZone.high)
		{
			return;
		}
		StopAllCoroutines();
		StartCoroutine(FadeOutVisualGameobject());
	}

	private IEnumerator FadeOutVisualGameobject()
	{
		visualDirectionIndicatorRenderer.enabled = true;
		var normalizedTime = 0f;
		// normalizedTime rises by the frame time divided by the duration. With 5 seconds at 60 fps
		// this loop runs for roughly 300 frames before hiding the renderer.
		while (normalizedTime <= 1f)
		{
			normalizedTime += Time.deltaTime / visualsFadeoutTimeSeconds;
			yield return null;
		}
		visualDirectionIndicatorRenderer.enabled = false;
	}

	private void SetVisualGamobjectDirection()
	{
		if (currentGatherRateZone == OilField.GatheringRateZone.high)
		{
			return;
		}

		if (targetOilFieldResource == null)
		{
			return;
		}

		// The maximum-efficiency point is stored local to the field, so it is converted to world
		// space before the direction is taken.
		var targetPosition = targetOilFieldResource.transform.TransformPoint(targetOilFieldResource.oilField.maxEfficiencyLocalPosition);

		var direction = targetPosition - transform.position;
		// Integer Random.Range excludes the maximum, so with 25 the offset is from -25 to 24
		// degrees. The hint is deliberately imprecise.
		var randomOffset = Random.Range(-maxAngleOffset, maxAngleOffset);

		visualDirectionIndicatorGameobject.transform.rotation = Quaternion.LookRotation(direction);
		visualDirectionIndicatorGameobject.transform.RotateAround(visualDirectionIndicatorGameobject.transform.position, Vector3.up, randomOffset);
	}

	[Header("Oil Well Snapping")]
	[HideInInspector]
	public List<GameObject> oilWellSnapGameObjects = new List<GameObject>();
	[HideInInspector]
	public List<AttachmentBase> oilWellSnapBuildingModules = new List<AttachmentBase>();

	public int GetNextSlotIndex()
	{
		// Wells are filled in order, so the next slot is simply the count already attached.
		return oilWellSnapBuildingModules.Count;
	}

	public bool IsModulePlacementValid()
	{
		// Placement needs a target field, a free snap point, and a field that has no well yet.
		if (targetOilFieldResource == null || oilWellSnapBuildingModules.Count >= oilWellSnapGameObjects.Count || targetOilFieldResource.oilField.oilWellIsPlaced)
		{
			return false;
		}
		return true;
	}

	public void AddOilWell(AttachmentBase refineryModule)
	{
		oilWellSnapBuildingModules.Add(refineryModule);
		// Snaps the new attachment to the slot matching its position in the list, which is the one
		// just filled.
		refineryModule.transform.position = oilWellSnapGameObjects[oilWellSnapBuildingModules.Count - 1].transform.position;
	}

	public void OnPrePlacement()
	{
		// Collection of nearby oil fields only happens between pre-placement and the end or
		// cancellation of placement.
		checkResourcesAction = GetInRangeResources;
		areaOfEffectModule.AOEResourceEvent.BTBAddListener(checkResourcesAction);
	}

	public void OnCancelPrePlacement()
	{
		areaOfEffectModule.AOEResourceEvent.BTBRemoveListener(checkResourcesAction);
		for (var i = 0; i < nearbyOilFields.Count; i++)
		{
			// Hides the boundaries that validity checks may have shown.
			nearbyOilFields[i].oilField.ToggleOilBoundriesVisuals(false);
		}
	}

	public void OnPlacementComplete()
	{
		// Runs the area search once more at the final position before the listener is removed and
		// the list is read.
		areaOfEffectModule.FindAllInRadius();
		areaOfEffectModule.AOEResourceEvent.BTBRemoveListener(checkResourcesAction);

		for (var i = 0; i < nearbyOilFields.Count; i++)
		{
			nearbyOilFields[i].oilField.ToggleOilBoundriesVisuals(false);
			// Keeps whichever field reports the smallest distance from its maximum-efficiency
			// point to this drill. The first field is always taken while no target exists.
			if (targetOilFieldResource == null || targetOilFieldResource.oilField.CheckDistanceFromMaxEfficiency(transform.position) > nearbyOilFields[i].oilField.CheckDistanceFromMaxEfficiency(transform.position))
			{
				targetOilFieldResource = nearbyOilFields[i];
			}
		}

		if (targetOilFieldResource == null)
		{
			// With no field in range the indicator is turned off, and the zone keeps whatever
			// value it already had.
			visualDirectionIndicatorGameobject.SetActive(false);
		}
		else
		{
			currentGatherRateZone = targetOilFieldResource.oilField.GetGatheringRateZone(transform.position);
			oilInfoLight.gameObject.SetActive(true);
		}



		// Zones without an explicit case fall to the no-oil colour and key.
		switch (currentGatherRateZone)
		{
			case OilField.GatheringRateZone.high:
				oilInfoLight.color = highOil;
				oilAmountAtLocationKey = highAmmountLocalisationKey;
				break;
			case OilField.GatheringRateZone.medium:
				oilInfoLight.color = mediumOil;
				oilAmountAtLocationKey = mediumAmmountLocalisationKey;
				break;
			case OilField.GatheringRateZone.low:
				oilInfoLight.color = lowOil;
				oilAmountAtLocationKey = lowAmmountLocalisationKey;
				break;
			default:
				oilInfoLight.color = noOil;
				oilAmountAtLocationKey = zeroAmmountLocalisationKey;
				break;
		}

		SetVisualGamobjectDirection();

		DisplayVisualGameobject();
	}

	public void OnConstructionComplete()
	{
	}

	public void OnDestroyBuilding()
	{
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
		// Refreshes the area search before nearbyOilFields is read.
		areaOfEffectModule.FindAllInRadius();

		var validityBool = false;
		var oilFieldFound = false;

		for (var i = 0; i < nearbyOilFields.Count; i++)
		{
			// Shows boundaries only on fields that contain the drill position and hides the rest.
			// Placement is valid if any field contains it.
			oilFieldFound = nearbyOilFields[i].oilField.CheckPositionWithinOilField(transform.position);
			nearbyOilFields[i].oilField.ToggleOilBoundriesVisuals(oilFieldFound);
			if (oilFieldFound)
			{
				validityBool = true;
			}
		}

		return new ValidityResponse(validityBool, validityBool ? "" : "Placement not in an Oil Field.");
	}
	#region Save/Load

	[System.Serializable]
	public struct SavableEntityData
	{
		public string colourHex;
		public string oilAmountAtLocationKey;
		public int currentGatherRateZoneInt;
		public string targetOilFieldResourceUID;
	}

	public object SaveData()
	{
		// "-1" marks that no target field was chosen. LoadData checks for the same marker.
		var targetOilFieldResourceUID = "-1";
		if (targetOilFieldResource != null)
		{
			targetOilFieldResourceUID = targetOilFieldResource.savableEntity.uniqueID;
		}

		return new SavableEntityData
		{
			colourHex = ColorUtility.ToHtmlStringRGBA(oilInfoLight.color),
			oilAmountAtLocationKey = oilAmountAtLocationKey,
			currentGatherRateZoneInt = (int)currentGatherRateZone,
			targetOilFieldResourceUID = targetOilFieldResourceUID
		};
	}

	public void LoadData(object loadData)
	{
		SavableEntityData data = (SavableEntityData)loadData;
		// The light is switched on whether or not a target field was saved.
		oilInfoLight.gameObject.SetActive(true);
		ColorUtility.TryParseHtmlString("#" + data.colourHex, out Color color);
		oilInfoLight.color = color;
		currentGatherRateZone = (OilField.GatheringRateZone)data.currentGatherRateZoneInt;
		oilAmountAtLocationKey = data.oilAmountAtLocationKey;
		if (data.targetOilFieldResourceUID != "-1")
		{
			targetOilFieldResource = SceneReferenceController.SR.prefabManager.GetUniqueResource(data.targetOilFieldResourceUID);
		}

		// Reapplies the aim of the indicator without showing it, since only
		// DisplayVisualGameobject enables its renderer.
		SetVisualGamobjectDirection();
	}
	#endregion

}
