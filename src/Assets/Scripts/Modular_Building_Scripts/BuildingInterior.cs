using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

/// <summary>The inside of a building: its interior light, lit while the building works.</summary>
public class BuildingInterior : MonoBehaviour
{
    public HDAdditionalLightData interiorLightHD;
}
