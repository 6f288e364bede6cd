/*
 * Cloning-lab attachment that adds slotsToAdd genome slots to the host lab while active and
 * reports itself as a Slots bonus through ICloneLabAttachment. Activation waits for this
 * attachment's own building to be complete, then registers in the lab's attachedModules and has
 * the lab recheck them. Deactivation subtracts the slots and unregisters, and both paths toggle
 * the cloning panel when it is open.
 */
using UnityEngine;

public class AdditionalGenomeSlotsAttachmentModule : AttachmentBase, CloningLabModule.ICloneLabAttachment
{
	public int slotsToAdd = 1;

	public CloneBonusSettings.BonusType BonusType => CloneBonusSettings.BonusType.Slots;

	public int BonusAmount => slotsToAdd;

	public override void OnAttachmentComplete()
	{
		base.OnAttachmentComplete();
	}

	protected override void OnAttachmentActivate()
	{
		if (attachmentBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			return;
		}
		attachmentActive = true;
		// With the default of 1, a lab holding 3 additional genome slots holds 4 while this is
		// active.
		connectedToBuildingModule.cloningLabModule.additionalGenomeSlots += slotsToAdd;
		connectedToBuildingModule.cloningLabModule.attachedModules.Add(this);
		connectedToBuildingModule.cloningLabModule.CheckAttachedModules();
		if (SceneReferenceController.SR.menuController.menuControllerCloning.cloningPanel.activeSelf)
		{
			SceneReferenceController.SR.menuController.menuControllerCloning.ToggleClonePanel();
		}
	}

	protected override void OnAttachmentDeactivate()
	{
		if (attachmentActive)
		{
			connectedToBuildingModule.cloningLabModule.additionalGenomeSlots -= slotsToAdd;
			connectedToBuildingModule.cloningLabModule.attachedModules.Remove(this);
			if (SceneReferenceController.SR.menuController.menuControllerCloning.cloningPanel.activeSelf)
			{
				SceneReferenceController.SR.menuController.menuControllerCloning.ToggleClonePanel();
			}
		}
	}

	public void OnDestroy()
	{
		// Unity calls OnDestroy when this component is destroyed, and the host's attachmentModules
		// list is cleared of it here.
		if (connectedToBuildingModule != null)
		{
			connectedToBuildingModule.attachmentModules.Remove(this);
		}
	}
}
