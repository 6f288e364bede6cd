using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is just a tag event. It should be added on top of an existing event where there are other outcome/conditons added.
/// The existing event should also should have the isUnique set to true.
/// This avoids having to create many versions of the same event type. 
/// This event will make an exclamation mark appear.
/// </summary>
public class EmergentEvent : EventBase
{
    public BuildingModule associatedBuilding;

    /// <summary>
    /// Besides marking itself complete, this also ends the parent strand's current step and
    /// notifies the event manager by uniqueID.
    /// </summary>
    public override void EventComplete()
    {
        isCompleted = true;

        if (parentObjectiveEventStrand)
        {
            parentObjectiveEventStrand.currentEventStepComplete = true;
        }

        SceneReferenceController.SR.eventManager.EmergantEventCompleted(uniqueID);
    }

    /// <summary>
    /// Default target; subclasses override this to point at a specific building.
    /// </summary>
    public virtual BuildingModule GetTargetBuilding()
    {
        return SceneReferenceController.SR.buildingManager.centralHubModule;
    }

    public override void ActivateEventTag(EventManager eventManger)
    {          
        // A building already set by a trigger or by EventSpecificConditionsMet is kept.
        if (associatedBuilding == null)
        {
            associatedBuilding = GetTargetBuilding();
            // An override may return null, so fall back to the central hub.
            if (associatedBuilding == null) //last resort, just use central hub.
            {
                associatedBuilding = SceneReferenceController.SR.buildingManager.centralHubModule;
            }
        }

        // Added to the current list on every activation, even when no tag is shown.
        eventManger.currentEmergentEvents.Add(this);

        // The building tag appears only the first time an eventID occurs; later activations with
        // the same eventID add no tag.
        if (!eventManger.ocurredEventIds.Contains(eventID))
        {
            // The tag is keyed by uniqueID, not eventID, so each instance is removed by its own
            // uniqueID.
            associatedBuilding.AddStatusTag(TagType.ObjectTag, uniqueID, 99, SubTagTypes.Crew, associatedBuilding.gameObject, associatedBuilding.transform.position, (int)eventActivateMessage.messagetype, uniqueID);
            eventManger.ocurredEventIds.Add(eventID);
        }
        
        // The sound plays on every activation, whether or not a tag was added.
        SceneReferenceController.SR.gameAudioController.emergentEventAudio.Play();
    }

    /// <summary>
    /// Remove the status tag of the selected event from the associated building.
    /// </summary>
    public override void DeactivateEventTag()
    {
        if (associatedBuilding != null)
        {
           // Removes the tag keyed by the menu's selected event, so this assumes it is called for
           // that event.
           associatedBuilding.RemoveObjectStatusTag(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.uniqueID);
        }
        else
        {
            Debug.LogError($"associatedBuilding of this event is null. Event:{this.eventBaseName}");
        }
    }

    /// <summary>
    /// Call back to override when event option is selected.
    /// </summary>
    public override void SelectOption(int selectedIndex)
    {
        // Base handling runs before the event is taken out of the trigger manager.
        base.SelectOption(selectedIndex);

        //Check if the event is one time. If it is remove it from the trigger manager
        if (isSingleTimeEvent)
        {
            SceneReferenceController.SR.eventTriggerManager.allEmergentEvents.Remove(this);
        }
    }

    //ISaveable Interface

    /// <summary>
    /// Specific Save/Load for each class overriding base class
    /// </summary>
    public override void LoadData(object loadData)
    {
        EmergentEventSavableEntityData savableEntityData = (EmergentEventSavableEntityData)loadData;
        base.LoadData(savableEntityData.eventBaseSavableEntityData);

        // "-1" is the marker SaveData writes when there is no associated building.
        if (savableEntityData.associatedBuildingUID != "-1")
        {
            associatedBuilding = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(savableEntityData.associatedBuildingUID);
        }
    }

    public override object SaveData()
    {
        // Stays "-1" when no building is associated, which LoadData treats as none.
        string associatedBuildingUID = "-1";
        if (associatedBuilding != null)
        {
            associatedBuildingUID = associatedBuilding.savableEntity.uniqueID;
        }

        EmergentEventSavableEntityData emergentEventSavableEntityData = new EmergentEventSavableEntityData()
        {
            eventBaseSavableEntityData = (SavableEntityData)base.SaveData(),
            associatedBuildingUID = associatedBuildingUID
        };

        return emergentEventSavableEntityData;
    }

    [System.Serializable]
    public struct EmergentEventSavableEntityData
    {
        public SavableEntityData eventBaseSavableEntityData;
        public string associatedCrewUID;
        public string associatedBuildingUID;
    }
}
