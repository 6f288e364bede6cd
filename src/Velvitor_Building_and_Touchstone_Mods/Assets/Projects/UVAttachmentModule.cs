/*
 * Attachment for light buildings that claims the host light module's single attachment slot and
 * keeps its own animation and activity in step with the host's activity toggle. Each frame it
 * moves onto the host's snap point. Activation and deactivation make the light recompute its
 * colour and range conditions. It saves the host link and its own activity flags. LoadData
 * rebuilds the slot, event subscription and connection without running base activation, so oxygen
 * and power costs are not added again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UVAttachmentModule : AttachmentBase, ISaveable, IInitialise
{
	[Serializable]
	public struct SaveEntityData
	{
		public string connectedBMUID;

		public bool active;

		public bool isActive;

		public bool appliedCostToBuilding;

		public bool isUVEffectActive;

		public float cachedOutpostPowerOutput;

		public float cachedUVAttachmentPowerRequirement;
	}

	/// <summary>
	/// The completion setup runs on initialisation whether or not the instance was loaded.
	/// </summary>
	public void Initialise(bool isLoaded)
	{
		OnAttachmentComplete();
	}

	public override void OnAttachmentComplete()
	{
		base.OnAttachmentComplete();
		// An occupied slot is left to the module already in it.
		if (connectedToBuildingModule.lightModule.attachmentSlot.attachedModule == null)
		{
			connectedToBuildingModule.lightModule.attachmentSlot.attachedModule = this;
		}
		// From here on, toggling the host calls HandelLightTowerActivityChange, which turns this
		// attachment's building on or off to match, without audio.
		connectedToBuildingModule.OnBuildingActivityToggleChange += HandelLightTowerActivityChange;
		// The animator's On parameter starts out matching the host's current toggle.
		if (connectedToBuildingModule.BuildingActivityToggle)
		{
			attachmentBuildingModule.childBuildingPrefab.animationController.SetBoolParam(attachmentBuildingModule.OnHash, newValue: true);
		}
		else
		{
			attachmentBuildingModule.childBuildingPrefab.animationController.SetBoolParam(attachmentBuildingModule.OnHash, newValue: false);
		}
	}

	protected override void OnAttachmentActivate()
	{
		base.OnAttachmentActivate();
		if (attachmentBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			return;
		}
		attachmentActive = true;
		// The light's colour and range are recomputed after attachmentActive is set.
		connectedToBuildingModule.lightModule.SetLightColor(connectedToBuildingModule.lightModule.DeterminCurrentLightType());
		connectedToBuildingModule.lightModule.CheckLightRangeConditions();
	}

	protected override void OnAttachmentDeactivate()
	{
		base.OnAttachmentDeactivate();
		if (attachmentActive)
		{
			attachmentActive = false;
			connectedToBuildingModule.lightModule.SetLightColor(connectedToBuildingModule.lightModule.DeterminCurrentLightType());
			connectedToBuildingModule.lightModule.CheckLightRangeConditions();
		}
	}

	public void OnDestroyAttachmentModule()
	{
		OnAttachmentDeactivate();
		StopAllCoroutines();
		// Unsubscribing keeps toggles of a host that outlives this attachment from reaching it.
		connectedToBuildingModule.OnBuildingActivityToggleChange -= HandelLightTowerActivityChange;
		connectedToBuildingModule.lightModule.attachmentSlot.attachedModule = null;
		connectedToBuildingModule.attachmentModules.Remove(this);
		connectedToBuildingModule.lightModule.attachmentSlot.hasSnapped = false;
		connectedToBuildingModule.lightModule.attachmentSlot.attachedModule = null;
	}

	private void Update()
	{
		// This applies only to halogen and incandescent light hosts whose snap point still has a
		// transform, and the attachment is moved onto that point every frame.
		if ((bool)connectedToBuildingModule && (connectedToBuildingModule.buildingType == BuildingTypesEnum.HalogenLight || connectedToBuildingModule.buildingType == BuildingTypesEnum.IncandescentLight) && (bool)connectedToBuildingModule.lightModule.attachmentSlot.snapPoint.transform)
		{
			base.transform.position = connectedToBuildingModule.lightModule.attachmentSlot.snapPoint.transform.position;
		}
	}

	private void HandelLightTowerActivityChange(object sender, BuildingModule sentData)
	{
		if (!sentData.BuildingActivityToggle)
		{
			attachmentBuildingModule.ToggleActivity(active: false, playAudio: false);
		}
		else
		{
			attachmentBuildingModule.ToggleActivity(active: true, playAudio: false);
		}
	}

	public object SaveData()
	{
		string connectedBMUID = "-1";
		if (connectedToBuildingModule != null)
		{
			connectedBMUID = connectedToBuildingModule.savableEntity.uniqueID;
		}
		return new SaveEntityData
		{
			appliedCostToBuilding = costsAppliedToBuilding,
			connectedBMUID = connectedBMUID,
			active = attachmentActive,
			isActive = isActive
		};
	}

	public void LoadData(object loadData)
	{
		SaveEntityData saveEntityData = (SaveEntityData)loadData;
		costsAppliedToBuilding = saveEntityData.appliedCostToBuilding;
		// isActive is restored from the save, so if it was saved true, a later OnFunctional does
		// nothing and the costs stay as saved.
		isActive = saveEntityData.isActive;
		connectedToBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveEntityData.connectedBMUID);
		if (connectedToBuildingModule != null)
		{
			connectedToBuildingModule.attachmentModules.Add(this);
		}
		if (connectedToBuildingModule != null && connectedToBuildingModule.lightModule != null)
		{
			connectedToBuildingModule.lightModule.attachmentSlot.hasSnapped = true;
			connectedToBuildingModule.lightModule.attachmentSlot.attachedModule = this;
		}
		// attachmentActive here follows this attachment's own construction stage, not the saved
		// active flag.
		if (attachmentBuildingModule.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			attachmentActive = true;
		}
		if (connectedToBuildingModule != null)
		{
			OnAttachmentComplete();
			connectedToBuildingModule.lightModule.OnConnectionCompleteFemale(attachmentBuildingModule);
		}
		else
		{
			Debug.LogError("AttachmentBase: Couldn't load connected building module for " + base.gameObject.name);
		}
	}
}
