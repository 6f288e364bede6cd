/// <summary>
/// Applies a breakthrough to the configured tech tree item through the tech tree controller when
/// triggered.
/// </summary>
public class TechTreeBreakthroughOutcome : EventOutcome
{
    public TechTreeItem techTreeItem;
    public override void TriggerOutcome(string eventName)
    {
        SceneReferenceController.SR.techTreeController.ApplyBreakthroughToTechTreeItem(techTreeItem);
    }
}
