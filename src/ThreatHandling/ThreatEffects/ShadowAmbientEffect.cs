/*
 * An ambient effect that sends a creep toward a targetable incandescent light. EnterEffect spawns
 * the creep and initializes it with a random threat level of 1 to 10 and a second value of 3 to 6.
 * The effect stays unfinished until the creep raises OnComplete; the handler then unsubscribes and
 * exits. When no light is found, nothing is spawned and isActive is not set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShadowAmbientEffect : ThreatAmbientEffect
{
	[SerializeField]
	private GameObject ThreatCreepPrefab;

	private const int MaxThreatLevel = 10;
	private const int MaxNumberOfPoints = 15;
	private const int SpawnRadius = 130;

	private GameObject threatCreep;
	private Anomaly_Creep_Controller creepController;
	private BuildingModule targetLight;
    private bool isActive;
    protected override void EnterEffect()
	{
		targetLight = Manager.GetTargetedBuilding(new List<BuildingTypesEnum>() { BuildingTypesEnum.IncandescentLight }, true);
		if (targetLight != null)
		{
            isActive = true;
			threatCreep = Instantiate(ThreatCreepPrefab);
			creepController = threatCreep.GetComponent<Anomaly_Creep_Controller>();
			creepController.OnComplete += OnCreepComplete;
			creepController.Init(targetLight, Random.Range(1,MaxThreatLevel+1), Random.Range(3, 7), SpawnRadius, 100, true);
		}
	}

	protected override void UpdateEffect()
	{
	}

	protected override void ExitEffect()
	{
	}

    public override void LoadData(object saveData)
    {
        // A loaded effect is marked inactive, so CheckFinishConditions reports it finished.
        isActive = false;
    }

    public override bool EntryValidityCheck(ThreatManager manager)
    {
        return manager.GetTargetedBuilding(new List<BuildingTypesEnum>() { BuildingTypesEnum.IncandescentLight }, true) != null;
    }

    protected override bool CheckFinishConditions()
    {
        return !isActive;
    }
    private void OnCreepComplete()
    {
        creepController.OnComplete -= OnCreepComplete;
		OnExit();
    }
}
