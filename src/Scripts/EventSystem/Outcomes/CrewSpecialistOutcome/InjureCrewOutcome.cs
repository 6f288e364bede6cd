/*
 * Injures outcomeAmount crew through the crew manager and sets the injury reward text and
 * population sprite for the outcome.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Serialization;

public class InjureCrewOutcome : EventOutcome
{
    public override void TriggerOutcome(string eventName)
    {
        outcomeDescription = Assets.SimpleLocalization.LocalizationManager.Localize("_InjuredCrewReward");
        defaultSpriteForMissionRewards = UIStyle.Instance.GetSprite(UISprites.Population);
        SceneReferenceController.SR.crewManager.InjureCrew(outcomeAmount);
    }
}
