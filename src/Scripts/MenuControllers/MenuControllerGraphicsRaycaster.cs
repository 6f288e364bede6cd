/*
 * Switches every GraphicRaycaster in the inspector-set list on or off together, so the UI in those
 * canvases starts or stops receiving pointer hits; an empty list does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuControllerGraphicsRaycaster : MonoBehaviour
{
    public List<GraphicRaycaster> buildingPlacementGraphicRaycasters = new List<GraphicRaycaster>();

    public void ActivateGraphicRaycasters()
    {
   
        for (int i = 0; i < buildingPlacementGraphicRaycasters.Count; i++)
        {
            buildingPlacementGraphicRaycasters[i].enabled = true;
        }
    }

    public void DeactivateGraphicRaycasters()
    {
        for (int i = 0; i < buildingPlacementGraphicRaycasters.Count; i++)
        {
            buildingPlacementGraphicRaycasters[i].enabled = false;
        }
    }
}
