/*
 * Completes once the stored amount of one resource type reaches the stockpile amount. This is
 * checked on entry and again on every change to the resource totals.
 */
using System.Collections.Specialized;


public class ResourceStockpileTaskBase : EventTaskBase
{
    public ResourceType taskResourceType;
    public int stockpileAmount;
    public int numberOfBuildings;

    public override void TaskEnter()
    {
        // The resource type's enum value is used as the index into the totals.
        float currentResourceAmount = SceneReferenceController.SR.resourceController.allResources[(int)taskResourceType];
        // Subscribed before the check; if the amount already suffices, TaskComplete detaches the
        // handler right away.
        SceneReferenceController.SR.resourceController.allResources.CollectionChanged += CheckResources;

        if (currentResourceAmount >= stockpileAmount)
        {
            TaskComplete();
            return;
        }
    }

    public void CheckResources(object sender, NotifyCollectionChangedEventArgs args)
    {
        if(SceneReferenceController.SR.resourceController.allResources[(int)taskResourceType] >= stockpileAmount)
        {
            TaskComplete();
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.resourceController.allResources.CollectionChanged -= CheckResources;
    }
}
