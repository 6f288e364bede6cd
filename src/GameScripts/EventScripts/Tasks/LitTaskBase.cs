/*
 * Completes once a resource of the chosen type and size is in the lit resources collection.
 * TaskEnter checks the collection first, then follows its change events until a matching resource
 * is added. TaskComplete removes the handler.
 */
using System.Collections.Specialized;
using System.Linq;


public class LitTaskBase : EventTaskBase
{
    public ResourceType taskResourceType;
    public bool islargeResource;

    public override void TaskEnter()
    {
        // Check if objective already done;
        if (SceneReferenceController.SR.resourceManager.litResources.FirstOrDefault(x => x.resourceType == taskResourceType && x.isLargeResourceDeposit == islargeResource) != null)
        {
            TaskComplete();
            return;
        }

        SceneReferenceController.SR.resourceManager.litResources.CollectionChanged += LitResourceCheck;
    }

    public void LitResourceCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        var newItems = args.NewItems;
        // NewItems is null for removals and resets, so only additions can complete the task.
        if (newItems != null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                Resource r = (Resource)newItems[i];
                if (r.resourceType == taskResourceType && r.isLargeResourceDeposit == islargeResource)
                {
                    TaskComplete();
                }
            }
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.resourceManager.litResources.CollectionChanged -= LitResourceCheck;
    }
}
