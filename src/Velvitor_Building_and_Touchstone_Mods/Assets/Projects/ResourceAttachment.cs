/*
 * Holds a per-day resource increase and a per-resource production multiplier as configuration. Its
 * hooks are empty, so activation applies only the base oxygen and power costs.
 */
using System;

public class ResourceAttachment : AttachmentBase
{
	[Serializable]
	public struct ResourceProductionAttachment
	{
		public ResourceType resourceType;

		public float multiplier;
	}

	public ResourceCapacity resourceIncreasePerDay;

	public ResourceProductionAttachment resourceProductionAttachment;

	public override void OnAttachmentComplete()
	{
	}

	protected override void OnAttachmentActivate()
	{
	}

	protected override void OnAttachmentDeactivate()
	{
	}
}
