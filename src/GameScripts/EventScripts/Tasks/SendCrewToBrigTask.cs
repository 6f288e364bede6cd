/*
 * Asks the player to send the crew member marked aggressive by the parent aggression event to the
 * brig. TaskEnter takes that crew member from the parent, puts their names into the task text and
 * completes if they already have a prison role. Otherwise it watches the prisoned crew collection
 * and highlights them in crew lists. The crew member's ID is saved so LoadData can find them
 * again.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;


public class SendCrewToBrigTask : EventTaskBase
{
    private Crew aggressiveCrew;

    public override void TaskEnter()
    {
        // The parent objective must be an AggressionInjuryEvent, or the cast throws.
        aggressiveCrew = ((AggressionInjuryEvent)parentObjective).aggressiveCrew;
        shortDescriptionKey = Assets.SimpleLocalization.LocalizationManager.Localize(shortDescriptionKey, new object[] { aggressiveCrew.crewFirstName, aggressiveCrew.crewLastName });

        if(aggressiveCrew.crewPrisonRole != null)
        {
            TaskComplete();
            return;
        }

        SceneReferenceController.SR.crewManager.allPrisonedCrew.CollectionChanged += CheckCrewPrisoned;

        SceneReferenceController.SR.menuController.menuControllerClickableObject.CrewListCreated += SetCrewHighlight;
    }

    private void SetCrewHighlight(List<CrewListingInfo> crewInfo, BuildingRole selectedBuildingRole)
    {
        // Highlights only when no role is selected or the selected role is the prisoner role.
        if (selectedBuildingRole != null && selectedBuildingRole.roleType != RoleType.Prisoner)
        {
            return;
        }
        for (int i = 0; i < crewInfo.Count; i++)
        {
            // Matches by crewRefUID and highlights only the first hit, at its index in the list.
            if (crewInfo[i].crew.crewRefUID == aggressiveCrew.crewRefUID)
            {
                SceneReferenceController.SR.menuController.menuControllerClickableObject.HighlightCrewInExternalList(i, true);
                return;
            }
        }
    }

    private void CheckCrewPrisoned(object sender, NotifyCollectionChangedEventArgs args)
    {
        var newItems = args.NewItems;
        if (newItems != null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                if(((Crew)newItems[i]).crewRefUID == aggressiveCrew.crewRefUID)
                {
                    TaskComplete();
                    return;
                }
            }
        }
    }

    public override void TaskComplete()
    {
        // Does not call the base completion; it detaches both handlers and activates the parent
        // objective's outcome with true.
        SceneReferenceController.SR.crewManager.allPrisonedCrew.CollectionChanged -= CheckCrewPrisoned;
        SceneReferenceController.SR.menuController.menuControllerClickableObject.CrewListCreated -= SetCrewHighlight;
        parentObjective.ActivateOutcome(true);
    }

    public override object SaveData()
    {
        SavableData = new List<object>() { aggressiveCrew.crewRefUID };
        return base.SaveData();
    }

    public override void LoadData(object o)
    {
        base.LoadData(o);
        SaveEntityData data = (SaveEntityData)o;
        if (data.savableData != null && data.savableData.Count > 0)
        {
            // Compares against the stored value's string form. The name text is rebuilt, because
            // it was localized from the key.
            aggressiveCrew = SceneReferenceController.SR.crewManager.allCrew.Where(x=>x.crewRefUID == data.savableData[0].ToString()).FirstOrDefault();
            shortDescriptionKey = Assets.SimpleLocalization.LocalizationManager.Localize(shortDescriptionKey, new object[] { aggressiveCrew.crewFirstName, aggressiveCrew.crewLastName });
        }
    }
}
