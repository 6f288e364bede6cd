/*
 * Construction module that turns its mining light on for construction, off during an orbit and
 * back on after the orbit. Its save record holds a fixed message, and loading ignores the data and
 * asks the manager to load the unit's state.
 */
using UnityEngine;

public class ConstructionSubmarineModule : ConstructionFunctions, ISaveable {

    public GameObject miningLight;


    [System.Serializable]
    public struct SavableEntityData {
        public string msg;
    }

    protected override void OnConstructionStart(BuildingModule bm)
    {
        miningLight.SetActive(true);
    }

    protected override void OnConstructionEnd(BuildingModule bm)
    {
        miningLight.SetActive(false);
    }

    protected override void OnRotationStart()
    {
        miningLight.SetActive(false);
    }

    protected override void OnRotationEnd()
    {
        miningLight.SetActive(true);
    }

    public object SaveData() {

        return new SavableEntityData {
            msg = "Please work"
        };
    }

    public void LoadData(object loadData) {
        controllableUnit.controllableUnitManager.LoadState(controllableUnit);
    }

}
