/*
 * Asks the player to grow the crew by a set amount and shows progress in the objective text.
 * TaskEnter fixes the goal and localizes the task and message texts with the amount and a
 * "(current/goal)" counter. It then refreshes the objective UI and either completes at once or
 * follows crew collection changes. The goal is saved and restored, so a loaded game keeps the same
 * target.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Assets.SimpleLocalization;
using UnityEngine;


public class PopulationTaskBase : EventTaskBase
{
    /// <summary>
    /// -1 means not set, and TaskEnter then computes the goal; a loaded or preset non-negative
    /// value is kept.
    /// </summary>
    public int populationGoal = -1;
    public int populationIncreaseAmount = 3;

    /// <summary>
    /// Holds the unlocalized key, because shortDescriptionKey is overwritten with localized text
    /// and UpdateCounter needs the key again.
    /// </summary>
    private string keyFormat = "";

    public override void TaskEnter()
    {
        if(populationGoal < 0)
        {
            CalculatePopulationGoal();
        }

        keyFormat = shortDescriptionKey;
        shortDescriptionKey = LocalizationManager.Localize(keyFormat, new object[] { string.Format("{0}", populationIncreaseAmount), string.Format("({0}/{1})", SceneReferenceController.SR.crewManager.allCrew.Count, populationGoal) });
        string messageBodyKeyFormat = parentObjective.eventActivateMessage.messageBodyTextKey;
        parentObjective.eventActivateMessage.messageBodyTextKey = LocalizationManager.Localize(messageBodyKeyFormat, new object[] { string.Format("{0}", populationIncreaseAmount) });
        SceneReferenceController.SR.menuController.menuControllerObjective.UpdateObjectiveTrackedInfo(parentObjective);
        SceneReferenceController.SR.menuController.menuControllerObjective.UpdateEventTaskUI(parentObjective);

        if (SceneReferenceController.SR.crewManager.allCrew.Count >= populationGoal)
        {
            TaskComplete();
            return;
        }

        SceneReferenceController.SR.crewManager.allCrew.CollectionChanged += PopulationCheck;
    }

    private void CalculatePopulationGoal()
    {
        // Example: 5 crew with an increase of 3 gives a goal of 8, shown as "(5/8)".
        populationGoal = SceneReferenceController.SR.crewManager.allCrew.Count + populationIncreaseAmount;
    }

    public void PopulationCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        var newItems = args.NewItems;
        // The counter refreshes on every change, removals included, but completion is tested only
        // when crew were added.
        UpdateCounter();
        if (newItems != null && SceneReferenceController.SR.crewManager.allCrew.Count >= populationGoal)
        {
            TaskComplete();
        }
    }

    private void UpdateCounter()
    {
        shortDescriptionKey = LocalizationManager.Localize(keyFormat, new object[] { string.Format("{0}", populationIncreaseAmount), string.Format("({0}/{1})", SceneReferenceController.SR.crewManager.allCrew.Count, populationGoal) });
        SceneReferenceController.SR.menuController.menuControllerObjective.UpdateObjectiveTrackedInfo(parentObjective);
        SceneReferenceController.SR.menuController.menuControllerObjective.UpdateEventTaskUI(parentObjective);
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.crewManager.allCrew.CollectionChanged -= PopulationCheck;
    }

    public override object SaveData()
    {
        // Filled before the base call; LoadData reads the goal back from index 0 as an int.
        SavableData = new List<object>() { populationGoal };
        return base.SaveData();
    }

    public override void LoadData(object loadData)
    {
        SaveEntityData data = (SaveEntityData)loadData;
        if (data.savableData != null)
        {
            populationGoal = (int)data.savableData[0];
        }

        base.LoadData(loadData);
    }
}
