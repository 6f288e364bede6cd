/*
 * Abstract base for threat effects that have explicit start, update and stop calls, stored as
 * ScriptableObject assets. OnEnter stores the manager that subclasses use to run coroutines.
 * Saving and loading do nothing by default.
 */
using UnityEngine;

[System.Serializable]
public abstract class ThreatConstantEffect : ScriptableObject, ISaveable
{
	[System.NonSerialized]
	private ThreatManager manager;

	public abstract void StartEffect();
	public abstract void UpdateEffect();
	public abstract void StopEffect();

	public ThreatManager Manager
	{
		get { return manager; }
		set { manager = value; }
	}

	public virtual void OnEnter(ThreatManager Manager)
	{
		this.Manager = Manager;
	}
	public virtual object SaveData()
	{
		return null;
	}

	public virtual void LoadData(object loadData)
	{

	}

}
