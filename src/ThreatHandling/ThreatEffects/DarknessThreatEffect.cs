/*
 * A constant threat effect that keeps damaging one dark building at a time, on a random 2 to 6
 * second timer. Each pass collects the completed, attackable, unlit buildings and sorts them so
 * the one farthest from any light comes first. It then hits the first one that has no light
 * module, has been dark for at least timeInDarknessThreshold seconds and still has integrity above
 * zero. The loop runs as a coroutine on Manager, so Manager must be set before StartEffect, and
 * StopEffect ends it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static AreaLightManager;

public class DarknessThreatEffect : ThreatConstantEffect
{
    [SerializeField]
    private float timeInDarknessThreshold = 15;
    [SerializeField]
    private int threatDamage = 100;
    private float minAttackDelay = 2f;
    private float maxAttackDelay = 6f;

    List<BuildingModule> unlitBuildings;
    private Coroutine damageCheckRoutine;

    public override void StartEffect()
    {
        damageCheckRoutine = Manager.StartCoroutine(DamageCheck());
    }
  

    public override void UpdateEffect()
    {
    }

    public override void StopEffect()
    {
        if (damageCheckRoutine != null)
        {
            Manager.StopCoroutine(damageCheckRoutine);
            damageCheckRoutine = null;
        }
    }

    void HitBuilding(BuildingModule bm)
     {
        // Integrity can drop below zero here. Later passes skip any building at zero or below.
        bm.BuildingIntegrity -= threatDamage;


     }
    private IEnumerator DamageCheck()
    {
        while (true)
        {
            try
            {
                // The list is rebuilt on every pass, so buildings that become lit or are destroyed
                // drop out.
                unlitBuildings = SceneReferenceController.SR.buildingManager.buildingModules.Where(
                    x => x != null
                    && !x.Lit
                    && x.attackable
                    && x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
                    .OrderByDescending(x => SceneReferenceController.SR.areaLightManager.FindDistanceToNearestLight(x.transform.position))
                    .ToList();
                for (int i = 0; i < unlitBuildings.Count; i++)
                {
                    if (!unlitBuildings[i].lightModule && unlitBuildings[i].TimeInDarkness >= timeInDarknessThreshold)
                    {
                        if (unlitBuildings[i].BuildingIntegrity > 0)
                        {
                            HitBuilding(unlitBuildings[i]);
                            SceneReferenceController.SR.gameAudioController.PlayRandomBuildingImpact(unlitBuildings[i].transform.position);
                            SceneReferenceController.SR.gameAudioController.PlayRandomThreatSound();
                            SceneReferenceController.SR.eventTriggerManager.TriggerAnomalyDarknessAttackEvent();
                            // At most one building is hit per pass.
                            break;

                        }
                    }
                }
            }
            catch
            {
                // An exception during a pass is logged, and the loop carries on to its next wait.
                Debug.LogError("Threat Darkness Effect Broke");
            }

            // The float overload of Random.Range includes both ends, so each wait is 2 to 6
            // seconds.
            yield return new WaitForSeconds(Random.Range(minAttackDelay, maxAttackDelay));
        }
    }
}
