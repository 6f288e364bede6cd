/*
 * Exploration module that holds a submarine's expedition and crew roles. It reuses
 * ConstructionFunctions with empty hooks, so construction and orbiting run without extra effects
 * here. Roles are built from the expedition's required crew, saved as each role's own data and
 * rebuilt on load. The spotlight can be aimed at a target and reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExplorationSubmarineModule : ConstructionFunctions, ISaveable{
	[HideInInspector]
	public string subName;
	[SerializeField]
	private GameObject submarineSpotlightObject;
	private Quaternion originalSpotlightRotation;
	[HideInInspector]
	public List<BuildingRole> submarineRoles = new();
	[HideInInspector]
	public ExpeditionObject expeditionObjectReferance;

	[HideInInspector]
	public bool expeditionActive;

	[HideInInspector]
	public bool expeditionCompleted;
	[Serializable]
	private struct SaveEntityData {
		public string subName;
		public string expeditionUID;
		public System.Collections.Generic.List<object> expeditionRoleData;
		public bool expeditionActive;
		public bool expeditionComplete;
	}

	protected override void OnConstructionStart(BuildingModule bm) { }

	protected override void OnConstructionEnd(BuildingModule newOutpost) { }

	protected override void OnRotationStart() { }

	protected override void OnRotationEnd() { }

	/// <summary>
	/// Removes crew from every role with RemoveCrewFromRole(false, true), and the roles themselves
	/// stay in the list.
	/// </summary>
	public void ClearCrewReferances() {
		for (int i = 0; i < submarineRoles.Count; i++) {
			submarineRoles[i].RemoveCrewFromRole(false, true);
		}
	}

	/// <summary>
	/// Replaces the list with one Submarine role per required-crew entry of
	/// expeditionObjectReferance, which must be set. The previous roles are replaced, not cleared.
	/// </summary>
	public void SetUpSubmarineRoles() {
		submarineRoles = new List<BuildingRole>();
		for (int i = 0; i < expeditionObjectReferance.requiredCrew.Count; i++) {
			BuildingRole temp = new();
			temp.roleType = RoleType.Submarine;
			temp.specialistTypeRequired = expeditionObjectReferance.requiredCrew[i];
			submarineRoles.Add(temp);
		}
	}
	/// <summary>
	/// Stores the current rotation before aiming, so ResetSpotLight restores the rotation from the
	/// most recent call.
	/// </summary>
	public void PointSpotLightAtTarget(Transform target) {
		originalSpotlightRotation = submarineSpotlightObject.transform.rotation;
		submarineSpotlightObject.transform.LookAt(target);
	}

	public void ResetSpotLight() {
		submarineSpotlightObject.transform.rotation = originalSpotlightRotation;
	}

	/// <summary>
	/// A missing expedition saves as "-1", and each role adds its own SaveData object in order.
	/// </summary>
	public object SaveData() {
		string expeditionUID = "-1";
		if (expeditionObjectReferance != null) {
			expeditionUID = expeditionObjectReferance.GetComponent<SavableEntity>().uniqueID;
		}

		List<object> savedRoleData = new();

		for (int i = 0; i < submarineRoles.Count; i++) {
			savedRoleData.Add(submarineRoles[i].SaveData());
		}

		return new SaveEntityData {
			subName = subName,
			expeditionUID = expeditionUID,
			expeditionRoleData = savedRoleData,
			expeditionActive = expeditionActive,
			expeditionComplete = expeditionCompleted

		};
	}

	/// <summary>
	/// Roles are rebuilt as new objects from the saved data, and the manager's LoadState runs last,
	/// after every field is restored.
	/// </summary>
	public void LoadData(object SaveObject) {
		SaveEntityData saveData = (SaveEntityData)SaveObject;
		subName = saveData.subName;
		

		if (!saveData.expeditionUID.Equals("-1")) {
			expeditionObjectReferance = SceneReferenceController.SR.prefabManager.GetUniqueExpeditionObject(saveData.expeditionUID);
		}

		submarineRoles = new();
		for (int i = 0; i < saveData.expeditionRoleData.Count; i++) {
			BuildingRole temp = new();
			temp.LoadData(saveData.expeditionRoleData[i]);
			submarineRoles.Add(temp);
		}

		expeditionActive = saveData.expeditionActive;
		expeditionCompleted = saveData.expeditionComplete;

		controllableUnit.controllableUnitManager.LoadState(controllableUnit);
	}
}
