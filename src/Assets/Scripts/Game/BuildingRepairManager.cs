// Description: This class is responsible for managing the repair of buildings in the base. It checks for buildings that need repair and initiates the repair process.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every five seconds after Initialise, this checks the buildings in range of each fully functional
/// command module and hands any at or below the integrity warning threshold to the building manager
/// for repair. The command module list is saved as unique IDs.
/// </summary>
public class BuildingRepairManager : MonoBehaviour, IInitialise, ISaveable
{
    public List<BuildingModule> submarineCommandModules;
    public bool automaticRepairs = true;

    /// <summary>
    /// The wait is created once, so each loop pass reuses the same five-second delay instead of
    /// allocating a new one.
    /// </summary>
    readonly WaitForSeconds repairCheckDelay = new(5f);
    
    /// <summary>
    /// This class never clears the flag, so the check loop keeps running for as long as the
    /// coroutine is alive.
    /// </summary>
    bool coroutineToggle = true;

    /// <summary>
    /// Starts the loop whether the game was loaded or newly started. Calling this twice would start
    /// two loops, checking twice as often.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        StartCoroutine(RepeatedCheckBuildingsToRepair());
    }

    public void ToggleAutomaticRepairs()
    {
        automaticRepairs = !automaticRepairs;
    }

    IEnumerator RepeatedCheckBuildingsToRepair()
    {
        // The first check runs at once, with no delay. Later checks follow every five seconds.
        while (coroutineToggle)
        {
            CheckBuildingsToRepair();
            yield return repairCheckDelay;
        }
    }

    public void CheckBuildingsToRepair()
    {
        // When automatic repairs are toggled off, nothing is marked, but the loop keeps polling.
        if (automaticRepairs)
        {
            for (int i = 0; i < submarineCommandModules.Count; i++)
            {
                if (submarineCommandModules[i].FullyFunctional)
                {
                    for (int j = 0; j < submarineCommandModules[i].submarineCommandModule.inRangeBuildingModules.Count; j++)
                    {
                        // A building qualifies when its integrity is at or below the threshold:
                        // with a threshold of 30, integrity 30 qualifies and 31 does not. Skipping
                        // buildings already MarkedForRepair stops them being sent again on every
                        // pass.
                        if (submarineCommandModules[i].submarineCommandModule.inRangeBuildingModules[j].BuildingIntegrity <= SceneReferenceController.SR.buildingManager.buildingIntegrityWarningThreshold
                            && submarineCommandModules[i].submarineCommandModule.inRangeBuildingModules[j].currentBuildingIntegrityState != BuildingModule.BuildingIntegrityState.MarkedForRepair)
                        {
                            SceneReferenceController.SR.buildingManager.SetBuildingForRepair(submarineCommandModules[i].submarineCommandModule.inRangeBuildingModules[j]);
                        }
                    }
                }
            }
        }
    }

    public object SaveData()
    {
        var subCommandUIDs = new List<string>();

        for (int i = 0; i < submarineCommandModules.Count; i++)
        {
            // Null entries are logged and left out, so the saved ID list can be shorter than the
            // module list.
            if (submarineCommandModules[i] != null)
            {
                subCommandUIDs.Add(submarineCommandModules[i].savableEntity.uniqueID);
            }
            else
            {
                Debug.LogError("BuildingRepairManager trying to add submarineCommandModule that is null");
            }
        }

        var data = new SaveEntityData
        {
            subCommandUIDs = subCommandUIDs
        };

        return data;
    }

    public void LoadData(object loadData)
    {
        var data = (SaveEntityData)loadData;

        // Loaded modules are appended to whatever the list already holds, so entries assigned
        // beforehand remain.
        for (int i = 0; i < data.subCommandUIDs.Count; i++)
        {
            submarineCommandModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.subCommandUIDs[i]));
        }
    }

    [System.Serializable]
    public struct SaveEntityData
    {
        public List<string> subCommandUIDs;
    }
}
