using UnityEngine;
using Assets.SimpleLocalization;

/// <summary>
/// This event asks for a certain number of living quarters to be constructed.
/// </summary>
[CreateAssetMenu(fileName = "RequestMoreHousingEvent", menuName = "ScriptableObjects/Events/Objective_Events/RequestMoreHousingEvent")]
public class RequestMoreHousingEvent : ObjectiveEventBase
{
    [Header("Task")]
    [SerializeField] string housingTaskText;
    [SerializeField] ResidentialModuleBuildingTask livingQuartersTask;

    [SerializeField] float livingQuartersGoalMultiplier = 1.2f; //This is how many more living quarters than (No. crew / 4) are required for the task.

    public void SetUpDynamicObjectiveTask()
    {
        //Calc the number of living quarters to construct.
        int quartersNum = SceneReferenceController.SR.crewManager.allCrew.Count / 4; //Since we need atleast 4 crew per living quarters
        // Truncated again: 10 crew gives 2 * 1.2 = 2.4, so 2; 20 crew gives 5 * 1.2 = 6.
        quartersNum = (int)(quartersNum * livingQuartersGoalMultiplier);
        // Fewer than 4 crew would otherwise ask for zero quarters.
        quartersNum = quartersNum < 1 ? 1 : quartersNum;

        //Cast and pull the actual SC
        ConstructionTaskBase livQuarterTask = (ConstructionTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(livingQuartersTask);

        livQuarterTask.targetNumberOfBuildings = quartersNum;
        livQuarterTask.shortDescriptionKey = LocalizationManager.Localize(livQuarterTask.shortDescriptionKey, quartersNum);

        eventActivateMessage.choiceTextList.Clear();

        eventActivateMessage.choiceTextList.Add(LocalizationManager.Localize(housingTaskText, quartersNum));

        allObjectiveTasks.Clear();
        allObjectiveTasks.Add(livQuarterTask);
    }
}
