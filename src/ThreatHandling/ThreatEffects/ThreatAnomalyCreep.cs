/*
 * A primary attack that sends a creep at an incandescent light that is neither lit by UV nor
 * manually powered down. EnterEffect marks the light as under attack, shows the target UI and
 * spawns the creep. When the creep raises OnTentecleCentered, an icon is placed, HasTurnedOffLight
 * is set, and after a 2-second coroutine delay TentaclesCentered becomes true. UpdateEffect then
 * clears isAttacking, which ends the attack. ExitEffect releases the light, records it in the
 * wave's hit list and destroys the creep.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static UnityEngine.Rendering.DebugUI.Table;

[System.Serializable]
public class ThreatAnomalyCreep : ThreatPrimaryAttack
{
    [SerializeField]
	private GameObject ThreatCreepPrefab;

	private GameObject threatCreep;
	private Anomaly_Creep_Controller creepController;
	private BuildingModule targetLight;
	private bool TentaclesCentered;
	private bool isAttacking;
	private bool HasTurnedOffLight;
	private int secondsWaitInCenterBeforeActive = 2;
	protected override void EnterEffect()
	{
		HasTurnedOffLight = false;
		targetLight = GetLightToAttack(Manager);
		if (targetLight != null)
		{
			Manager.ActivateThreatTargetUI(targetLight);
			isAttacking = true;
			threatCreep = Instantiate(ThreatCreepPrefab);
			creepController = threatCreep.GetComponent<Anomaly_Creep_Controller>();
			targetLight.UnderAttackFromThreat = true;
			creepController.OnTentecleCentered += OnCreepCentered;
			// This creep gets fixed values, unlike the randomized ones the ambient creep receives.
			creepController.Init(targetLight, 10, 12, 130, 125, false);

		}
	}


	protected override void UpdateEffect()
	{
		if (TentaclesCentered)
		{
			isAttacking = false;
		}
	}
	protected override void ExitEffect()
	{
		if (targetLight != null)
		{
			targetLight.UnderAttackFromThreat = false;

			ThreatWave.buildingsHit.Add(targetLight.savableEntity.uniqueID);
		}
		if (threatCreep != null)
		{
			Destroy(threatCreep);
		}
	}
	public override object SaveData()
	{
		return new SaveEntityData()
		{
			targetLightUID = targetLight.savableEntity.uniqueID,
			hasTurnedOffLight = HasTurnedOffLight,
		};
	}

	public override void LoadData(object loadData)
	{
		SaveEntityData data = (SaveEntityData)loadData;
		targetLight = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.targetLightUID);
		// The wave is reset using whether the light had already been turned off when the game was
		// saved.
		ThreatWave.ResetWaveToCheckPoint(data.hasTurnedOffLight);
    }


    public override bool EntryValidityCheck(ThreatManager manager)
    {
        return GetLightToAttack(manager) != null;
    }



    public BuildingModule GetLightToAttack(ThreatManager manager)
    {
        var lights = manager.GetAllTargetableBuildings(new List<BuildingTypesEnum>() { BuildingTypesEnum.IncandescentLight }, true);
        // Takes the first qualifying light in the order GetAllTargetableBuildings returns them.
        // Returns null when none qualify, which also makes EntryValidityCheck fail.
        return lights.Where(x => !x.litByUV && !x.buildingManuallyPoweredDown).FirstOrDefault();
    }

    protected override bool CheckFinishConditions()
	{
		return !isAttacking;
	}

	private IEnumerator DelayBoolFlip(bool newState, int delay)
	{
		yield return new WaitForSeconds(delay);
		// With secondsWaitInCenterBeforeActive at 2, the attack finishes on the first UpdateEffect
		// at least 2 seconds after the creep centers.
		TentaclesCentered = newState;
	}
	private void OnCreepCentered()
	{
        SceneReferenceController.SR.objectPlacement.SpawnTimedIconAtLocation(targetLight.transform.position, SubTagTypes.UnderAttack, 60f);
		HasTurnedOffLight = true;
		Manager.StartCoroutine(DelayBoolFlip(true, secondsWaitInCenterBeforeActive));
	}

	private void OnCreepComplete()
	{

	}

	[System.Serializable]
	public struct SaveEntityData
	{
		public string targetLightUID;
		public bool hasTurnedOffLight;
	}
}
