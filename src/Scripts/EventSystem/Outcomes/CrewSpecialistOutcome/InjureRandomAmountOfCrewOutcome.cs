/*
 * Injures a random number of crew and stores that number in outcomeAmount so the shown outcome
 * matches.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using Assets.SimpleLocalization;

public class InjureRandomAmountOfCrewOutcome : EventOutcome
{
    [SerializeField] private int maxCrewToInjure = 3;
    [SerializeField] private int minCrewToInjure = 1;
    public override void TriggerOutcome(string eventName)
    {
        // Int Random.Range excludes its maximum, so the +1 makes both bounds reachable: with 1 and
        // 3 the count is 1, 2 or 3.
        var crewToInjure = Random.Range(minCrewToInjure, maxCrewToInjure + 1);

        outcomeAmount = crewToInjure;

        outcomeDescription = Assets.SimpleLocalization.LocalizationManager.Localize("_InjuredCrewReward");

        SceneReferenceController.SR.crewManager.InjureCrew(outcomeAmount);
    }
}
