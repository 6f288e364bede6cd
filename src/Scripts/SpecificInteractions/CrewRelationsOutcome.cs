/*
 * Starts a timed crew relations modifier named after the triggering event, using the configured
 * amount and duration. It also sets the crew sprite and reward text.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Serialization;

public class CrewRelationsOutcome : EventOutcome
{
    [FormerlySerializedAs("crewRelationsAddition")]
    public float crewRelationsAmount;

    [FormerlySerializedAs("crewRelationsSubtract")]
    public float crewRelationsModifierDuration = 600; //Default 10 mins.

    public override void TriggerOutcome(string eventName)
    {
        defaultSpriteForMissionRewards = UIStyle.Instance.GetSprite(UISprites.Crew);
        outcomeDescription = LocalizationManager.Localize("_CrewRelationsMissionReward");

        // The last argument is a random int from 10 to 4999, because int Random.Range excludes
        // 5000.
        SceneReferenceController.SR.crewRelationsManager.SetUpCrewRelationsAffector(crewRelationsAmount, crewRelationsModifierDuration, eventName, Random.Range(10, 5000));
    }
}
