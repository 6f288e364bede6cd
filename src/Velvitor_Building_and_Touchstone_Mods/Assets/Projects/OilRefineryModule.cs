/// <summary>
/// Attachment that registers with the host's oil well when attachment completes and unregisters
/// when destroyed. Its activation only sets attachmentActive.
/// </summary>
public class OilRefineryModule : AttachmentBase
{
	public override void OnAttachmentComplete()
	{
		base.OnAttachmentComplete();
		connectedToBuildingModule.oilWellModule.AddOilRefinery(this);
	}

	protected override void OnAttachmentActivate()
	{
		if (attachmentBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			return;
		}
		attachmentActive = true;
	}

	protected override void OnAttachmentDeactivate()
	{
		if (attachmentActive)
		{
			attachmentActive = false;
		}
	}

	public void OnDestroy()
	{
		if (connectedToBuildingModule != null)
		{
			// The well's list holds building modules, so this refinery's own building module is
			// removed, not the component.
			connectedToBuildingModule.oilWellModule.oilRefineryBuildingModules.Remove(attachmentBuildingModule);
			connectedToBuildingModule.attachmentModules.Remove(this);
		}
	}
}
