/*
 * Scans the mods folder under the persistent data path, builds a Mod or BuildingMod record for
 * each subfolder, and spawns one toggle per mod. A subfolder containing a JSON file becomes a
 * BuildingMod: its ModAsset comes from that JSON and its mesh names from the .fbx files in its
 * Resources folder. Other subfolders become plain Mods. Active mods are later queried by folder
 * path for Lua scripts and by ID for building availability, and LoadModel loads model files
 * through TriLib and caches them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class ModLoader : MonoBehaviour
{
    /// <summary>
    /// Keyed by model path; each cached context's root object serves as a template that LoadModel
    /// clones and never hands out itself.
    /// </summary>
    private Dictionary<string, TriLibCore.AssetLoaderContext> objectCache = new Dictionary<string, TriLibCore.AssetLoaderContext>();

    public List<BuildingTypesEnum> buildingTypes;
    
    public List<Mod> allMods;
    public List<BuildingMod> buildingMods;

    public GameObject trilibModel;

    [SerializeField] private ModToggle modToggleObject;
    [SerializeField] private Transform modToggleObjectsParentTransform;
    [SerializeField] private Transform modToggleObjectsStartPosition;

    public List<ModToggle> modToggles;

    private void Awake()
    {
        GetModFolderNames();
    }

    public void GetModFolderNames()
    {
        // Fresh lists on each scan, so active flags set earlier are lost and every mod starts
        // inactive again.
        allMods = new List<Mod>();
        buildingMods = new List<BuildingMod>();

        ClearModToggles();
        var path = Application.persistentDataPath + "/mods";

        // Without a mods folder both lists stay empty and no toggles are created.
        if (Directory.Exists(path) == false)
        {
            Debug.Log("No mods loaded - mods subdirectory not found under " + Application.persistentDataPath);
            return;
        }

        // GetDirectories on an absolute path returns full paths, so modName ends up holding the
        // mod folder's full path.
        var directoryNames = Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly);
        for (int i = 0; i < directoryNames.Length; i++)
        {
            bool scriptFileFound = false;
            DirectoryInfo info = new DirectoryInfo(directoryNames[i]);
            ModAsset modAsset = new ModAsset();

            FileInfo[] scriptFiles = info.GetFiles("*.json");

            if (scriptFiles.Length != 0)
            {
                scriptFileFound = true;

                // Only the first JSON file GetFiles returns is read; FromJsonOverwrite sets the
                // fields present in the JSON and leaves the rest at their defaults.
                StreamReader reader = new StreamReader(directoryNames[i] +"/"+ scriptFiles[0].Name);
                var s = reader.ReadToEnd();
                reader.Close();

                JsonUtility.FromJsonOverwrite(s, modAsset);
            }
            
            if (scriptFileFound)
            {
                DirectoryInfo resourcesinfo = new DirectoryInfo(directoryNames[i]+"/Resources");
                // A missing Resources folder yields no model files, leaving all three mesh names
                // null.
                FileInfo[] modelFiles = resourcesinfo.Exists ? resourcesinfo.GetFiles("*.fbx") : new FileInfo[0];
                
                BuildingMod buildingMod = new BuildingMod();
                buildingMod.modName = directoryNames[i];
                foreach (var model in modelFiles)
                {
                    // The suffix picks the slot: Dock_Exterior.fbx sets modMeshName. When two
                    // files share a suffix the later one in the listing wins, and other .fbx names
                    // are ignored.
                    if(model.Name.EndsWith("_Exterior.fbx"))
                    {
                        buildingMod.modMeshName = model.Name;
                    }
                    else if(model.Name.EndsWith("_Interior.fbx"))
                    {
                        buildingMod.modInteriorMeshName = model.Name;
                    }
                    else if(model.Name.EndsWith("_Nav.fbx"))
                    {
                        buildingMod.modNavMeshName = model.Name;
                    }
                }

                buildingMod.prefabID = modAsset.modID;
                buildingMod.modAsset = modAsset;
                buildingMod.active = false;
                
                buildingMods.Add(buildingMod);
                allMods.Add(buildingMod);
            }
            else
            {
                Mod mod = new Mod();
                mod.active = false;
                mod.modName = directoryNames[i];
                allMods.Add(mod);
            }
        }

        for (int i = 0; i < allMods.Count; i++)
        {
            ModToggle modToggle = Instantiate(modToggleObject, modToggleObjectsParentTransform);
            modToggle.mod = allMods[i];
            // Each toggle moves 25 units further down than the previous one, so the fourth (i = 3)
            // is shifted down 75.
            modToggle.transform.Translate(0,-25*i,0);
            modToggle.modNameText.text = allMods[i].modName;

            modToggles.Add(modToggle);
        }
    }


    private void ClearModToggles()
    {
        for (int i = 0; i < modToggles.Count; i++)
        {
            Destroy(modToggles[i].gameObject);
        }
        modToggles.Clear();
    }

    public List<string> GetActivatedModNames()
    {
        List<string> activeModNames = new List<string>();

        List<Mod> activeMods = allMods.FindAll(m => m.active);

        for (int i = 0; i < activeMods.Count; i++)
        {
            activeModNames.Add(activeMods[i].modName);
        }

        return activeModNames;
    }
    
    public List<string> GetActivatedLuaModFileNames()
    {
        List<string> foundScriptFilePaths = new List<string>();

        List<string> activeModNames = GetActivatedModNames();

        for (int i = 0; i < activeModNames.Count; i++)
        {
            // modName is the mod folder's full path, so this searches that folder's Scripts
            // subfolder; mods without one add nothing.
            DirectoryInfo info = new DirectoryInfo(activeModNames[i]+"/Scripts");
            FileInfo[] scriptFiles = info.Exists ? info.GetFiles("*.lua") : new FileInfo[0];

            for (int j = 0; j < scriptFiles.Length; j++)
            {
                foundScriptFilePaths.Add(scriptFiles[j].FullName);
            }
        }
        return foundScriptFilePaths;
    }
    
    public GameObject LoadModel(string modelPath)
    {
        // A cached entry is reused only while its root object still exists. If the root was
        // destroyed, Unity's null check fails, the entry is dropped and the model is loaded again.
        if (objectCache.ContainsKey(modelPath))
        {
            if (objectCache[modelPath].RootGameObject != null)
            {
                return Instantiate(objectCache[modelPath].RootGameObject);
            }
            else 
            {
                objectCache.Remove(modelPath);
            }
        }
        var assetLoaderOptions = TriLibCore.AssetLoader.CreateDefaultLoaderOptions();

        // Loads without a worker thread, so the model is built by the time the call returns.
        var assetLoaderContext = TriLibCore.AssetLoader.LoadModelFromFileNoThread(modelPath, OnError, null, assetLoaderOptions);

        objectCache.Add(modelPath, assetLoaderContext);

        // The loaded root stays in the scene as the cached template; the caller gets a copy.
        return Instantiate(assetLoaderContext.RootGameObject);
    }
    
    private void OnError(TriLibCore.IContextualizedError obj)
    {
        Debug.LogError($"An error ocurred while loading your Model: {obj.GetInnerException()}");
    }

    /// <summary>
    /// Called when the Model loading progress changes.
    /// </summary>
    /// <param name="assetLoaderContext">The context used to load the Model.</param>
    /// <param name="progress">The loading progress.</param>
    private void OnProgress(TriLibCore.AssetLoaderContext assetLoaderContext, float progress)
    {
        Debug.Log($"Loading Model. Progress: {progress:P}");
    }

    /// <summary>
    /// Called when the Model Materials are loaded.
    /// </summary>
    /// <param name="assetLoaderContext">The context used to load the Model.</param>
    private void OnMaterialsLoad(TriLibCore.AssetLoaderContext assetLoaderContext)
    {
        Debug.Log("Materials loaded. Model fully loaded.");
    }

    /// <summary>
    /// Called when a Model is loaded (the Meshes, Materials and Textures are not loaded at this stage).
    /// </summary>
    /// <param name="assetLoaderContext">The context used to load the Model.</param>
    private void OnLoad(TriLibCore.AssetLoaderContext assetLoaderContext)
    {
        Debug.Log("Model loaded. Loading materials.");
    }

    public bool isBuildingModActive(int ID)
    {
        bool active = true;
        // ID is matched against modAsset.modID as text, so 12 matches "12". The first match's
        // active flag is returned, and an ID with no matching mod reports true.
        BuildingMod busModFound = buildingMods.FirstOrDefault(x => x.modAsset.modID == ID.ToString());
        if(busModFound != null)
        {
            active = busModFound.active;
        }

        return active;
    }
}
