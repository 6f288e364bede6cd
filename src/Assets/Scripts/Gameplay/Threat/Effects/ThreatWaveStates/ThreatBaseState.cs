/*
 * Base of the threat wave state machine. OnUpdate runs UpdateState and then CheckExitConditions.
 * SwapState exits the current state, enters the new one, then installs it as the manager's current
 * state. The manager reference is not serialized, so LoadData rebinds it from the scene before
 * calling LoadState.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public abstract class ThreatBaseState : ISaveable
{
    [NonSerialized] private ThreatManager manager = null;

    public ThreatManager Manager
    {
        get { return manager; }
        set { manager = value; }
    }

    protected ref Wave ThreatWave
    {
        get { return ref Manager.ThreatWave; }
    }

    public ThreatBaseState(ThreatManager Manager)
    {
        this.Manager = Manager;
    }

    public abstract void EnterState();

    public void OnUpdate()
    {
        UpdateState();

        CheckExitConditions();
    }
    protected abstract void UpdateState();

    protected void SwapState(ThreatBaseState newState)
    {
        // The new state is installed only after both callbacks run; EnterState on it already sees
        // the old state's exit effects.
        this.ExitState();
        newState.EnterState();
        Manager.CurrentThreatState = newState;
    }
    public abstract void ExitState();

    protected abstract void CheckExitConditions();

    public virtual object SaveData()
    {
        return null;
    }

    public void LoadData(object saveData)
    {
        Manager = SceneReferenceController.SR.threatManager;
        LoadState(saveData);
    }

    protected abstract void LoadState(object saveData);
}
