/*
 * This emergent event makes sickCrewAmount crew members sick through the crew manager and adds no
 * conditions of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

public class SicknessOutbreakEvent : EmergentEvent
{
    [SerializeField]
    [UnityEngine.Header("Event Specific Properties")]
    public int sickCrewAmount;

    public override void ActivateEvent()
    {
        SceneReferenceController.SR.crewManager.MakeCrewSick(sickCrewAmount);
    }
}
