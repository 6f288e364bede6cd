/*
 * Preview stage for the mod editor. It holds the exterior, interior and navigation objects and
 * renderers that ModelLoader assigns, and spins them and the footprint plane while rotateObject is
 * true. It also provides helpers to reset rotations, replace materials, size the footprint plane
 * and switch between the main and top-down cameras. ModEditorMenuController calls these helpers
 * when footprint mode is toggled and after a model loads.
 */
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class ObjectModViewer : MonoBehaviour
{
    public AssetModController objectModController;
    public ModEditorMenuController menuControllerModEditor;

    [HideInInspector] public GameObject loadedModExteriorObj;
    [HideInInspector] public MeshRenderer loadedModObjectMeshRenderer;
    [HideInInspector] public GameObject loadedModInteriorObject;
    [HideInInspector] public MeshRenderer loadedModInteriorObjectMeshRenderer;
    [HideInInspector] public GameObject loadedModNavigationObject;
    [HideInInspector] public MeshRenderer loadedModNavigationObjectMeshRenderer;
    public ModSceneInputController inputController;

    public Material defaultMaterial;
    public Material translucentMaterial;
    public Material glowingMaterial;
    public Material wireFrameMaterial;

    public GameObject footprintPlane;
    public MeshRenderer footprintPlaneMeshRenderer;

    public bool rotateObject = true;

    public Camera mainCamera;
    public Camera topDownCamera;

    // Update is called once per frame
    void Update()
    {
        // Each object turns 0.1 degrees around Y per frame, so the speed depends on frame rate: at
        // 60 fps that is 6 degrees per second.
        if(loadedModExteriorObj && rotateObject)
        {
            loadedModExteriorObj.transform.Rotate(new Vector3(0, 0.1f, 0));
        }

        if(loadedModInteriorObject && rotateObject)
        {
            loadedModInteriorObject.transform.Rotate(new Vector3(0, 0.1f, 0));
        }

        if (loadedModNavigationObject && rotateObject)
        {
            loadedModNavigationObject.transform.Rotate(new Vector3(0, 0.1f, 0));
        }

        if(rotateObject)
        {
            footprintPlane.transform.Rotate(new Vector3(0, 0.1f, 0));
        }
    }

    public void ResetTransforms()
    {
        if(loadedModExteriorObj)
        {
            loadedModExteriorObj.transform.rotation = Quaternion.identity;
        }
        if(loadedModInteriorObject)
        {
            loadedModInteriorObject.transform.rotation = Quaternion.identity;
        }
        if(loadedModNavigationObjectMeshRenderer)
        {
            loadedModNavigationObjectMeshRenderer.transform.rotation = Quaternion.identity;
        }
        
        footprintPlane.transform.rotation = Quaternion.identity;
    }
    
    public void SetMeshMaterial(MeshRenderer meshRenderer, Material material)
    {
        Debug.Log("set material");
        // Renderer.materials returns an array copy, so each slot is overwritten and the array is
        // assigned back; the slot count is kept, leaving one material per submesh.
        Material[] materials = meshRenderer.materials;
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i] = material;
        }
        meshRenderer.materials = materials;
    }

    public void SetFootprintPlaneSize()
    {
        // Reads whole numbers from the two input fields: "4" and "6" give scale (4, 0, 6). The Y
        // scale is always 0, and non-integer text makes int.Parse throw.
        footprintPlane.transform.localScale = new Vector3(int.Parse(objectModController.textAssetGenerator.footprintScaleXInputField.text),0,int.Parse(objectModController.textAssetGenerator.footprintScaleZInputField.text));
    }

    public void SetActiveCamera(int cameraSelected)
    {
        // 0 selects the main camera and 1 the top-down one, and the canvas's worldCamera follows;
        // any other value changes nothing.
        if(cameraSelected == 0)
        {
            mainCamera.gameObject.SetActive(true);
            topDownCamera.gameObject.SetActive(false);
            menuControllerModEditor.modEditorMainCanvas.worldCamera = mainCamera;
        }
        else if(cameraSelected == 1)
        {
            topDownCamera.gameObject.SetActive(true);
            mainCamera.gameObject.SetActive(false);
            menuControllerModEditor.modEditorMainCanvas.worldCamera = topDownCamera;
        }
    }
}
