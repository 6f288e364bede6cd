/*
 * On Start, overwrites every entry of allOriginalBuildingMeshes with the same mesh, loaded from
 * Resources by one fixed name. The list length is unchanged, and a failed load stores null.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetController : MonoBehaviour
{

  public ModLoader modLoader;

  public List<Mesh> allOriginalBuildingMeshes;

  public List<Mesh> allBuildingMeshes;

    private void Start()
    {
      UpdateMeshesFromModFolders();
    }

    private void UpdateMeshesFromModFolders()
    {
      for (int i = 0; i < allOriginalBuildingMeshes.Count; i++) {
        Mesh mesh = Resources.Load<Mesh>("UltraFarm");
        allOriginalBuildingMeshes[i] = mesh;
      }
    }
}
