/*
 * Helper that a research attachment switches on and off to shift one of the research manager's
 * multipliers, either power or capture rate, chosen by researchAttachmentEffectorCategory.
 */
using UnityEngine;

public class EffectorAttachmentModule : MonoBehaviour
{
	public enum ResearchAttachmentEffectorCategory
	{
		Power,
		CaptureRate
	}

	public float multiplierValue = 0.05f;

	public ResearchAttachmentEffectorCategory researchAttachmentEffectorCategory;

	public void AttachmentActivate()
	{
		switch (researchAttachmentEffectorCategory)
		{
		case ResearchAttachmentEffectorCategory.Power:
			// Activation passes the negated value and deactivation the positive one. With 0.05,
			// the manager receives -0.05 and later +0.05, so the pair cancels out.
			SceneReferenceController.SR.researchManager.AddRemovePowerMultiplier(0f - multiplierValue);
			break;
		case ResearchAttachmentEffectorCategory.CaptureRate:
			SceneReferenceController.SR.researchManager.AddRemoveCaptureRateMultiplier(0f - multiplierValue);
			break;
		}
	}

	public void AttachmentDeactivate()
	{
		switch (researchAttachmentEffectorCategory)
		{
		case ResearchAttachmentEffectorCategory.Power:
			SceneReferenceController.SR.researchManager.AddRemovePowerMultiplier(multiplierValue);
			break;
		case ResearchAttachmentEffectorCategory.CaptureRate:
			SceneReferenceController.SR.researchManager.AddRemoveCaptureRateMultiplier(multiplierValue);
			break;
		}
	}
}
