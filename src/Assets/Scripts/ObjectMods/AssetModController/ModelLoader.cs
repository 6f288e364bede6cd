using TriLibCore;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads a model through a file picker and installs it in the viewer as the exterior, interior or
/// nav mesh, replacing the previous model of that kind.
/// </summary>
public class ModelLoader : MonoBehaviour
{
    [SerializeField] private AssetModController modController;
    [SerializeField] private ObjectModViewer modViewer;
    [SerializeField] private ModEditorMenuController modEditorMenuController;
    private GameObject _loadedGameObject;
    private ModMeshType modMeshType;
    [SerializeField] private Button _loadModelButton;
    [SerializeField] private Transform objectPositionTransform;

    public void LoadModel(int type)
    {
        Debug.Log("Load Model");
        // The callbacks read this field later, so it decides which slot the picked model fills.
        modMeshType = (ModMeshType)type;
        var assetLoaderOptions = AssetLoader.CreateDefaultLoaderOptions();
        var assetLoaderFilePicker = AssetLoaderFilePicker.Create();
        assetLoaderFilePicker.LoadModelFromFilePickerAsync("Select a Model file", OnLoad, OnMaterialsLoad, OnProgress, OnBeginLoad, OnError, null, assetLoaderOptions);
    }

    /// <summary>
    /// Called when the file picker closes and loading begins.
    /// </summary>
    /// <param name="filesSelected">Whether any file was selected.</param>
    private void OnBeginLoad(bool filesSelected)
    {
        // The button stays disabled while a file loads. OnLoad and OnError enable it again.
        _loadModelButton.interactable = !filesSelected;
    }

    /// <summary>
    /// Called when any error occurs.
    /// </summary>
    /// <param name="obj">The contextualized error, containing the original exception and the context passed to the method where the error was thrown.</param>
    private void OnError(IContextualizedError obj)
    {
        Debug.LogError($"An error ocurred while loading your Model: {obj.GetInnerException()}");
        _loadModelButton.interactable = true;
    }

    /// <summary>
    /// Called when the Model loading progress changes.
    /// </summary>
    /// <param name="assetLoaderContext">The context used to load the Model.</param>
    /// <param name="progress">The loading progress.</param>
    private void OnProgress(AssetLoaderContext assetLoaderContext, float progress)
    {
        Debug.Log($"Loading Model. Progress: {progress:P}");
    }

    /// <summary>
    /// Called when the Model Materials are loaded.
    /// </summary>
    /// <param name="assetLoaderContext">The context used to load the Model.</param>
    private void OnMaterialsLoad(AssetLoaderContext assetLoaderContext)
    {
        // OnLoad has already run for this context, so _loadedGameObject holds the same root
        // checked here.
        if(assetLoaderContext.RootGameObject != null)
        {
            Debug.Log("Materials loaded. Model fully loaded.");
        }
        else
        {
            Debug.Log("Model could not be loaded.");
            return;
        }
        

        if(modMeshType == ModMeshType.Exterior)
        {
            if(modController.modViewer.loadedModExteriorObj != null)
            {
                // Destroy takes effect at the end of the frame. The reference is replaced right
                // away.
                Destroy(modController.modViewer.loadedModExteriorObj);
            }
            modController.modViewer.loadedModExteriorObj = _loadedGameObject;
            // The renderer is expected on the root's first child. A root without children throws
            // here.
            var child = assetLoaderContext.RootGameObject.transform.GetChild(0).gameObject;
            modController.modViewer.loadedModObjectMeshRenderer = child.GetComponent<MeshRenderer>();
            modController.textAssetGenerator.assetLoaderContextExterior = assetLoaderContext;
            modEditorMenuController.modelNameTexts[0].text = assetLoaderContext.BasePath;
        }
        else if(modMeshType == ModMeshType.Interior)
        {
            if(modController.modViewer.loadedModInteriorObject != null)
            {
                Destroy(modController.modViewer.loadedModInteriorObject);
            }
            modController.modViewer.loadedModInteriorObject = _loadedGameObject;
            var child = assetLoaderContext.RootGameObject.transform.GetChild(0).gameObject;
            modController.modViewer.loadedModInteriorObjectMeshRenderer = child.GetComponent<MeshRenderer>();
            modController.textAssetGenerator.assetLoaderContextInterior = assetLoaderContext;
            modEditorMenuController.modelNameTexts[1].text = assetLoaderContext.Filename;
        }
        else if(modMeshType == ModMeshType.Nav)
        {
            if(modController.modViewer.loadedModNavigationObject != null)
            {
                Destroy(modController.modViewer.loadedModNavigationObject);
            }
            modController.modViewer.loadedModNavigationObject = _loadedGameObject;
            var child = assetLoaderContext.RootGameObject.transform.GetChild(0).gameObject;
            modController.modViewer.loadedModNavigationObjectMeshRenderer = child.GetComponent<MeshRenderer>();
            modController.textAssetGenerator.assetLoaderContextNav = assetLoaderContext;
            modEditorMenuController.modelNameTexts[2].text = assetLoaderContext.Filename;
        }

        // Reset before the material step so the new model starts unrotated, in line with the
        // others.
        modController.modViewer.ResetTransforms();
        // Swaps in the preview material for the slot just filled.
        modController.menuControllerModEditor.CheckStepAfterLoadObjectAndMaterials((int)modMeshType);
    }

    /// <summary>
    /// Called when a Model is loaded (the Meshes, Materials and Textures are not loaded at this stage). You can use this to apply transformations to your loaded Meshes before the LoadingProgress reaches 100%.
    /// </summary>
    /// <param name="assetLoaderContext">The context used to load the Model.</param>
    private void OnLoad(AssetLoaderContext assetLoaderContext)
    {
        // Kept for OnMaterialsLoad, which hands this root to the viewer.
        _loadedGameObject = assetLoaderContext.RootGameObject;
        if (_loadedGameObject != null)
        {
            // Moves the model to the viewing spot before its materials finish loading.
            _loadedGameObject.transform.position = objectPositionTransform.position;
            Debug.Log("Model loaded. Loading materials.");
        }
        else
        {
            Debug.Log("Model materials could not be loaded.");
        }
        _loadModelButton.interactable = true;
    }
}
