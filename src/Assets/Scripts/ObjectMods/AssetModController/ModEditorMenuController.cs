/*
 * Editor UI logic for the mod viewer. It switches between the rotating preview and the top-down
 * footprint view, applies wireframe or glowing materials to freshly loaded meshes, and shows the
 * settings panel picked in the building function dropdown. All viewer work goes through the
 * ObjectModViewer reached via objectModController, whose renderers ModelLoader fills before
 * calling CheckStepAfterLoadObjectAndMaterials.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModEditorMenuController : MonoBehaviour
{
    public Canvas modEditorMainCanvas;
    [SerializeField] private AssetModController objectModController;
    [SerializeField] private GameObject footprintPanel;
    [SerializeField] private GameObject[] powerFunctionPanels;
    [SerializeField] private Dropdown functionSelectDropDown;
    public Text[] modelNameTexts;

    public void ToggleBuildingFootprintMode(bool active)
    {
        objectModController.modViewer.footprintPlane.SetActive(active);
        footprintPanel.SetActive(active);
        // Rotation stops while the footprint is shown and ResetTransforms zeroes every rotation
        // before the top-down camera (index 1) takes over; turning the mode off resumes rotation
        // under camera 0.
        objectModController.modViewer.rotateObject = !active;
        objectModController.modViewer.ResetTransforms();
        if(active)
        {
            objectModController.modViewer.SetActiveCamera(1);
        }
        else
        {
            objectModController.modViewer.SetActiveCamera(0);
        }
    }

    public void CheckStepAfterLoadObjectAndMaterials(int modelNumber)
    {
        // Only the exterior renderer is checked, so interior and nav materials are replaced only
        // once an exterior mesh is loaded; modelNumber is ModelLoader's mesh type cast to int.
        if(objectModController.modViewer.loadedModObjectMeshRenderer)
        {
            //for exterior, set to wireframe
            if(modelNumber == 0)
            {
                objectModController.modViewer.SetMeshMaterial(objectModController.modViewer.loadedModObjectMeshRenderer, objectModController.modViewer.wireFrameMaterial);
            }
            //for interior, set to glowing material (in case they want trigger boxes, meshers, etc.)
            else if(modelNumber == 1)
            {
                objectModController.modViewer.SetMeshMaterial(objectModController.modViewer.loadedModInteriorObjectMeshRenderer, objectModController.modViewer.glowingMaterial);
            }
            //for nav mesh, set to glowing material
            else if(modelNumber == 2)
            {
                objectModController.modViewer.SetMeshMaterial(objectModController.modViewer.loadedModNavigationObjectMeshRenderer, objectModController.modViewer.glowingMaterial);
            }

        }
    }

    public void SelectBuildingFunction()
    {
        // Dropdown index 0 leaves every panel hidden. Index v shows panel v-1: value 2 shows
        // powerFunctionPanels[1], and the loop hides the rest.
        if(functionSelectDropDown.value >= 1)
        {
            powerFunctionPanels[functionSelectDropDown.value-1].SetActive(true);
        }
        
        for (int i = 0; i < powerFunctionPanels.Length; i++)
        {
            if(functionSelectDropDown.value-1 != i)
            {
                powerFunctionPanels[i].SetActive(false);
            }
        }
    }
}
