/*
 * On activation, writes foodToTriggerAmount into the activation message's injected text values. It
 * then subscribes the inherited ResourceObjectiveCheck to resource-list changes, and that check
 * fires the outcome once the configured resourceCapacity amount is reached.
 */
using System.Collections.Specialized;
using UnityEngine;

public class CollectFoodObjective : ResourceCollectionEvent
{
    public int foodToTriggerAmount;

    public override void ActivateEvent()
    {
        this.eventActivateMessage.messageBodyTextValuesForInjection = new string[] { foodToTriggerAmount.ToString() };
        SceneReferenceController.SR.resourceController.allResources.CollectionChanged += new NotifyCollectionChangedEventHandler(ResourceObjectiveCheck);
    }

    public override void ActivateOutcome()
    {
        base.ActivateOutcome();
    }
}
