/*
 * Turns the number of listed shrine modules into an aggression deduction, so adding or removing
 * shrines changes what this returns.
 */
using System.Collections.Generic;
using UnityEngine;


public class WorshipManager : MonoBehaviour
{
    public List<BuildingModule> numberOfShrineModules;
    [SerializeField] float shrineInfluence;


    public int GetAggressionDeductionFromShrines()
    {
        if(numberOfShrineModules.Count == 0)
        {
            return 0;
        }
        else if(numberOfShrineModules.Count >= 3)
        {
            return 40;
        }
        // Only one or two shrines reach here; with shrineInfluence 12.5, two shrines give 25 and
        // one gives 12.
        return (int)(numberOfShrineModules.Count * shrineInfluence);
    }
}
