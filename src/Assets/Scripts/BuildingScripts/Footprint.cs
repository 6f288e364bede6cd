using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The grid squares an object stands on. The plane collider gives the footprint's extent; the filter marks which squares
/// of that extent are used (1) or left free (0), row 0 being the far (+z) row. An empty filter means every square.
/// Rotating the object a quarter turn rotates the filter with it.
/// </summary>
public class Footprint : MonoBehaviour
{
    public MeshCollider footprintPlaneMeshCollider;
    [Tooltip("Rows of the filter, far (+z) row first, e.g. \"0110\"; leave empty to use every square")]
    [SerializeField] private string[] footprintRows = new string[0];

    public int[,] footprintFilterArray = new int[0, 0];

    private void Awake()
    {
        int columns = 0;
        foreach (string row in footprintRows) columns = Mathf.Max(columns, row.Length);
        footprintFilterArray = new int[columns == 0 ? 0 : footprintRows.Length, columns];
        for (int r = 0; r < footprintFilterArray.GetLength(0); r++)
            for (int c = 0; c < footprintRows[r].Length; c++)
                footprintFilterArray[r, c] = footprintRows[r][c] == '1' ? 1 : 0;
    }

    /// <summary>Turns the filter a quarter turn, seen from above.</summary>
    public void Rotate(bool clockwise)
    {
        int rows = footprintFilterArray.GetLength(0), columns = footprintFilterArray.GetLength(1);
        var rotated = new int[columns, rows];
        for (int r = 0; r < columns; r++)
            for (int c = 0; c < rows; c++)
                rotated[r, c] = clockwise ? footprintFilterArray[rows - 1 - c, r] : footprintFilterArray[c, columns - 1 - r];
        footprintFilterArray = rotated;
    }

    /// <summary>Squares across (x) and deep (z).</summary>
    public int Width { get { GridSize(out _, out int columns); return columns; } }
    public int Height { get { GridSize(out int rows, out _); return rows; } }

    /// <summary>World centres of the used squares, for a footprint centred on `origin` (by default where it is now).</summary>
    public Vector3[] GetWorldPositions(Vector3? origin = null)
    {
        float cell = BTBUtilities.GridSpaceSize;
        Vector3 centre = origin ?? (footprintPlaneMeshCollider != null ? footprintPlaneMeshCollider.bounds.center : transform.position);
        GridSize(out int rows, out int columns);
        var positions = new List<Vector3>();
        for (int r = 0; r < rows; r++)
            for (int c = 0; c < columns; c++)
                if (footprintFilterArray.Length == 0 || footprintFilterArray[r, c] == 1)
                    positions.Add(centre + new Vector3((c + 0.5f - columns / 2f) * cell, 0f, (rows - 1 - r + 0.5f - rows / 2f) * cell));
        return positions.ToArray();
    }

    private void GridSize(out int rows, out int columns)
    {
        if (footprintFilterArray.Length > 0) { rows = footprintFilterArray.GetLength(0); columns = footprintFilterArray.GetLength(1); return; }
        if (footprintRows.Length > 0) { rows = footprintRows.Length; columns = footprintRows.Max(row => row.Length); return; }
        float cell = BTBUtilities.GridSpaceSize;
        Vector3 size = footprintPlaneMeshCollider != null ? footprintPlaneMeshCollider.bounds.size : Vector3.one * cell;
        rows = Mathf.Max(1, Mathf.RoundToInt(size.z / cell));
        columns = Mathf.Max(1, Mathf.RoundToInt(size.x / cell));
    }
}
