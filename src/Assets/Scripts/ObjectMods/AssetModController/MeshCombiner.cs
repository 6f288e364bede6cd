/*
 * Merges the meshes of the GameObjects in meshFilters into one mesh on this object, with one
 * submesh per distinct material. Each source submesh is grouped by its shared material, and each
 * group is combined into a temporary mesh. Those temporary meshes then become the submeshes of the
 * final mesh, in the same order as the material array given to the renderer. Vertices are moved
 * into this object's local space, and the source GameObjects are destroyed at the end.
 */
using System.Collections;
using UnityEngine;

public class MeshCombiner : MonoBehaviour
{
    public GameObject[] meshFilters;
    
    public void Combine()
    {
        // Store gameObjects.
        ArrayList materials = new ArrayList();
        ArrayList combineInstanceArrays = new ArrayList();

        foreach (GameObject t in meshFilters)
        {
            MeshFilter mf = t.GetComponent<MeshFilter>();

            // Maps world space into this object's local space; multiplied with each source's
            // localToWorldMatrix, merged vertices keep the world position they had before.
            Matrix4x4 parentMatrix = transform.worldToLocalMatrix;

            MeshRenderer meshRenderer = mf.GetComponent<MeshRenderer>();

            if (!meshRenderer)
            {
                Debug.LogError("MeshFilter does not have a corresponding MeshRenderer.");
                continue;
            }
            
            // Submesh s is paired with sharedMaterials[s], so every submesh needs exactly one
            // material slot; sources failing this check are left out of the merge.
            if (meshRenderer.materials.Length != mf.sharedMesh.subMeshCount)
            {
                Debug.LogError("Mismatch between material count and submesh count. Is this the correct MeshRenderer?");
                continue;
            }

            for (int s = 0; s < mf.sharedMesh.subMeshCount; s++)
            {
                // where is the location of the material in our collection, if it already exists
                int materialArrayIndex = 0;
                materialArrayIndex = 0;
                // Linear search comparing references, because the ArrayList holds object; two
                // distinct Material instances with equal settings form separate groups. Example: A
                // with [Wood, Metal] and B with [Metal] gives materials [Wood, Metal] and groups
                // {A sub 0} and {A sub 1, B sub 0}.
                while (materialArrayIndex < materials.Count)
                {
                    if (materials[materialArrayIndex] == meshRenderer.sharedMaterials[s]) break;
                    materialArrayIndex++;
                }

                // if the materialArrayIndex is the materials.Count, this matierla doesnt exist yet, add it
                if (materialArrayIndex == materials.Count)
                {
                    materials.Add(meshRenderer.sharedMaterials[s]);
                    combineInstanceArrays.Add(new ArrayList());
                }

                CombineInstance combineInstance = new CombineInstance();
                combineInstance.transform = parentMatrix * meshRenderer.transform.localToWorldMatrix;
                combineInstance.subMeshIndex = s;
                combineInstance.mesh = mf.sharedMesh;
                (combineInstanceArrays[materialArrayIndex] as ArrayList).Add(combineInstance);
            }
        }

        // Get / Create mesh filter
        MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
        if (!meshFilter)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        // Combine by material index into per-material meshes
        // also, Create CombineInstance array for next step
        Mesh[] meshes = new Mesh[materials.Count];
        CombineInstance[] combineInstances = new CombineInstance[materials.Count];

        for (int m = 0; m < materials.Count; m++)
        {
            CombineInstance[] combineInstanceArray = ((combineInstanceArrays[m] as ArrayList).ToArray(typeof(CombineInstance)) as CombineInstance[]);
            meshes[m] = new Mesh();
            // Merges all submeshes that use one material into a single submesh, applying the
            // transforms built above.
            meshes[m].CombineMeshes(combineInstanceArray, true, true);

            combineInstances[m] = new CombineInstance();
            combineInstances[m].mesh = meshes[m];
            combineInstances[m].subMeshIndex = 0;
        }

        // Combine into one
        meshFilter.sharedMesh = new Mesh();
        // mergeSubMeshes false keeps one submesh per temporary mesh, so submesh m lines up with
        // materials[m]; useMatrices false because the transforms are already baked in.
        meshFilter.sharedMesh.CombineMeshes(combineInstances, false, false);

        // Destroy other meshes
        foreach (Mesh oldMesh in meshes)
        {
            oldMesh.Clear();
            DestroyImmediate(oldMesh);
        }

        // Get / Create mesh renderer
        MeshRenderer meshRenderer1 = gameObject.GetComponent<MeshRenderer>();
        if (!meshRenderer1)
        {
            meshRenderer1 = gameObject.AddComponent<MeshRenderer>();
        }

        // Assign materials
        Material[] materialsArray = materials.ToArray(typeof(Material)) as Material[];
        meshRenderer1.materials = materialsArray;
        
        // destroy the indiidual meshfilters
        foreach (GameObject mf in meshFilters)
        {
            // Every listed GameObject is destroyed, including any skipped above.
            DestroyImmediate(mf);
        }
    }
}
