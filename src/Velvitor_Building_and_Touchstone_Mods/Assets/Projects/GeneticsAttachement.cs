/// <summary>
/// Holds a specialist type and a potency buff. Its hooks are empty, so activation applies only the
/// base oxygen and power costs.
/// </summary>
public class GeneticsAttachment : AttachmentBase
{
	public CrewSpecialistType specialistType;

	public float potencyBuff;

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
