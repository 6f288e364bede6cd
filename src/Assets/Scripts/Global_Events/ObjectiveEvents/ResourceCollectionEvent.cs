// Ignore Spelling: eventdata

using System.Collections.Specialized;
using UnityEngine;

public class ResourceCollectionEvent : ObjectiveEventBase
{
    [Header("Resource Properties")]
    public ResourceCapacity   resourceCapacity;

    #region ResourceObjective

    /// <summary>
    /// Ignores the change details and reads the list entry indexed by the resource type's enum
    /// value, so a type whose underlying value is 2 reads allResources[2] and compares it with
    /// resourceCapacity.amount.
    /// </summary>
    public void ResourceObjectiveCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (SceneReferenceController.SR.resourceController.allResources[(int)resourceCapacity.resourceType]>=resourceCapacity.amount)
        {
            // Unsubscribes before firing the outcome so later list changes cannot trigger it
            // again.
            SceneReferenceController.SR.resourceController.allResources.CollectionChanged -= ResourceObjectiveCheck;
            ActivateOutcome();
        }
    }
    #endregion ResourceObjective

    #region UpdateInformation
    public void CopyResourceObjectiveInfo(object obj)
    {
        // Copies only resourceCapacity; an object of any other type makes this cast throw.
        ResourceCollectionEvent eventInterface = (ResourceCollectionEvent)obj;
        resourceCapacity = eventInterface.resourceCapacity;
      
    }

    #endregion UpdateInformation

}
