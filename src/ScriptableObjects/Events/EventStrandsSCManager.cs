/*
 * Asset listing the objective event strand templates. Loading a save finds each saved strand here
 * by its eventStrandUniqueID.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Event Strand Organiser", menuName = "ScriptableObjects/Event Strand SC Manager", order = 1)]
public class EventStrandsSCManager : ScriptableObject
{
    public List<ObjectiveEventStrand> allEventStrands;

    [ContextMenu("Update Events")]
    public void UpdateEvents()
    {
        for (int i = 0; i < allEventStrands.Count; i++)
        {
            // Running Update Events from the context menu renumbers IDs to list positions, so the
            // third strand gets 2. Reordering the list afterwards changes which template a saved
            // ID matches.
            allEventStrands[i].eventStrandUniqueID = i;
        }
    }
}
