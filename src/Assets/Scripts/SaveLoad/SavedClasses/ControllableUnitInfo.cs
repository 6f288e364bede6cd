/*
 * An empty serializable record with a parameterless constructor and no saved fields.
 */
using UnityEngine;

[System.Serializable]
public class ControllableUnitInfo
{

    public ControllableUnitInfo()
    {

    }


}
