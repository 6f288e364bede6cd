/*
 * A plain serializable copy of a Vector3 for save files. Its arithmetic operators and its
 * normalized and magnitude properties convert to Vector3 and return Vector3 results, which convert
 * back implicitly when assigned to a SerializableVector3.
 */
using System;
using UnityEngine;

/// <summary>A Vector3 that save files can hold; converts both ways with Vector3.</summary>
[Serializable]
public struct SerializableVector3
{
    public float x, y, z;

    public SerializableVector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public Vector3 normalized => ((Vector3)this).normalized;
    public float magnitude => ((Vector3)this).magnitude;

    public static implicit operator Vector3(SerializableVector3 v) => new Vector3(v.x, v.y, v.z);
    public static implicit operator SerializableVector3(Vector3 v) => new SerializableVector3(v.x, v.y, v.z);

    /// <summary>
    /// The mixed-type overloads allow sums with a Vector3 on either side without a cast.
    /// </summary>
    public static Vector3 operator +(SerializableVector3 a, SerializableVector3 b) => (Vector3)a + (Vector3)b;
    public static Vector3 operator +(SerializableVector3 a, Vector3 b) => (Vector3)a + b;
    public static Vector3 operator +(Vector3 a, SerializableVector3 b) => a + (Vector3)b;
    public static Vector3 operator -(SerializableVector3 a, SerializableVector3 b) => (Vector3)a - (Vector3)b;
    public static Vector3 operator -(SerializableVector3 a, Vector3 b) => (Vector3)a - b;
    public static Vector3 operator -(Vector3 a, SerializableVector3 b) => a - (Vector3)b;
    public static Vector3 operator -(SerializableVector3 a) => -(Vector3)a;
    public static Vector3 operator *(SerializableVector3 a, float d) => (Vector3)a * d;
    public static Vector3 operator *(float d, SerializableVector3 a) => (Vector3)a * d;
    public static Vector3 operator /(SerializableVector3 a, float d) => (Vector3)a / d;

    /// <summary>
    /// Shows one decimal per component, so (1.26, 0, -3) prints as "(1.3, 0.0, -3.0)".
    /// </summary>
    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}
