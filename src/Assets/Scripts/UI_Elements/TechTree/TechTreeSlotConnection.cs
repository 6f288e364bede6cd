/*
 * Serializable record of a connection between a starting and an ending tech tree slot, with the
 * list of slots it runs through.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TechTreeConnection
{
    public TechTreeSlot startingTechTreeSlot;
    public TechTreeSlot endingTechTreeSlot;
    public List<TechTreeSlot> connectionTechTreeSlots = new List<TechTreeSlot>();
}
