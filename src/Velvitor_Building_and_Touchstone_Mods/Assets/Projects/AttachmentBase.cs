/*
 * Base behaviour for modules that snap onto a host building. The building lifecycle calls
 * OnFunctional and OnNonFunctional, which route through the private AttachmentActivate and
 * AttachmentDeactivate to add or remove oxygen and power costs on the host and then run the
 * subclass hooks OnAttachmentActivate and OnAttachmentDeactivate. Two flags keep this balanced:
 * isActive blocks a repeated activation, and costsAppliedToBuilding blocks the costs from being
 * added or removed twice. SaveData and LoadData persist the host link by its unique ID, plus a
 * slot index for research attachments, and LoadData re-runs activation against the restored host.
 */
using System;
using System.Collections.Generic;
using Achievements;
using UnityEngine;

public class AttachmentBase : MonoBehaviour, ISaveable, IBuildingFunctions
{
	/// <summary>
	/// Save record: connectedBMUID is "-1" when there is no host, and indexInAttachmentModules is
	/// -1 unless the attachment is a ResearchAttachmentModule with a host.
	/// </summary>
	[Serializable]
	public struct SaveEntityData
	{
		public string connectedBMUID;

		public bool active;

		public bool costsApplied;

		public int indexInAttachmentModules;
	}

	[Header("Name/Description")]
	public string attachmentShortDescription;

	public BuildingModule attachmentBuildingModule;

	/// <summary>
	/// This is the host building; while it is null, OnFunctional and OnNonFunctional do nothing.
	/// </summary>
	public BuildingModule connectedToBuildingModule;

	public bool attachmentActive = false;

	/// <summary>
	/// This value is added to the host's RequiredPower on activation and subtracted on
	/// deactivation, so with the default of 1 a host needing 4 needs 5.
	/// </summary>
	public float powerRequirementIncrease = 1f;

	public float oxygenRequirementIncrease = 1f;

	[Header("Biome")]
	public List<BiomeTypes> applicableBiomeTypes = new List<BiomeTypes>();

	public bool canBeDisabled;

	protected bool isActive;

	protected bool costsAppliedToBuilding;

	public void OnEnable()
	{
		// Without canBeDisabled, the attachment's own building hides its activity toggle.
		if (!canBeDisabled && attachmentBuildingModule != null)
		{
			attachmentBuildingModule.showBuildingActivityToggle = false;
		}
	}

	public virtual void OnAttachmentComplete()
	{
	}

	private void AttachmentActivate()
	{
		if (!isActive)
		{
			// isActive is set before the hook runs. If a subclass hook returns early because its
			// building is incomplete, later calls do nothing until the attachment is deactivated.
			isActive = true;
			if (!costsAppliedToBuilding)
			{
				costsAppliedToBuilding = true;
				connectedToBuildingModule.RequiredOxygen += oxygenRequirementIncrease;
				connectedToBuildingModule.RequiredPower += powerRequirementIncrease;
			}
			OnAttachmentActivate();
		}
	}

	protected virtual void OnAttachmentActivate()
	{
	}

	private void AttachmentDeactivate()
	{
		if (isActive)
		{
			isActive = false;
			if (costsAppliedToBuilding)
			{
				costsAppliedToBuilding = false;
				connectedToBuildingModule.RequiredOxygen -= oxygenRequirementIncrease;
				connectedToBuildingModule.RequiredPower -= powerRequirementIncrease;
			}
			OnAttachmentDeactivate();
		}
	}

	protected virtual void OnAttachmentDeactivate()
	{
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
	}

	public void OnFunctional()
	{
		if (connectedToBuildingModule != null)
		{
			AttachmentActivate();
		}
	}

	public void OnNonFunctional()
	{
		if (connectedToBuildingModule != null)
		{
			AttachmentDeactivate();
		}
	}

	public void OnSelect()
	{
	}

	public void OnDeselect()
	{
	}

	public void OnDestroyBuilding()
	{
		// The order matters: the subclass cleanup runs while the host link still exists, then
		// costs and effects are removed, and only then is the link cleared and this component
		// destroyed.
		OnDestroyAttachmentModule();
		AttachmentDeactivate();
		if (connectedToBuildingModule != null)
		{
			connectedToBuildingModule = null;
			UnityEngine.Object.Destroy(this);
		}
	}

	public virtual void OnDestroyAttachmentModule()
	{
	}

	public void OnNoEnergy()
	{
	}

	public void OnNoOxygen()
	{
	}

	public void OnManualPowerToggle(bool toggle)
	{
	}

	public void OnConnectionCompleteMale(BuildingModule buildingModule)
	{
	}

	public void OnConnectionCompleteFemale(BuildingModule buildingModule)
	{
	}

	public ValidityResponse OnValidityCheck()
	{
		return new ValidityResponse(isValid: true, "");
	}

	public object SaveData()
	{
		string connectedBMUID = "-1";
		if (connectedToBuildingModule != null)
		{
			connectedBMUID = connectedToBuildingModule.savableEntity.uniqueID;
		}
		int indexInAttachmentModules = -1;
		if (this is ResearchAttachmentModule && connectedToBuildingModule != null)
		{
			ResearchAttachmentModule researchAttachmentModule = (ResearchAttachmentModule)this;
			indexInAttachmentModules = connectedToBuildingModule.researchModule.ReturnIndexOfAttachment(researchAttachmentModule);
		}
		return new SaveEntityData
		{
			connectedBMUID = connectedBMUID,
			active = attachmentActive,
			costsApplied = costsAppliedToBuilding,
			indexInAttachmentModules = indexInAttachmentModules
		};
	}

	public void LoadData(object loadData)
	{
		SaveEntityData saveEntityData = (SaveEntityData)loadData;
		// This flag is restored before AttachmentActivate runs, so costs saved as applied are not
		// added to the host a second time.
		costsAppliedToBuilding = saveEntityData.costsApplied;
		connectedToBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveEntityData.connectedBMUID);
		if (connectedToBuildingModule == null)
		{
			UnityEngine.Debug.LogError("AttachmentBase: Couldn't load connected building module for " + base.gameObject.name);
			return;
		}
		connectedToBuildingModule.attachmentModules.Add(this);
		int num = 0;
		// A saved index is used directly. Otherwise the loop picks num, which stays 0 when the
		// host has no research module.
		if (saveEntityData.indexInAttachmentModules != -1)
		{
			num = saveEntityData.indexInAttachmentModules;
		}
		else
		{
			for (int i = 0; i < connectedToBuildingModule.attachmentModules.Count; i++)
			{
				if (connectedToBuildingModule.researchModule == null)
				{
					break;
				}
				num = i;
			}
		}
		// Only research attachments re-mark a slot, and num must lie within attachmentSlots.
		if (connectedToBuildingModule.researchModule != null && this is ResearchAttachmentModule researchAttachmentModule)
		{
			connectedToBuildingModule.researchModule.attachmentSlots[num].hasSnapped = true;
			connectedToBuildingModule.researchModule.attachmentSlots[num].attachedModule = researchAttachmentModule;
		}
		if (connectedToBuildingModule != null)
		{
			AttachmentActivate();
		}
		else
		{
			UnityEngine.Debug.LogError("AttachmentBase: Couldn't load connected building module for " + base.gameObject.name);
		}
	}
}
