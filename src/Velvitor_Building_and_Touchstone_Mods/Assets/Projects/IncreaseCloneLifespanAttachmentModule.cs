/// <summary>
/// Cloning-lab attachment reporting a Lifespan bonus whose amount comes from
/// CloningLabModule.LifespanModuleAdditionalLifespan, not from increaseFactor. Activation waits
/// until its own building is complete, then registers it both as a lifespan module and as an
/// attached module, and has the lab recheck them. Deactivation removes both registrations, and each
/// path toggles an open cloning panel.
/// </summary>
public class IncreaseCloneLifespanAttachmentModule : AttachmentBase, CloningLabModule.ICloneLabAttachment
{
	public float increaseFactor = 0.5f;

	public CloneBonusSettings.BonusType BonusType => CloneBonusSettings.BonusType.Lifespan;

	public int BonusAmount => CloningLabModule.LifespanModuleAdditionalLifespan;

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
		// Lifespan is tracked by listing this module rather than by adding a number, and
		// deactivation removes it from the list again.
		connectedToBuildingModule.cloningLabModule.additionalLifespanModules.Add(this);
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
			connectedToBuildingModule.cloningLabModule.additionalLifespanModules.Remove(this);
			connectedToBuildingModule.cloningLabModule.attachedModules.Remove(this);
			if (SceneReferenceController.SR.menuController.menuControllerCloning.cloningPanel.activeSelf)
			{
				SceneReferenceController.SR.menuController.menuControllerCloning.ToggleClonePanel();
			}
		}
	}
}
