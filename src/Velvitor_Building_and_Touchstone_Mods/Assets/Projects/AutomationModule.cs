/*
 * Attachment that marks the host's crew roles of one specialist type as automated while active and
 * clears them on deactivation. Each change recalculates the host's skill score and oxygen status
 * tag.
 */
using System.Collections.Generic;
using System.Linq;
using Achievements;
using UnityEngine;

public class AutomationModule : AttachmentBase, ISaveable, IInitialise, IBuildingFunctions
{
	/// <summary>
	/// Only roles whose specialistTypeRequired equals this value are switched.
	/// </summary>
	[SerializeField]
	private CrewSpecialistType RoleFillType;

	public void Initialise(bool isLoaded)
	{
	}

	protected override void OnAttachmentActivate()
	{
		base.OnAttachmentActivate();
		if (attachmentBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			return;
		}
		attachmentActive = true;
		SetAutomationBool(newValue: true);
		// The achievement unlock runs on every activation that gets past the construction check.
		AchievementManager.UnlockAchievement(Achievement.Id25_Automated);
		if (connectedToBuildingModule != null)
		{
			connectedToBuildingModule.UpdateOxygenStatusTag();
		}
		// The crew list is refreshed only when the selection panel is currently showing this host.
		if (connectedToBuildingModule != null && SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule == connectedToBuildingModule)
		{
			SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateBuildingCrewInternalScrollView();
		}
	}

	protected override void OnAttachmentDeactivate()
	{
		base.OnAttachmentDeactivate();
		// This runs whether or not activation got past its construction check, so matching roles
		// end up not automated either way.
		SetAutomationBool(newValue: false);
	}

	private void SetAutomationBool(bool newValue)
	{
		List<BuildingRole> list = (from x in connectedToBuildingModule.buildingRoles
			where x.specialistTypeRequired == RoleFillType
			select x).ToList();
		for (int i = 0; i < list.Count; i++)
		{
			list[i].IsAutomated = newValue;
		}
		connectedToBuildingModule.CalculateBuildingSkillScore();
		connectedToBuildingModule.UpdateOxygenStatusTag();
	}
}
