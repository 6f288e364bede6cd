using UnityEngine;
using Assets.SimpleLocalization;

/// <summary>
/// This event asks for a certain number of food to be collected over a period of time.
/// </summary>
[CreateAssetMenu(fileName = "RequestMoreFoodEvent", menuName = "ScriptableObjects/Events/Objective_Events/RequestMoreFoodEvent")]
public class RequestMoreFoodEvent : ObjectiveEventBase
{
    [Header("Task")]
    [SerializeField] string foodTaskText;
    [SerializeField] ResourceStockpileTaskBase foodTask;

    [SerializeField] float foodGoalMultiplier = 2; //This is how many more food than the obj base num food are required for the task.

    public void SetUpDynamicObjectiveTask()
    {
        //Calc the number of food to collect
        int foodCollectionNum = (int)((SceneReferenceController.SR.crewManager.allCrew.Count + SceneReferenceController.SR.resourceController.TotalFood) * foodGoalMultiplier);
        // The floor only matters when the multiplier is below 1, e.g. 10 crew, 0 food, 0.5 gives
        // 5, raised to 10.
        foodCollectionNum = foodCollectionNum < SceneReferenceController.SR.crewManager.allCrew.Count ? SceneReferenceController.SR.crewManager.allCrew.Count : foodCollectionNum; //make sure the number of food required is never below the number of crew. So atleast everyone gets 1 extra meal =) 

        //Cast and pull the actual SC
        ResourceStockpileTaskBase foodCollTask = (ResourceStockpileTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(foodTask);

        foodCollTask.stockpileAmount = foodCollectionNum;
        // The copy's key is replaced by localized text containing the goal amount.
        foodCollTask.shortDescriptionKey = LocalizationManager.Localize(foodCollTask.shortDescriptionKey, foodCollectionNum);

        // Clear so repeated setup does not stack choice lines.
        eventActivateMessage.choiceTextList.Clear();

        eventActivateMessage.choiceTextList.Add(LocalizationManager.Localize(foodTaskText, foodCollectionNum));

        allObjectiveTasks.Clear();
        allObjectiveTasks.Add(foodCollTask);
    }
}
