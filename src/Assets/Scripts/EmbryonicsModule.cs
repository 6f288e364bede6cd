/*
 * Holds inspector data: a building reference, a crew cap per chamber that defaults to five, and
 * starting transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmbryonicsModule : MonoBehaviour
{
    [Header("General References")]
    public BuildingModule buildingModule = null;
    
    public int maxCrewPerEmbryonicChamber = 5;
    public List<Transform> geneticallyModifiedCrewStartingPositions = new List<Transform>();
}
