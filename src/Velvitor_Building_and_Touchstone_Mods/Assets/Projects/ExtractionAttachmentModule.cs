/// <summary>
/// Attachment that raises the production manager's global extraction multiplier by
/// extractionRateMultilpier while active.
/// </summary>
public class ExtractionAttachmentModule : AttachmentBase
{
	public float extractionRateMultilpier;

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
		// The multiplier is scene-wide, so two active attachments of 0.25 together raise it by
		// 0.5.
		SceneReferenceController.SR.productionManager.globalExtractionMultiplier += extractionRateMultilpier;
	}

	protected override void OnAttachmentDeactivate()
	{
		if (attachmentActive)
		{
			attachmentActive = false;
			SceneReferenceController.SR.productionManager.globalExtractionMultiplier -= extractionRateMultilpier;
		}
	}
}
