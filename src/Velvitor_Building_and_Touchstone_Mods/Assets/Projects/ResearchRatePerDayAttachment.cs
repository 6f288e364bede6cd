/// <summary>
/// Attachment that adds flatRatePerDay to the host research module's attachmentFlatRate once its
/// own building is complete. Two active attachments of 10 add 20, and deactivation subtracts the
/// amount once.
/// </summary>
public class ResearchRatePerDayAttachment : AttachmentBase
{
	public float flatRatePerDay;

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
		connectedToBuildingModule.researchModule.attachmentFlatRate += flatRatePerDay;
	}

	protected override void OnAttachmentDeactivate()
	{
		if (attachmentActive)
		{
			attachmentActive = false;
			connectedToBuildingModule.researchModule.attachmentFlatRate -= flatRatePerDay;
		}
	}
}
