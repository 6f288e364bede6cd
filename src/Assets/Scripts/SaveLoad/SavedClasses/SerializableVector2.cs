using System;
using UnityEngine;

/// <summary>A Vector2 that save files can hold; converts both ways with Vector2. Also used as a pair of indexes.</summary>
[Serializable]
public struct SerializableVector2
{
    public float x, y;

    public SerializableVector2(float x, float y) { this.x = x; this.y = y; }

    public static implicit operator Vector2(SerializableVector2 v) => new Vector2(v.x, v.y);
    public static implicit operator SerializableVector2(Vector2 v) => new SerializableVector2(v.x, v.y);

    public override string ToString() => $"({x}, {y})";
}
