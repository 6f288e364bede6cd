/*
 * A primary attack that destroys one mining drone. Entry requires that the manager's drone flag is
 * not set, that at least one biome has been discovered, and that an attackable mining drone
 * exists. The sequence waits up to 30 seconds for a drone that is not lit, then queues a copy of
 * the first-time event and marks the spot with a sonar-tagged destroyed-drone point of interest.
 * It then destroys the drone and sets the manager's flag, so the attack no longer qualifies.
 * isFinished is set on every path that ends the attack.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ThreatDroneAttack : ThreatPrimaryAttack
{
    [System.Serializable]
    public struct SaveEntityData
    {
        public bool targetDestroyed;
        public string targetID;
    }
    public EmergentEvent firstTimeEvent;
    bool isFinished;

    [System.NonSerialized]
    public bool targetDestroyed;
    ControllableUnit target = null;

    private const float MaxTime = 30;

    ControllableUnit GetTargetBuilding(ThreatManager manager = null)
    {
        // A null argument falls back to the stored Manager, so callers can pass a manager
        // explicitly before Manager is set.
        if (manager == null)
        {
            manager = Manager;
        }
        return manager.attackableControllableUnits.Where(x => x.submarineType == SubmarineType.MiningDrone).FirstOrDefault();
    }

    public override bool EntryValidityCheck(ThreatManager manager)
    {
        if (manager == null)
        {
            manager = Manager;
        }

        if(manager.droneDestroyedEventHasOccured)
        {
            return false;
        }
        if (SceneReferenceController.SR.biomeController.DiscoveredBiomes < 1)
        {
            return false;
        }
        // The drone found here is cached in target, but AttackSequence looks it up again.
        target = GetTargetBuilding(manager);
        return (target != null);
    }

    protected override bool CheckFinishConditions()
    {
        return isFinished;
    }

    protected override void EnterEffect()
    {
        
        // The entry checks run again here; if either no longer holds, the attack ends at once
        // without starting the sequence.
        if (SceneReferenceController.SR.biomeController.DiscoveredBiomes < 1)
        {
            isFinished = true;
            return;
        }
        if(Manager.droneDestroyedEventHasOccured)
        {
            
            isFinished = true;
            return;
        }
       
        Manager.StartCoroutine(AttackSequence());
    }

    private IEnumerator AttackSequence()
    {
        float attackTime = 0;

        target = GetTargetBuilding(Manager);
        // Re-queries the drone every frame and adds deltaTime. The loop ends when an unlit drone
        // is found or 30 seconds pass, so a drone that is still lit at the timeout is attacked
        // anyway.
        while((target == null || target.IsLit) && attackTime < MaxTime)
        {
            yield return null;
            target = GetTargetBuilding(Manager);
            attackTime += Time.deltaTime;
        }
        if(target == null)
        {
            isFinished = true;
            yield break;
        }
        var e =  Instantiate(firstTimeEvent);
        // If the drone-to-relay-to-building chain can't be followed, associatedBuilding is left
        // unset and the sequence continues.
        try
        {
            e.associatedBuilding = target.miningSubmarineModule.targetMiningRelayModule.buildingModule;
        }
        catch (System.Exception)
        {
		}
        
        SceneReferenceController.SR.eventManager.AddEventToQueue(e);
        Vector3 dronePos = target.transform.position;
        PointOfInterest toShow;
        // If sampling the height throws, dronePos keeps the drone's own height.
        try
        {
            float y = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(dronePos);
            dronePos = new Vector3(dronePos.x, y, dronePos.z);
        }
        catch (System.Exception)
        {
			//y is already set don't worry
		}
        toShow = SceneReferenceController.SR.terrainGenerator.SpawnPointOfInterest(PointOfInterestTypes.DestroyedDrone, dronePos).GetComponent<PointOfInterest>();
        if (toShow != null)
        {
            toShow.IsTaggedBySonar = true;
            SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Add(toShow);
			
		}
        try
        {
            // A failure while destroying the drone is ignored, and the finish flags below are
            // still set.
            SceneReferenceController.SR.controllableUnitManager.DestroyControllableUnit(target, false, false, false);
        }
        catch (System.Exception)
        {
        }

        targetDestroyed = true;
        Manager.droneDestroyedEventHasOccured = true;
        isFinished = true;
    }

    protected override void UpdateEffect()
    {
    }

    protected override void ExitEffect()
    {
        if(targetDestroyed)
        {
            Debug.Log("Try Fire Event");
        }
    }

    /// <summary>
    /// Once the drone is destroyed, only the flag is saved. Otherwise the drone's ID is saved, or
    /// an empty string if no drone has been found.
    /// </summary>
    public override object SaveData()
    {
        if(targetDestroyed)
        {
            return new SaveEntityData()
            {
                targetDestroyed = true
            };
        }
        string id = target != null ? target.savableEntity.uniqueID : string.Empty;
        return new SaveEntityData()
        {
            targetDestroyed = false,
            targetID = id
        };
    }

    public override void LoadData(object saveData)
    {
        SaveEntityData loadedData = (SaveEntityData)saveData;
        // A destroyed target or a missing ID loads as finished. Otherwise the drone is looked up
        // by ID, and a drone that no longer exists also ends the attack.
        if(loadedData.targetDestroyed || string.IsNullOrEmpty(loadedData.targetID))
        {
            isFinished = true;
            return;
        }
        target = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.savableEntity.uniqueID == loadedData.targetID).FirstOrDefault();
        if(target == null)
        {
            isFinished = true;
        }
    }
}
