/*
 * Decision event tied to a point of interest and, optionally, an exploration submarine.
 * ActivateEventTag registers the event with the event manager, starts or advances its linked
 * objective strand, records the submarine's pilot and puts a status tag on the point of interest;
 * DeactivateEventTag removes that tag. SelectOption then resolves the decision, guarded by
 * eventResolved: it may retire the point of interest, and it either destroys the submarine or
 * completes its expedition. EventComplete reports to the event manager before the base completion
 * runs.
 */
using System;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;

public class POIEvent : EventBase
{
    /// <summary>
    /// When destroySubOnFailure is false, a chance failure still ends the expedition normally
    /// through ExpeditionCompleted instead of destroying the submarine.
    /// </summary>
    [Header("POI Event Properties")]
    public bool destroySubOnFailure = true;


    public ObjectiveEventStrand eventStrandToActivate;
    [HideInInspector]
    public Crew associatedCrew;
    [HideInInspector]
    public bool eventComplete;
    /// <summary>
    /// eventResolved keeps SelectOption's resolution from running again. [NonSerialized] keeps it
    /// out of Unity serialization, so it is false on each newly loaded instance.
    /// </summary>
    [NonSerialized]
    public bool eventResolved;

    [SerializeField] private bool unlocksAchievement;
    [SerializeField] private Achievements.Achievement achievementToUnlock;

    public override void SelectOption(int selectedIndex)
    {
        base.SelectOption(selectedIndex);
        if (eventResolved) // Use this to prevent code being executed that is outside the reach of 1 time events.
        {
            return;
        }
        if (decisionMade)
        {
            // This is set if any decision, not only the selected one, failed by chance or has an
            // ignored outcome; either case leaves the point of interest in place.
            bool pointOfInterestChecked = false;
            for (int i = 0; i < decisions.Count; i++)
            {
                if (decisions[i].hasFailedByChance)
                {
                    pointOfInterestChecked = true;
                }

                for (int j = 0; j < decisions[i].outcomes.Count; j++)
                {
                    if (decisions[i].outcomes[j].hasPlayerIgnored)
                    {
                        pointOfInterestChecked = true;
                    }
                }
            }
            if (!pointOfInterestChecked)
            {
                SceneReferenceController.SR.menuController.menuControllerClickableObject.CheckActivePOIUI(pointOfInterest);

                // There are three ways out: onCompleteDestroyGameobject wins and destroys the
                // object; otherwise the point of interest is marked completed and unregistered;
                // or, with onCompleteKeepActive, it stays registered.
                if (pointOfInterest.onCompleteDestroyGameobject)
                {
                    SceneReferenceController.SR.pointOfInterestController.RemovePointOfInterest(pointOfInterest);
                    Destroy(pointOfInterest.gameObject);
                }
                else if (!pointOfInterest.onCompleteKeepActive)
                {
                    pointOfInterest.poiCompleted = true;
                    SceneReferenceController.SR.pointOfInterestController.RemovePointOfInterest(pointOfInterest);
                }
            }

            // The range check stops decisions[selectedIndex] being read past the end of the list.
            // A submarine whose chosen decision failed by chance is destroyed, and any other
            // submarine finishes its expedition.
            if (destroySubOnFailure && explorationSubmarineModule != null && selectedIndex < decisions.Count && decisions[selectedIndex].hasFailedByChance)
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_SubDestroyedAlert",explorationSubmarineModule.subName), OutcomePanels.Negative);
                SceneReferenceController.SR.controllableUnitManager.DestroyControllableUnit(explorationSubmarineModule.controllableUnit, false, true, false);
            }
            else if (explorationSubmarineModule != null)
            {
                SceneReferenceController.SR.explorationManager.ExpeditionCompleted(explorationSubmarineModule.controllableUnit);
            }

            if (hasTimeLimitToOpen)
            {
                SceneReferenceController.SR.menuController.menuControllerMessagingSystem.ResetTimedFillImage(this);
            }

            eventResolved = true;
        }
        else
        {
            // With no decision made, the event completes here only if it has no objective tasks.
            if (allObjectiveTasks.Count == 0)
            {
                EventComplete();
            }
        }
    }

    public override void EventComplete()
    {
        // Reports the completion by uniqueID before the base completion runs.
        SceneReferenceController.SR.eventManager.POIEventCompleted(uniqueID);
        base.EventComplete();
    }

    public override void ActivateEventTag(EventManager eventManger)
    {
        if (unlocksAchievement)
        {
            Achievements.AchievementManager.UnlockAchievement(achievementToUnlock);
        }
        if (eventStrandToActivate != null)
        {
            // A running strand with the same unique ID is looked up first, so reactivation
            // advances the existing strand instead of adding it again.
            ObjectiveEventStrand eventStrand = SceneReferenceController.SR.eventTriggerManager.currentActiveObjectiveEventStrands.FirstOrDefault(
                x => x.eventStrandUniqueID == eventStrandToActivate.eventStrandUniqueID);
            if (eventStrand == null)
            {
                SceneReferenceController.SR.eventTriggerManager.AddStrand(eventStrandToActivate);
                // The list is searched again after AddStrand so the step counter advances on the
                // entry the manager holds; if the strand is still not found,
                // parentObjectiveEventStrand becomes null.
                eventStrand = SceneReferenceController.SR.eventTriggerManager.currentActiveObjectiveEventStrands.FirstOrDefault(
                    x => x.eventStrandUniqueID == eventStrandToActivate.eventStrandUniqueID);
            }

            if (eventStrand != null)
            {
                eventStrand.currentStepInObjectiveStrand++;
            }
            parentObjectiveEventStrand = eventStrand;
        }

        eventManger.currentPOIEvents.Add(this);

        if (explorationSubmarineModule != null)
        {
            // The first submarine role with a crew member counts as the pilot; if no role is
            // crewed, associatedCrew keeps its previous value.
            BuildingRole pilotInRole = explorationSubmarineModule.submarineRoles.FirstOrDefault(x => x.crewMemberInRole != null);
            if (pilotInRole != null)
            {
                associatedCrew = pilotInRole.crewMemberInRole;
            }
        }

        // The tag is keyed by this event's uniqueID and carries the message type of
        // eventActivateMessage as an int.
        pointOfInterest.AddStatusTag(TagType.ObjectTag, uniqueID, 99, SubTagTypes.PointOfInterestEvent, pointOfInterest.gameObject,
            pointOfInterest.transform.position, (int)eventActivateMessage.messagetype,
            uniqueID);
        SceneReferenceController.SR.gameAudioController.emergentEventAudio.Play();
    }

    public override void DeactivateEventTag()
    {
        if (pointOfInterest != null)
        {
            // Removal is keyed by the uniqueID of the event currently selected in the messaging
            // system, not by this event's own uniqueID.
            pointOfInterest.RemoveObjectStatusTag(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.uniqueID);
        }
    }
}
