/*
 * A research attachment that, once its building is finished and it is activated, registers itself
 * with the connected building's research module and adds its flat daily rate or its multiplier to
 * that module's totals. Deactivation subtracts the same amount, and an optional effector
 * attachment is switched on and off alongside it. Destruction unregisters it and frees the slot it
 * occupied.
 */
using System.Linq;
using UnityEngine;

public class ResearchAttachmentModule : AttachmentBase
{
	[Tooltip("The desired function of this Research attachment module")]
	public ResearchModuleType type;

	[Header("Rate per day properties")]
	public float flatRate;

	[Header("Multiplier properties")]
	public float baseResearchMultiplier;

	public EffectorAttachmentModule effectorAttachmentModule;

	public override void OnAttachmentComplete()
	{
	}

	protected override void OnAttachmentActivate()
	{
		// Until construction completes, activation does nothing and attachmentActive stays false.
		if (attachmentBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			return;
		}
		// The Contains check keeps the registration list free of duplicates.
		if (!connectedToBuildingModule.researchModule.researchModuleSnapBuildingModules.Contains(this))
		{
			connectedToBuildingModule.researchModule.researchModuleSnapBuildingModules.Add(this);
		}
		attachmentActive = true;
		switch (type)
		{
		case ResearchModuleType.RatePerDay:
			connectedToBuildingModule.researchModule.attachmentFlatRate += flatRate;
			break;
		case ResearchModuleType.Multiplier:
			connectedToBuildingModule.researchModule.baseResearchMultiplier += baseResearchMultiplier;
			break;
		}
		if ((bool)effectorAttachmentModule)
		{
			effectorAttachmentModule.AttachmentActivate();
		}
	}

	protected override void OnAttachmentDeactivate()
	{
		// Subtracting only while active keeps totals balanced: a flatRate of 5 is added once,
		// removed once, net 0.
		if (attachmentActive)
		{
			attachmentActive = false;
			switch (type)
			{
			case ResearchModuleType.RatePerDay:
				connectedToBuildingModule.researchModule.attachmentFlatRate -= flatRate;
				break;
			case ResearchModuleType.Multiplier:
				connectedToBuildingModule.researchModule.baseResearchMultiplier -= baseResearchMultiplier;
				break;
			}
			if ((bool)effectorAttachmentModule)
			{
				effectorAttachmentModule.AttachmentDeactivate();
			}
		}
	}

	public override void OnDestroyAttachmentModule()
	{
		if (!(connectedToBuildingModule != null))
		{
			return;
		}
		connectedToBuildingModule.researchModule.researchModuleSnapBuildingModules.Remove(this);
		if ((from x in connectedToBuildingModule.researchModule.attachmentSlots
			where x.Equals(this)
			select x) != null)
		{
			// The slot is found through ReturnIndexOfAttachment, then marked unsnapped and
			// emptied.
			connectedToBuildingModule.researchModule.attachmentSlots[connectedToBuildingModule.researchModule.ReturnIndexOfAttachment(this)].hasSnapped = false;
			connectedToBuildingModule.researchModule.attachmentSlots[connectedToBuildingModule.researchModule.ReturnIndexOfAttachment(this)].attachedModule = null;
		}
	}

	/// <summary>
	/// Unity calls this when the object is destroyed, so cleanup runs automatically.
	/// </summary>
	public void OnDestroy()
	{
		OnDestroyAttachmentModule();
	}
}
