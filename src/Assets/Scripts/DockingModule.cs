using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kept only for reference. DockModule carries the same docking logic.
/// </summary>
[System.Obsolete("Moved all docking fucntionality to the DockModule")]
public class DockingModule : MonoBehaviour
{
    [Header("General References")]
    public BuildingModule buildingModule = null;

    public List<DockingPoint> DockingPoints;

    // When a crew member needs to move to a different building via submarine
    //  it will make a request to the building's DockingModule for an empty 
    //  place to dock and pick up the crew member!
    public int GetNextFreeDockingPoint()
    {
        int rtnvalue = -1;

        for (int i = 0; i < this.DockingPoints.Count; i++)
        {
            if (this.DockingPoints[i].isFree == true)
            {
                rtnvalue = i;
                break;
            }
        }

        if (rtnvalue > -1)
        {
            DockingPoint tmp = this.DockingPoints[rtnvalue];
            tmp.isFree = false;
            this.DockingPoints[rtnvalue] = tmp;
        }

        return rtnvalue;
    }

    public Vector3 GetDockingPointPosition(int index)
    {
        // Only negative indices take the random fallback, 10 to 29 units above a random point.
        if (index > -1 )
        {
            return DockingPoints[index].pos.position;
        }
        else
        {
            // if no available docking point, get random and move up and above by 10-30 meters..   
            Vector3 randomPos = DockingPoints[UnityEngine.Random.Range(0, DockingPoints.Count)].pos.position;
            return new Vector3(randomPos.x, randomPos.y + UnityEngine.Random.Range(10, 30), randomPos.z);
        }
    }
    
    public void FreeUpDockingPointByIndex(int index)
    {
        // Negative indices are ignored. Other indices are used as given.
        if (index < 0)
        {
            return;
        }

        DockingPoint tmp = this.DockingPoints[index];
        tmp.isFree = true;
        this.DockingPoints[index] = tmp;
    }
}
