/*
 * A primary attack that picks a building whose nearby lights are all incandescent. It flickers
 * those lights, rumbles the building, fades the emission of the building and its connected tunnels
 * to zero, and then destroys the building. A candidate must not be lit by UV, must have at least
 * one light in range, and every light in range must be incandescent; one such building is chosen
 * at random. targetModules always holds the chosen building at index 0, followed by its tunnel
 * parents. Until the building is destroyed, saves keep the target and light IDs, and loading
 * rebuilds the same lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class ThreatLightFlickerAttack : ThreatPrimaryAttack
{
    [System.Serializable]
    public struct SaveEntityData
    {
        public bool targetBuildingDestroyed;
        public string targetBuildingID;
        public string[] targetLightsID;
    }

    bool targetBuildingDestroyed;
    bool isFinished;

    private List<BuildingModule> targetModules;
    private List<BuildingModule> targetTunnels;

    private List<BuildingModule> targetLights;

    private BuildingModule GetTargetBuilding(ThreatManager manager = null)
    {
        if(manager == null)
        {
            manager = Manager;
        }

        var potentialBuildingsToAttack = manager.GetAllTargetableBuildings(new List<BuildingTypesEnum>() { 
            BuildingTypesEnum.MiniHub, BuildingTypesEnum.IncandescentLight, BuildingTypesEnum.CentralHub, BuildingTypesEnum.DestroyedCentralHub, BuildingTypesEnum.TimedIcon }, false);

        var potenetialPreCull = potentialBuildingsToAttack.Where(x => !x.litByUV).ToList();



        List<BuildingModule> potentailStandardBuildingsToTarget = new List<BuildingModule>();
        bool allLightsAreUnAttackable;

        foreach (var building in potenetialPreCull)
        {
            var lights = SceneReferenceController.SR.areaLightManager.FindAllLightsInRange(building);
            // A building with no light in range is never a candidate.
            if (lights.Count > 0)
            {
                allLightsAreUnAttackable = true;
                foreach(var light in lights)
                {
                    // A single light of any other type rules the building out.
                    if(light.buildingType != BuildingTypesEnum.IncandescentLight)
                    {
                        allLightsAreUnAttackable = false;
                        break;
                    }
                }
                if(allLightsAreUnAttackable)
                {
                    potentailStandardBuildingsToTarget.Add(building);
                }
            }
        }


        if (potentailStandardBuildingsToTarget.Any())
        {
            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // Count minus 1 can be chosen.
            return potentailStandardBuildingsToTarget[Random.Range(0, potentailStandardBuildingsToTarget.Count)];
        }

        return null;
    }

    public override bool EntryValidityCheck(ThreatManager Manager)
    {
        return GetTargetBuilding(Manager) != null;
    }

    protected override bool CheckFinishConditions()
    {
        return isFinished;
    }

    protected override void EnterEffect()
    {
        // The random choice here can differ from the building EntryValidityCheck found. Index 0 is
        // used right away, so a building must be returned.
        targetModules = new List<BuildingModule>() 
        {
            GetTargetBuilding()
        };

        targetTunnels = targetModules[0].GetConnectedTunnelParents();
        for (int i = 0; i < targetTunnels.Count; i++)
        {
            // Contains keeps each module once, even when the tunnel list includes the target or
            // repeats a building.
            if (!targetModules.Contains(targetTunnels[i]))
            {
                targetModules.Add(targetTunnels[i]);
            }
        }

        // Lights are gathered around the target only, not around its tunnels.
        targetLights = SceneReferenceController.SR.areaLightManager.FindAllLightsInRange(targetModules[0]);


        Manager.StartCoroutine(AttackSequence());
    }

    IEnumerator AttackSequence()
    {
        // Timeline: 2 s flicker, 1 s rumble, two 1 s fades, a 3 s wait, destruction, another 3 s
        // wait, then the lights turn back on, about 11 seconds in all.
        float flickerDur = 2;
        float rumbleDur = 1;
        float WaitToDestroy = 3;
        float WaitAfterDamageDur = 3;
        float reduceThreatEmissionDur = 1;
        float reduceMaxEmissionDur = 1;

        // Only the target is marked as under attack, but the player can't destroy any of the
        // target modules from the menu.
        targetModules[0].UnderAttackFromThreat = true;
        for (int i = 0; i < targetModules.Count; i++)
        {
            targetModules[i].playerCanDestroyInMenu = false;
        }

        for (int i = 0; i < targetLights.Count; i++)
        {
            targetLights[i].lightModule.StartFlickering(flickerDur, new Vector2(0.3f, 0.5f), new Vector2(0.05f, 0.2f), 1);
        }

        yield return new WaitForSeconds(flickerDur);

        Manager.RumbleBuilding(targetModules[0], rumbleDur);

        yield return new WaitForSeconds(rumbleDur);


        // Yielding a nested IEnumerator runs each fade to completion, so the two fades run one
        // after the other.
        yield return LerpMaterialProperty(BuildingModule.MaterialPropertyThreatWarningEmission, targetModules, reduceThreatEmissionDur, 1,0);
        yield return LerpMaterialProperty(BuildingModule.MaterialPropertyMaxEmission, targetModules, reduceMaxEmissionDur, 1, 0);

        yield return new WaitForSeconds(WaitToDestroy);

        SceneReferenceController.SR.objectPlacement.SpawnTimedIconAtLocation(targetModules[0].transform.position, SubTagTypes.UnderAttack, 60f);
        SceneReferenceController.SR.buildingManager.DestroyBuilding(targetModules[0], true);
        // Set right after destruction, so any save from this point stores only the destroyed flag.
        targetBuildingDestroyed = true;
        targetModules[0].BuildingIntegrity = 0;
        SceneReferenceController.SR.gameAudioController.threatAttackEffect.Play();
        SceneReferenceController.SR.gameAudioController.PlayRandomBuildingImpact(targetModules[0].transform.position);

        yield return new WaitForSeconds(WaitAfterDamageDur);

        for (int i = 0; i < targetLights.Count; i++)
        {
            targetLights[i].lightModule.ImmediateLightOn();

        }
        isFinished = true;
    }

    /// <summary>
    /// Fades a material property on every listed building from startValue to endValue over duration
    /// seconds, one step per frame. Mathf.Lerp clamps t when it passes 1, and the final loop sets
    /// endValue exactly. With duration 1 and 0.25-second frames, the values are 0.75, 0.5, 0.25 and
    /// 0, then 0 again. A duration of 0 runs only the final set.
    /// </summary>
    private IEnumerator LerpMaterialProperty(int matProp, List<BuildingModule> affectedBuildings, float duration, float startValue, float endValue)
    {
        float currentTime = 0.0f;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            float t = currentTime / duration;
            float currentValue = Mathf.Lerp(startValue, endValue, t);

            for (int i = 0; i < affectedBuildings.Count; i++)
            {
                SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(affectedBuildings[i], matProp, currentValue);
            }

            yield return null;
        }


        for (int i = 0; i < affectedBuildings.Count; i++)
        {
            SceneReferenceController.SR.buildingManager.SetBuildingMaterialProperty(affectedBuildings[i], matProp, endValue);
        }
    }

    protected override void UpdateEffect()
    {

    }

    protected override void ExitEffect()
    {
        // targetModules is null unless EnterEffect or a load that reached the target lookup has
        // built it.
        if (targetModules != null)
        {
            ThreatWave.buildingsHit.Add(targetModules[0].savableEntity.uniqueID);
        }
    }

    public override object SaveData()
    {
        // LoadData finishes at once on this flag, so the IDs are left empty.
        if(targetBuildingDestroyed)
        {
            return new SaveEntityData()
            {
                targetBuildingDestroyed = targetBuildingDestroyed
            };
        }
        // This path needs targetLights and targetModules, which EnterEffect or LoadData fills.
        string[] lightIds = new string[targetLights.Count];
        for (int i = 0; i < targetLights.Count; i++)
        {
            lightIds[i] = targetLights[i].savableEntity.uniqueID;
        }
        return new SaveEntityData()
        {
            targetBuildingDestroyed = targetBuildingDestroyed,
            targetBuildingID = targetModules[0].savableEntity.uniqueID,
            targetLightsID = lightIds
        };
    }

    public override void LoadData(object saveData)
    {
        SaveEntityData loadedData = (SaveEntityData)saveData;
        if(loadedData.targetBuildingDestroyed)
        {
            isFinished = true;
            return;
        }

        var loadedTarget = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(loadedData.targetBuildingID);
        if (loadedTarget == null)
        {
            Debug.LogError("Lost a building loading threat attack: light Flicker");
            // Marking the target destroyed makes later saves write only the flag.
            targetBuildingDestroyed = true;
            isFinished = true;
            return;
        }

        targetModules = new List<BuildingModule>()
        {
            loadedTarget
        };

        // Tunnels are rebuilt from the current scene rather than read from the save.
        targetTunnels = targetModules[0].GetConnectedTunnelParents();
        for (int i = 0; i < targetTunnels.Count; i++)
        {
            if (!targetModules.Contains(targetTunnels[i]))
            {
                targetModules.Add(targetTunnels[i]);
            }
        }


        targetLights = new List<BuildingModule>();
        bool testBool = true;
        // A missing light is skipped, but it marks the load incomplete, and that ends the attack
        // once the list is built.
        foreach(string id in loadedData.targetLightsID)
        {
            var toAdd = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(id);
            if(toAdd != null)
            {
                targetLights.Add(toAdd);
            }
            else
            {
                testBool = false;
            }
        }

        if(!testBool || targetModules == null)
        {
            Debug.LogError("Lost a building loading threat attack: light Flicker");
			isFinished = true;
		}
    }
}
