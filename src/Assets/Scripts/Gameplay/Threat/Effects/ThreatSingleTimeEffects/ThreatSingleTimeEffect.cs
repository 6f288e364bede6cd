/*
 * Base for a one-shot threat effect run by its owner. OnEnter stores the manager and runs
 * EnterEffect. Each OnUpdate runs UpdateEffect, then exits once CheckFinishConditions holds.
 * OnExit runs ExitEffect before firing OnEffectFinished, so listeners see the cleanup already
 * done. Save and load default to no data.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class ThreatSingleTimeEffect : 
    ScriptableObject, ISaveable
{
    [NonSerialized] private ThreatManager manager = null;

    public Action OnEffectFinished = null;
    public ThreatManager Manager
    {
        get { return manager; }
        set { manager = value; }
    }

    /// <summary>
    /// Returns the manager's wave by reference, so subclass writes change it in place; Manager must
    /// be set before use.
    /// </summary>
    protected ref Wave ThreatWave
    {
        get { return ref Manager.ThreatWave; }
    }

    public abstract bool EntryValidityCheck(ThreatManager manager);

    public void OnEnter(ThreatManager manager)
    {
        Manager = manager;
        Debug.Log("Enter Effect: " + name);
        EnterEffect();
    }
    protected abstract void EnterEffect();

    public void OnUpdate()
    {
        UpdateEffect();
        
        if (CheckFinishConditions())
            OnExit();
    }
    protected abstract void UpdateEffect();
    
    protected abstract bool CheckFinishConditions();
    
    public void OnExit()
    {
        ExitEffect();
        OnEffectFinished?.Invoke();
    }
    
    protected abstract void ExitEffect();

    public virtual object SaveData()
    {
        return null;
    }

    public virtual void LoadData(object saveData)
    {
        
    }
}
