/*
 * Holds the renderers, materials, LOD and helper references of one building prefab, plus setup
 * helpers that read from or write to them. SetBuildingOriginalMaterials and GenerateMaterials both
 * start from the materials of exteriorMeshes[0], the main mesh. GenerateMaterials passes each of
 * those materials through the scene's BuildingPrefabHandler and collects the results in
 * buildingMaterials. ResetBuildingMaterialsDestroyedLab depends on exteriorMeshes holding at least
 * four renderers in a fixed order. CalculateBuildingHeight stores the top of the main mesh, and
 * GenerateEntraceAndCenterObj adds two named marker children.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChildBuildingPrefab : MonoBehaviour
{
    [Header("Building Mesh")]
    [Tooltip("An array containing each exterior mesh of the building. Note, 'Element 0' in the array should be the main building mesh.")]
    public Renderer[] exteriorMeshes;

    [Tooltip("The meshes of the building that animate. This is to prevent these meshes from becoming a static shadow caster.")]
    public Renderer[] animatedMeshes;

    [Header("Destroyed Lab Materials")]
    public Material destroyedLabDestroyed;
    public Material destroyedLabRepaired;
    public Material destroyedLabGlass;
    public Material destroyedLabGlassBroken;
    
    public GameObject buildingBaseObject;

    [Header("Building LOD's")]
    public LODGroup LODGroup;
    public List<GameObject> buildingLODs;

    [Header("Building Materials")]
    public Material[] buildingOriginalMaterials;
    public List<Material> buildingMaterials;
    public List<Material> childMaterials;

    public float height = 5;
    public float childHeight = 10;

    public BuildingPrefabHandler buildingPrefabHandler;

    [Header("Animation")]
    public Animator animationController;

    [Header("Building Interior")]
    public BuildingInterior buildingInterior;

    [Header("Exterior Volumetric Lights")]
    public GameObject exteriorVolumetricLight;

    [Header("ConstructionObjects")]
    public GameObject constructionObject;

    [Header("Modding")]
    public GameObject exteriorParent;
    public GameObject navParent;
    public MeshFilter navMeshFilter;
    
    public void SetBuildingOriginalMaterials()
    {
        // Both an empty array and an unassigned first slot are skipped, and in either case
        // buildingOriginalMaterials keeps its previous value.
        if (exteriorMeshes.Length > 0)
        {
            if (exteriorMeshes[0] != null)
            {
                buildingOriginalMaterials = exteriorMeshes[0].materials;
            }
        }
    }

    /// <summary>
    /// Needs at least four entries in exteriorMeshes, with fewer throwing IndexOutOfRangeException:
    /// 0 gets the repaired material, 1 glass, 2 destroyed, 3 broken glass.
    /// </summary>
    public void ResetBuildingMaterialsDestroyedLab()
    {
        SetMaterials(exteriorMeshes[0], destroyedLabRepaired);
        SetMaterials(exteriorMeshes[1], destroyedLabGlass);
        SetMaterials(exteriorMeshes[2], destroyedLabDestroyed);
        SetMaterials(exteriorMeshes[3], destroyedLabGlassBroken);
    }

    private void SetMaterials(Renderer renderer, Material material)
    {
        // Builds a new array with one slot per shared material slot and fills every slot with the
        // same material, so a renderer with three sub-meshes ends up with [m, m, m]. The whole
        // array is assigned back in one step.
        Material[] materials = new Material[renderer.sharedMaterials.Length];
        
        for (int i = 0; i < renderer.sharedMaterials.Length; i++)
        {
            materials[i] = material;
        }
        
        renderer.sharedMaterials = materials;
    }

    public void GenerateMaterials()
    {
        // Finds the handler by exact object name on every call; if no object has that name, Find
        // returns null and the GetComponent call throws.
        buildingPrefabHandler = GameObject.Find("BuildingPrefabHandler").GetComponent<BuildingPrefabHandler>();

        if (exteriorMeshes[0] && buildingPrefabHandler)
        {
            Material[] originalMaterials = exteriorMeshes[0].materials;
            // The list is cleared only once both checks pass. It is then rebuilt with one entry
            // per material slot of the main mesh, in slot order, each being whatever the handler
            // returns for that material.
            buildingMaterials.Clear();
            for (int i = 0; i < originalMaterials.Length; i++)
            {
                Material mat = buildingPrefabHandler.GetMaterial(originalMaterials[i]);
                buildingMaterials.Add(mat);
            }
        }
    }

    public void CalculateBuildingHeight()
    {
        // Renderer.bounds is in world space, so this is the world Y of the mesh's top, not its
        // height: a mesh spanning y=1 to y=6 gives 6.
        height = exteriorMeshes[0].bounds.max.y;
    }

    public void GenerateEntraceAndCenterObj()
    {
        // Position is set in world space after parenting, so each marker sits at the world origin
        // rather than at the building's own origin unless the building is at (0,0,0). Every call
        // adds another pair of markers.
        GameObject centrePoint = new GameObject();
        centrePoint.transform.parent = this.transform;
        centrePoint.transform.position = new Vector3(0, 0, 0);
        centrePoint.name = "BuildingCenterPoint";
        
        GameObject entrancePoint = new GameObject();
        entrancePoint.transform.parent = this.transform;
        entrancePoint.transform.position = new Vector3(0, 0, 0);
        entrancePoint.name = "BuildingEntrancePoint";
    }

}
