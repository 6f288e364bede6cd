/// <summary>
/// Names of the exterior, interior and navigation mesh files a mod supplies.
/// </summary>
[System.Serializable]
public class MeshMod : Mod
{
    public string modMeshName;
    
    public string modInteriorMeshName;

    public string modNavMeshName;
}
