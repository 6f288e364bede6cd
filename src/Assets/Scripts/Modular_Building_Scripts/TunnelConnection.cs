using System;
using UnityEngine;

/// <summary>
/// A TunnelConnection is a bunch of data about a point in the world. It's used to snap 'tunnels' together.
/// </summary>
[System.Serializable]
public class TunnelConnection
{
    public int indexInList;
    public bool overrideBlocking;
    public bool overrideDiagonal;
    public OctagonConnectionTypes octagonConnectionType = OctagonConnectionTypes.Tunnel;
    
    /// <summary>
    /// The marker renderer is not saved with the connection.
    /// </summary>
    [NonSerialized]
    public MeshRenderer TCMarkerRef;

    public SerializableVector3 pos;
    
    public SerializableVector3 offset;
    public int dir;
    public SerializableVector3 dirVector;

    public bool occupied;
    public bool blocked;

    public TunnelConnection joinedTC;

    /// <summary>
    /// Links both sides to each other. An earlier partner of either side keeps its own link.
    /// </summary>
    public void CreateConnection(TunnelConnection tc)
    {
        this.joinedTC = tc;
        this.occupied = true;
        
        tc.joinedTC = this;
        tc.occupied = true;
    }

    public void RemoveConnection()
    {
        // Does nothing when not joined. Otherwise it clears both sides.
        if (joinedTC != null)
        {
            joinedTC.occupied = false;
            joinedTC.joinedTC = null;

            occupied = false;
            joinedTC = null;
        }
    }


}
