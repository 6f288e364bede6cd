/// <summary>
/// Attachment that adds moduleMultiplier to the host research module's moduleMultiplier once its
/// own building is complete. Deactivation subtracts it if it was applied, and destruction drops
/// this component from the host's attachmentModules.
/// </summary>
public class AdvancedResearchAttachmentModule : AttachmentBase
{
	public float moduleMultiplier;

	public override void OnAttachmentComplete()
	{
	}

	protected override void OnAttachmentActivate()
	{
		if (attachmentBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			return;
		}
		attachmentActive = true;
		connectedToBuildingModule.researchModule.moduleMultiplier += moduleMultiplier;
	}

	protected override void OnAttachmentDeactivate()
	{
		if (attachmentActive)
		{
			connectedToBuildingModule.researchModule.moduleMultiplier -= moduleMultiplier;
		}
	}

	public void OnDestroy()
	{
		if (connectedToBuildingModule != null)
		{
			connectedToBuildingModule.attachmentModules.Remove(this);
		}
	}
}
