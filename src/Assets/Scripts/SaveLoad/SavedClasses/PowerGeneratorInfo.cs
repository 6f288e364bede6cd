/*
 * Saves a power generator's output and the integer IDs of the buildings connected to it, keeping
 * the caller's list reference.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PowerGeneratorInfo
{
    public List<int> connectedBuildingsIDs;
    public float powerOutput;
    public PowerGeneratorInfo(List<int> pConnectedBuildingsIDs, float pPowerOutput)
    {
        connectedBuildingsIDs = pConnectedBuildingsIDs;
        powerOutput = pPowerOutput;     
    }
}
