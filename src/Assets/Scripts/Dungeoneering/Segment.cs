/*
 * Describes one piece of a path as a type number and a scene GameObject, optionally tied to a
 * spline with its length and index. Position and slope are read from fixed control points of that
 * spline. SaveData and LoadData round-trip only the type and the piece's unique ID through a
 * private serializable struct, so a loaded segment has no spline.
 */
using System;
using Drawing;
using Dreamteck.Splines;
using UnityEngine;

[Serializable]
public class Segment
{
    public int Type { get; private set; }
    
    public int SplineIndex { get; private set; }
    [SerializeField] private GameObject _piece;

    public GameObject Piece { get { return _piece; } private set { _piece = value; } }

    public float SplineLength { get; private set; }

    private SplineComputer _splineComputer;
    
    [Serializable]
    private struct SaveEntityData
    {
        public int Type;
        public string ObjectGUID;
    }
    
    public Segment() { }

    public Segment(int _type, GameObject _piece)
    {
        Type = _type;
        Piece = _piece;
    }

    public Segment(int _type, GameObject _piece, SplineComputer splineComputer, float splineLength, int splineIndex) : this(_type, _piece)
    {
        _splineComputer = splineComputer;
        SplineIndex = splineIndex;
        SplineLength = splineLength;
    }
    
    /// <summary>
    /// Used to retrieve the current position of the segment
    /// </summary>
    /// <returns>The segment's current position</returns>
    public Vector3 Position()
    {
        // With a spline, control point 3 gives the position; otherwise the piece's transform does.
        if (_splineComputer != null) return _splineComputer.GetPoint(3).position;
        return Piece.transform.position;
    }
    
    public float GetSlopeAngle()
    {
        Vector3 forwards = _splineComputer.GetPoint(1).position;
        Vector3 backwards = _splineComputer.GetPoint(2).position;

        // The slope is the unsigned angle in degrees between the vector from point 2 to point 1
        // and its horizontal projection. For example, points (0,1,1) and (0,0,0) give 45, and
        // uphill and downhill give the same value.
        Vector3 vectorUp = forwards - backwards;
        Vector3 projectedDir = new Vector3(forwards.x, 0, forwards.z) -
                               new Vector3(backwards.x, 0, backwards.z);

        return Vector3.Angle(vectorUp, projectedDir);
    }

    public Segment Copy()
    {
        // This is a shallow copy: the new segment refers to the same piece and spline objects.
        if (_splineComputer != null) return new Segment(Type, Piece, _splineComputer, SplineLength, SplineIndex);
        return new Segment(Type, Piece);
    }

    public object SaveData()
    {
        if (Piece != null) return new SaveEntityData() { Type = Type, ObjectGUID = Piece.GetComponent<SavableEntity>().uniqueID };
        return new SaveEntityData() { Type = Type };
    }

    public void LoadData(object loadData)
    {
        var saveEntityData = (SaveEntityData)loadData;
        Type = saveEntityData.Type;
        // The spline fields are not restored here, so Position falls back to the piece's
        // transform.
        _piece = SceneReferenceController.SR.prefabManager.GetUniqueGameObject(saveEntityData.ObjectGUID);
    }
}
