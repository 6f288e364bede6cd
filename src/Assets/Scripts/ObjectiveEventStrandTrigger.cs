/*
 * Base trigger: a subclass hooks a game event in SubscribeTrigger and calls
 * ActivateAssociatedEventStrand when its condition holds. The base marks itself complete and hands
 * its strand to the event trigger manager, and isComplete is saved and restored through a boxed
 * struct.
 */
using UnityEngine;

public class ObjectiveEventStrandTrigger : ScriptableObject, ISaveable
{
    [System.NonSerialized]
    public bool isComplete;
    
    public virtual void SubscribeTrigger()
    {
    }
    
    public ObjectiveEventStrand associatedObjectiveEventStrand;
    
    public virtual void ActivateAssociatedEventStrand()
    {
            isComplete = true;
            // The strand is added before CheckObjectiveEventStrands runs, so that check already
            // sees it.
            SceneReferenceController.SR.eventTriggerManager.AddStrand(associatedObjectiveEventStrand , false);
            SceneReferenceController.SR.eventTriggerManager.CheckObjectiveEventStrands();

    }

    public object SaveData()
    {
        var saveData = new SavableEntityData()
        {
            isComplete = isComplete
        };
        return saveData;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData entityData = (SavableEntityData) loadData;
        isComplete = entityData.isComplete;
    }

    [System.Serializable]
    public struct SavableEntityData
    {
        public bool isComplete;
    }
}
