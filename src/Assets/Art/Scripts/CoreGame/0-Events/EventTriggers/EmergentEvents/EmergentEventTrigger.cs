/*
 * Base asset for triggers that start an emergent event. SubscribeTrigger and GetTargetBuilding are
 * empty virtual hooks, and the base GetTargetBuilding returns null. ActivateAssociatedEvent marks
 * the trigger complete, instantiates a copy of associatedEvent, gives the copy the target building
 * and queues it with the event manager. Only isComplete is saved and restored.
 */
using UnityEngine;

public class EmergentEventTrigger : ScriptableObject, ISaveable
{
    [System.NonSerialized] public bool isComplete; //Once true, don't evaluate again
    public EmergentEvent associatedEvent;
    
    public virtual void SubscribeTrigger() { }

    public virtual BuildingModule GetTargetBuilding()
    {
        return null;
    }

    public void ActivateAssociatedEvent()
    {
        isComplete = true;

        // A copy is queued so the building is not written onto the shared associatedEvent asset.
        // With the base GetTargetBuilding the copy's building is null, and
        // EmergentEvent.ActivateEventTag then picks its own target.
        EmergentEvent _EmergentEvent = (EmergentEvent)CreateCopyScriptableObject(associatedEvent);
        _EmergentEvent.associatedBuilding = GetTargetBuilding();

        SceneReferenceController.SR.eventManager.AddEventToQueue(_EmergentEvent);
    }

    #region Util Functions

    public Object CreateCopyScriptableObject(Object SC)
    {
        return Object.Instantiate(SC);
    }

    //ISaveable Interface
    public object SaveData()
    {
        SavableEntityData savableEntityData = new SavableEntityData()
        {
            isComplete = isComplete
        };
        return savableEntityData;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData savableEntityData = (SavableEntityData)loadData;
        isComplete = savableEntityData.isComplete;
    }

    [System.Serializable]
    public struct SavableEntityData
    {
        public bool isComplete;
    }

    #endregion
}
