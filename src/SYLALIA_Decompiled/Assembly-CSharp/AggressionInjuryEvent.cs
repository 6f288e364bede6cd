/*
 * Models an incident in which one crew member injures another at a building.
 * SetUpAggressionInjuryEvent stores both crew members and the building and fills the four name
 * slots of the activation message. ActivateEvent then applies the injury and building damage and
 * clears the aggression manager's active flag. SaveData writes both crew UIDs and the building's
 * build order, and LoadData resolves them back to scene objects before the base load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;

public class AggressionInjuryEvent : EventBase, ISaveable
{
	public Crew aggressiveCrew;

	private Crew injuredCrew;

	public BuildingModule associatedBuilding;

	private const int BuildingDamageResult = 15;

	private bool hasBeenActivated;

	[SerializeField]
	[Header("Task")]
	private SendCrewToBrigTask sendCrewToBrigTask;

	public void SetUpAggressionInjuryEvent(Crew aggressiveCrew, Crew injuredCrew, BuildingModule assoicatedBuilding)
	{
		this.aggressiveCrew = aggressiveCrew;
		this.injuredCrew = injuredCrew;
		associatedBuilding = assoicatedBuilding;
		eventActivateMessage.messageBodyTextValuesForInjection = new string[4] { aggressiveCrew.crewFirstName, aggressiveCrew.crewLastName, injuredCrew.crewFirstName, injuredCrew.crewLastName };
	}

	public override void ActivateEvent()
	{
		base.ActivateEvent();
		// The injury is skipped when isLoaded is set.
		if (!isLoaded)
		{
			injuredCrew.InjureCrew(-1f);
		}
		// The 15 points of damage apply only when the aggressor's specialist type is not the zero
		// value and the building is not the central hub; this check also runs for loaded events.
		if (aggressiveCrew.crewSpecialistType != 0 && associatedBuilding != SceneReferenceController.SR.buildingManager.centralHubModule)
		{
			associatedBuilding.buildingIntegrity -= 15;
		}
		SceneReferenceController.SR.crewManager.crewAggressionManager.EventActive = false;
	}

	public override void ActivateEventTag(EventManager eventManger)
	{
		associatedBuilding.AddStatusTag(TagType.IncidentTag, uniqueID, 100, SubTagTypes.Crew, associatedBuilding.gameObject, associatedBuilding.transform.position, (int)eventActivateMessage.messagetype, uniqueID, false);
		SceneReferenceController.SR.gameAudioController.emergentEventAudio.Play();
	}

	public override void DeactivateEventTag()
	{
		if (associatedBuilding != null)
		{
			// Removes the tag keyed by the event currently selected in the messaging menu, not by
			// this event's own uniqueID.
			associatedBuilding.RemoveObjectStatusTag(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.uniqueID);
		}
		else
		{
			Debug.LogError("associatedBuilding of this event is null. Event:" + eventBaseName);
		}
	}

	public override bool EventSpecificConditionsMet()
	{
		// Returns false for every call.
		return false;
	}

	public override object SaveData()
	{
		// The order matters: LoadData reads index 0 as the aggressor, 1 as the injured crew member
		// and 2 as the build order.
		SavableData = new List<object> { aggressiveCrew.crewRefUID, injuredCrew.crewRefUID, associatedBuilding.builtOrderID };
		return base.SaveData();
	}

	public override void LoadData(object o)
	{
		SavableEntityData savableEntityData = (SavableEntityData)o;
		try
		{
			// With fewer than three saved entries, the event is marked not loaded instead of being
			// restored.
			if (savableEntityData.saveableData != null && savableEntityData.saveableData.Count > 2)
			{
				aggressiveCrew = SceneReferenceController.SR.crewManager.allCrew.Where((Crew x) => x.crewRefUID == savableEntityData.saveableData[0].ToString()).FirstOrDefault();
				injuredCrew = (from x in SceneReferenceController.SR.crewManager.allCrew
					where x.crewRefUID == savableEntityData.saveableData[1].ToString()
					select x).FirstOrDefault();
				// The (int) cast unboxes, so the stored object must be a boxed int; any other type
				// throws and ends in the catch.
				associatedBuilding = (from x in SceneReferenceController.SR.buildingManager.buildingModules
					where x.builtOrderID == (int)savableEntityData.saveableData[2]
					select x).FirstOrDefault();
				// If either crew lookup finds no match, this line throws, and the catch marks the
				// event not loaded.
				eventActivateMessage.messageBodyTextValuesForInjection = new string[4] { aggressiveCrew.crewFirstName, aggressiveCrew.crewLastName, injuredCrew.crewFirstName, injuredCrew.crewLastName };
				base.LoadData(o);
			}
			else
			{
				isLoaded = false;
			}
		}
		catch (Exception)
		{
			isLoaded = false;
		}
	}
}
