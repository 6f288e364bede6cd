/*
 * SetUpDynamicObjectiveTask builds the event's single objective task. It takes a copy of the timer
 * task asset, sets that copy's day target to numberOfDaysRequired and localizes its description
 * with the same count. It then swaps the activation message choices and allObjectiveTasks for the
 * new text and the copy.
 */
using UnityEngine;
using Assets.SimpleLocalization;

/// <summary>
/// This event asks for a certain number of days to pass without crew deaths.
/// </summary>
[CreateAssetMenu(fileName = "RequestLessDeathsEvent", menuName = "ScriptableObjects/Events/Objective_Events/RequestLessDeathsEvent")]
public class RequestLessDeathsEvent : ObjectiveEventBase
{
    [Header("Task")]
    [SerializeField] string deathTimerTaskText;
    [SerializeField] TimerTaskBase deathTimerTask;
    [SerializeField] int numberOfDaysRequired;

    public void SetUpDynamicObjectiveTask()
    {
        TimerTaskBase _DeathTimerTask = (TimerTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(deathTimerTask);

        _DeathTimerTask.targetNumberOfDays = numberOfDaysRequired;
        // The key is overwritten with its localized text, but each call starts from a fresh copy
        // of deathTimerTask, so the original key is still there next time.
        _DeathTimerTask.shortDescriptionKey = LocalizationManager.Localize(_DeathTimerTask.shortDescriptionKey, numberOfDaysRequired);
        eventActivateMessage.choiceTextList.Clear();
        eventActivateMessage.choiceTextList.Add(LocalizationManager.Localize(deathTimerTaskText, numberOfDaysRequired));

        allObjectiveTasks.Clear();
        allObjectiveTasks.Add(_DeathTimerTask);
    }
}
