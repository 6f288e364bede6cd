/*
 * Idle state that does nothing per update and swaps to ThreatActiveState once the manager reports
 * the threat active; the threat-active sound plays on the way out.
 */
using System;

[Serializable]
public class ThreatInactiveState : ThreatBaseState
{
    public ThreatInactiveState(ThreatManager manager) : base(manager)
    {
    }

    public override void EnterState()
    {
    }

    protected override void UpdateState()
    {
    }

    protected override void CheckExitConditions()
    {
        if (Manager.ThreatActive)
        {
            SwapState(new ThreatActiveState(Manager));
        }
    }

    public override void ExitState()
    {
        SceneReferenceController.SR.gameAudioController.threatActive.Play();
    }

    protected override void LoadState(object loadData)
    {
        
    }
}
