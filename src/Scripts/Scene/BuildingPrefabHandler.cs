/*
 * Maps a mesh's source material to its dissolve-effect counterpart by exact name, choosing from
 * dissolve materials assigned in the Inspector.
 */
using UnityEngine;

public class BuildingPrefabHandler : MonoBehaviour
{
    public Material clothDissolveMaterial;
    public Material genericDissolveMaterial;
    public Material hiroglyphDissolveMaterial;
    public Material metalDissolveMaterial;
    public Material mudDissolveMaterial;
    public Material mudBrickDissolveMaterial;
    public Material stoneDissolveMaterial;
    public Material woodDissolveMaterial;

    public Material GetMaterial(Material material)
    {
        // Null input, or any name not matched below, falls back to the generic dissolve material.
        // Matching is exact, case-sensitive equality on Material.name.
        Material mat = genericDissolveMaterial;
        if(material != null)
        {
            if(material.name == "JA3D_Cloth")
            {
                mat = clothDissolveMaterial;
            }else if(material.name == "SIN_Generic")
            {
                mat = genericDissolveMaterial;
            }else if(material.name == "SIN_Hieroglyphs")
            {
                mat = hiroglyphDissolveMaterial;
            }else if(material.name == "SIN_Metal 1")
            {
                mat = metalDissolveMaterial;
            }else if(material.name == "SIN_Mud")
            {
                mat = mudDissolveMaterial;
            }else if(material.name == "SIN_MudBrick")
            {
                mat = mudBrickDissolveMaterial;
            }else if(material.name == "SIN_Stone" || material.name == "SIN_StoneBlocks")
            {
                mat = stoneDissolveMaterial;
            }else if(material.name == "SIN_Wood")
            {
                mat = woodDissolveMaterial;
            }
        }
        return mat;
    }
}
