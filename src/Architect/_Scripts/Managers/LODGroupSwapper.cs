using UnityEngine;

/// <summary>
/// Swaps an environment object's detail with the light reaching it. The area light manager recounts, for every area
/// light around, +1 (working) or -1 (not working) into the full-light value when the object is inside the light's
/// cone, or into the spill value when it is further out; int.MinValue starts a recount.
/// </summary>
public class LODGroupSwapper : MonoBehaviour
{
    [Tooltip("0: fully lit, 1: lit by spill light, 2: dark")]
    public GameObject[] lods = new GameObject[3];

    private int lightAreaSpillValue, lightAreaFullValue;
    private int shownLOD = -1;

    public void AddLASV(int value) => lightAreaSpillValue = value == int.MinValue ? 0 : lightAreaSpillValue + value;
    public void AddLAFV(int value) => lightAreaFullValue = value == int.MinValue ? 0 : lightAreaFullValue + value;

    public void SetLODs(bool force)
    {
        int lod = lightAreaFullValue > 0 ? 0 : lightAreaSpillValue > 0 ? 1 : 2;
        if (!force && lod == shownLOD) return;
        shownLOD = lod;
        for (int i = 0; i < lods.Length; i++)
            if (lods[i] != null) lods[i].SetActive(i == lod);
    }
}
