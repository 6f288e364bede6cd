/*
 * Short-lived marker placed at a destroyed unit's position that keeps the unit's type and, for
 * exploration subs, its name. It stays in the manager's destroyedSubs for lifeTimeSeconds, then
 * removes itself and destroys its own object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyedSubmarine : MonoBehaviour
{

    [SerializeField] private GameObject destructionEffect;
    [SerializeField] private int lifeTimeSeconds = 20;
    [HideInInspector]
    public SubmarineType submarineType;
    [HideInInspector]
    public string subName;


    public void Initialize(ControllableUnit submarine)
    {
        transform.position = submarine.gameObject.transform.position;
        submarineType = submarine.submarineType;
        if (submarineType == SubmarineType.Exploration) {
            subName = submarine.explorationSubmarineModule.subName;
        }
        StartCoroutine(LifeTime());
    }


    private IEnumerator LifeTime() {
		SceneReferenceController.SR.controllableUnitManager.destroyedSubs.Add(this);
        yield return new WaitForSeconds(lifeTimeSeconds);
		SceneReferenceController.SR.controllableUnitManager.destroyedSubs.Remove(this);
        Destroy(gameObject);
	}
}
