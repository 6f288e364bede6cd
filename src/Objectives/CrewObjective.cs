/*
 * Objective that watches the crew collection once InitialiseObjectiveSubscriptions has been
 * called. On each change it compares the crew count with the scenario's starting crew plus the
 * number needed, and it unsubscribes on an exact match.
 */
using System.Collections.Specialized;
using UnityEngine;

[CreateAssetMenu(fileName = "Create Crew Objective", menuName = "ScriptableObjects/Crew Objective")]
public class CrewObjective : ObjectiveEventBase
{
    [Header("Crew Objective")]
    public int numberOfCrewNeeded;

    public void InitialiseObjectiveSubscriptions()
    {
        SceneReferenceController.SR.crewManager.allCrew.CollectionChanged += CrewObjectiveCheck;
    }

    public void CrewObjectiveCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        int numberOfStartingCrew = Game.current.scenarioSettings.CalculateTotalStartingCrew();
        // Example: with 5 starting crew and 3 needed, this matches only at exactly 8.
        if (SceneReferenceController.SR.crewManager.allCrew.Count == numberOfStartingCrew + numberOfCrewNeeded)
        {
            SceneReferenceController.SR.crewManager.allCrew.CollectionChanged -= CrewObjectiveCheck;
        }
    }
}
