/*
 * Spawns test buildings at random positions on Start and assigns their exterior materials. In the
 * default mode every prefab in the test list is spawned numberOfBuildingsToSpawn times and gets
 * either the one shared material or the material at the prefab's own index. In multi-material mode
 * the single buildingModule prefab is spawned that many times, and each used material is applied
 * to its matching slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingSpawnController : MonoBehaviour
{
    [SerializeField]
    [Header("Drag the building you want to test here")]
    private List<BuildingModule> buildingModulesForTesting;
    [Header("Drag test material here")]
    [SerializeField]
    private List<Material> material;
    [SerializeField]
    private Material singleMaterial;
    [Header("Set the number of test buildings you would like to spawn")]
    [SerializeField]
    private int numberOfBuildingsToSpawn;
    [SerializeField]
    private bool isSingleMaterial;

    private BuildingModule building;

    [Header("Alexs Multi Material per Building Test")]
    public BuildingModule buildingModule;
    public List<Material> usedMaterials;
    public bool multiMaterialTesting;

    // Start is called before the first frame update
    void Start()
    {
        if(multiMaterialTesting == false)
        {
            for (int i = 0; i < buildingModulesForTesting.Count; i++)
            {
                for (int j = 0; j < numberOfBuildingsToSpawn; j++)
                {
                    building = Instantiate(buildingModulesForTesting[i]);
                    // The int overload of Random.Range excludes its upper bound, so x falls in
                    // -200 to 199 and y and z fall in -100 to 99.
                    building.transform.position = new Vector3(Random.Range(-200, 200), Random.Range(-100, 100), Random.Range(-100, 100));

                    if (isSingleMaterial == true)
                    {
                        building.SetMaterialOnBuildingExteriorMeshArray(singleMaterial, 0);
                    }
                    else
                    {
                        // Materials are paired with prefabs by index, so the material list needs
                        // at least as many entries as the test prefab list.
                        building.SetMaterialOnBuildingExteriorMeshArray(material[i], 0);
                    }
                }
            }
        }
        else
        {
            for(int j = 0; j < numberOfBuildingsToSpawn; j++)
            {
                building = Instantiate(buildingModule);
				building.transform.position = new Vector3(Random.Range(-200, 200), Random.Range(-100, 100), Random.Range(-100, 100));
				// Material i goes to exterior slot i, so three used materials set slots 0, 1 and
				// 2.
				for (int i = 0; i < usedMaterials.Count; i++)
                {
                    building.SetMaterialOnBuildingExteriorMeshArray(usedMaterials[i], i);
                }
                
			}

        }
    }
}
