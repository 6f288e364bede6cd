/*
 * Draws a box cast as debug lines for the given duration: the box at the cast's origin, the same
 * box where the sweep ends, and a line joining their centres.
 */
using UnityEngine;

/// <summary>Draws the volume a box cast sweeps, as debug lines.</summary>
public static class BoxCastDebug
{
    public static void DrawBoxCastBox(Vector3 origin, Vector3 halfExtents, Quaternion orientation, Vector3 direction, float distance, Color color, float duration = 0f)
    {
        // Normalising makes `distance` a length in world units whatever the length of `direction`.
        direction.Normalize();
        DrawBox(origin, halfExtents, orientation, color, duration);
        Vector3 end = origin + direction * distance;
        DrawBox(end, halfExtents, orientation, color, duration);
        Debug.DrawLine(origin, end, color, duration);
    }

    private static void DrawBox(Vector3 centre, Vector3 halfExtents, Quaternion orientation, Color color, float duration)
    {
        var corners = new Vector3[8];
        // Each bit of the corner index picks a side on one axis: bit 1 for x, bit 2 for y, bit 4
        // for z, all in the box's own rotated frame.
        for (int i = 0; i < 8; i++)
            corners[i] = centre + orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
        // Joins each corner that has a bit clear to the corner with that bit set. Each pair
        // differs on one axis only, so this draws each of the 12 edges once, with no diagonals.
        for (int i = 0; i < 8; i++)
            for (int bit = 1; bit < 8; bit <<= 1)
                if ((i & bit) == 0) Debug.DrawLine(corners[i], corners[i | bit], color, duration);
    }
}
