using UnityEngine;
using Assets.SimpleLocalization;

/// <summary>
/// This event asks for a certain number of oxygen modules to be constructed.
/// </summary>
[CreateAssetMenu(fileName = "RequestMoreO2Event", menuName = "ScriptableObjects/Events/Objective_Events/RequestMoreO2Event")]
public class RequestMoreO2Event : ObjectiveEventBase
{
    [Header("Task")]
    [SerializeField] string o2TaskText;
    [SerializeField] string o2TaskTextSingular;
    [SerializeField] ConstructionTaskBase o2Task;

    [SerializeField] float averageO2PerGenerator = 10; //One fully upgraded oxygen generator should be able to meet what each 10 extra modules require. This ignores the multipliers of other supporting modules.

    public void SetUpDynamicObjectiveTask()
    {
        //Calc the number of O2 to add
        int reqO2 = 0;
        int numberOfExistingGeneratorsAdded = 0;

        for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
        {
            // The central hub's oxygen need is left out of the total.
            if (SceneReferenceController.SR.buildingManager.buildingModules[i].buildingType == BuildingTypesEnum.CentralHub) { continue; }

            if (SceneReferenceController.SR.buildingManager.buildingModules[i].requiresOxygen)
            {
                // Generators that need oxygen add to the total and are also counted so they can be
                // subtracted below.
                if (SceneReferenceController.SR.buildingManager.buildingModules[i].buildingType == BuildingTypesEnum.OxygenGenerator)
                {
                    numberOfExistingGeneratorsAdded++; //account for the generators being added to the req o2
                }
                // Each module's requirement is truncated to an int before summing.
                reqO2 += (int)SceneReferenceController.SR.buildingManager.buildingModules[i].RequiredOxygen;
            }
        }

        // Float division then truncation: a total of 45 with 10 per generator gives 4, minus 1
        // counted generator leaves 3.
        reqO2 = ((int)(reqO2 / averageO2PerGenerator)) - numberOfExistingGeneratorsAdded;
        // A zero or negative result, when counted generators exceed the estimate, becomes one.
        reqO2 = reqO2 < 1 ? 1 : reqO2; //make sure we are always require atleast one extra

        //Cast and pull the actual SC
        ConstructionTaskBase o2ModuleTask = (ConstructionTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(o2Task);

        o2ModuleTask.targetNumberOfBuildings = reqO2;
        o2ModuleTask.shortDescriptionKey = LocalizationManager.Localize(o2ModuleTask.shortDescriptionKey, reqO2);

        eventActivateMessage.choiceTextList.Clear();
        eventActivateMessage.choiceTextList.Add(LocalizationManager.Localize(o2TaskText, reqO2));

        allObjectiveTasks.Clear();
        allObjectiveTasks.Add(o2ModuleTask);
    }
}
