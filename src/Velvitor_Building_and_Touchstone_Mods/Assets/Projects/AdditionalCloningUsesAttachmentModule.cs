/*
 * Cloning-lab attachment that raises the host lab's additionalPotency by successRateToAdd while
 * active and reports itself as a Success bonus through ICloneLabAttachment. Activation waits until
 * this attachment's own building has finished construction. It then registers in the lab's
 * attachedModules and asks the lab to recheck them. Deactivation reverses the potency change and
 * the registration, and both paths toggle the cloning panel if it exists and is open.
 */
using UnityEngine;

public class AdditionalCloningUsesAttachmentModule : AttachmentBase, CloningLabModule.ICloneLabAttachment
{
	public int successRateToAdd = 5;

	public CloneBonusSettings.BonusType BonusType => CloneBonusSettings.BonusType.Success;

	public int BonusAmount => successRateToAdd;

	protected override void OnAttachmentActivate()
	{
		if (attachmentBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			return;
		}
		attachmentActive = true;
		// With the default of 5, a lab whose additionalPotency is 10 reads 15 while this
		// attachment is active.
		connectedToBuildingModule.cloningLabModule.additionalPotency += successRateToAdd;
		connectedToBuildingModule.cloningLabModule.attachedModules.Add(this);
		connectedToBuildingModule.cloningLabModule.CheckAttachedModules();
		if (!(SceneReferenceController.SR.menuController.menuControllerCloning.cloningPanel == null))
		{
			if (SceneReferenceController.SR.menuController.menuControllerCloning.cloningPanel.activeSelf)
			{
				SceneReferenceController.SR.menuController.menuControllerCloning.ToggleClonePanel();
			}
		}
	}

	protected override void OnAttachmentDeactivate()
	{
		if (attachmentActive)
		{
			// Without a cloning lab module there is nothing to undo, so the method returns before
			// touching potency or the panel.
			if (connectedToBuildingModule.cloningLabModule == null)
			{
				return;
			}
			connectedToBuildingModule.cloningLabModule.additionalPotency -= successRateToAdd;
			connectedToBuildingModule.cloningLabModule.attachedModules.Remove(this);
			if (!(SceneReferenceController.SR.menuController.menuControllerCloning.cloningPanel == null))
			{
				if (SceneReferenceController.SR.menuController.menuControllerCloning.cloningPanel.activeSelf)
				{
					SceneReferenceController.SR.menuController.menuControllerCloning.ToggleClonePanel();
				}
			}
		}
	}
}
