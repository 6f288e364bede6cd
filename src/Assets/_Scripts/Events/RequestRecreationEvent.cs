/*
 * This emergent event qualifies only when there are more than 32 crew; with 32 or fewer, the
 * conditions check returns false.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Assets.SimpleLocalization;

public class RequestRecreationEvent : EmergentEvent
{
    [SerializeField] string numberOfCrewKey;
    [SerializeField] float crewRelationsNegativeModifierOnRefuse = -20f;
    [SerializeField] int numberOfCrew = 12;

    public override bool EventSpecificConditionsMet()
    {
        if (SceneReferenceController.SR.crewManager.allCrew.Count > 32)
        {
            return true;
        }
        return false;

    }
}
