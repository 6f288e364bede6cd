using UnityEngine;
using Assets.SimpleLocalization;

/// <summary>
/// This event asks for a certain number of light modules to be brought online.
/// </summary>
[CreateAssetMenu(fileName = "RequestMoreLightsEvent", menuName = "ScriptableObjects/Events/Objective_Events/RequestMoreLightsEvent")]
public class RequestMoreLightsEvent : ObjectiveEventBase
{
    [Header("Task")]
    [SerializeField] string lightsTaskText;
    [SerializeField] LightModuleBringOnlineTask lightsTask;

    [SerializeField] int numberOfUnlitBuildingsPerLight = 5; //for every # of unlit buildings we should require 1 torch

    public void SetUpDynamicObjectiveTask()
    {
        //Calc the number of lights to bring online.
        int torchNum = 0;

        // Count unlit modules, skipping the destroyed central hub.
        for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
        {
            if (SceneReferenceController.SR.buildingManager.buildingModules[i].buildingType == BuildingTypesEnum.DestroyedCentralHub) { continue; }

            if (!SceneReferenceController.SR.buildingManager.buildingModules[i].Lit)
            {
                torchNum++;
            }
        }

        // Must be non-zero or this division throws; 12 unlit with 5 per light gives 2, and 4 unlit
        // gives 0.
        torchNum /= numberOfUnlitBuildingsPerLight;
        // A zero result from few unlit modules is raised to one light.
        torchNum = torchNum < 1 ? 1 : torchNum;

        //Cast and pull the actual SC
        LightModuleBringOnlineTask lightModuleOnlineTask = (LightModuleBringOnlineTask)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(lightsTask);

        lightModuleOnlineTask.targetNumberOfBuildings = torchNum;
        lightModuleOnlineTask.shortDescriptionKey = LocalizationManager.Localize(lightModuleOnlineTask.shortDescriptionKey, torchNum);

        eventActivateMessage.choiceTextList.Clear();

        eventActivateMessage.choiceTextList.Add(LocalizationManager.Localize(lightsTaskText, torchNum));

        allObjectiveTasks.Clear();
        allObjectiveTasks.Add(lightModuleOnlineTask);
    }
}
