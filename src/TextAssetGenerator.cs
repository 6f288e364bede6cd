/*
 * Builds a building mod from an existing building prefab. Start fills the type dropdown with one
 * option per building. DropdownValueChanged uses reflection to copy each attached module's mod
 * properties into the matching field of modAsset, and shows them as ModProp entries whose
 * callbacks write edits back into modAsset. SaveAsset creates the mod's folder tree, writes
 * modAsset as JSON, and then calls Copy to place the loaded model files in the mod's Resources
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TriLibCore;
using UnityEngine;
using UnityEngine.UI;
using IOPath = System.IO.Path;

public class TextAssetGenerator : MonoBehaviour
{
    [SerializeField]
    PrefabManager prefabManager;
    [SerializeField]
    ModSceneInventory modSceneInventory;

    [SerializeField]
    private InputField buildingNameInputField;

    [SerializeField]
    private InputField modNameInputField;

    [SerializeField]
    private Dropdown buildingCategoryDropdown;

    [SerializeField]
    private Dropdown buildingTypeDropdown;

    [SerializeField]
    private InputField maxPopulationInputField;
    [SerializeField]
    private InputField powerUsageInputField;

    public InputField footprintScaleXInputField;
    public InputField footprintScaleZInputField;

    [Header("Scale:")]
    public InputField xScaleInputField;
    public InputField yScaleInputField;
    public InputField zScaleInputField;

    public string path;
    private string base_dir;

    [SerializeField]
    private ModAsset modAsset = new ModAsset();

    public AssetLoaderContext assetLoaderContextExterior;
    public AssetLoaderContext assetLoaderContextInterior;
    public AssetLoaderContext assetLoaderContextNav;

    void Awake()
    {
        // The path ends with a slash, so SaveAsset and Copy can append the mod name directly, for
        // example mods/MyMod/BuildingData.json.
        base_dir = Application.persistentDataPath + "/mods/";
    }


    void Start()
    {
        // Options are added in building-list order, because DropdownValueChanged uses the dropdown
        // value directly as a building index; a building with no module or an empty name still
        // gets a "Missing" entry, which keeps those indices lined up.
        for (int i = 0; i < prefabManager.prefabManagerScriptableObject.buildings.Count; i++)
        {
            string myString = "";
            if (prefabManager.prefabManagerScriptableObject.buildings[i].buildingModule != null)
            {
                myString = prefabManager.prefabManagerScriptableObject.buildings[i].buildingModule.objectName;
            }
            if (!myString.Equals(""))
            {
                buildingTypeDropdown.options.Add(new Dropdown.OptionData(myString, null));
            }
            else
            {
                buildingTypeDropdown.options.Add(new Dropdown.OptionData("Missing", null));
            }
        }
    }

    public void DropdownValueChanged(int change)
    {
        // An index outside the building list throws here, before the inventory is cleared.
        BuildingPrefab prefab = prefabManager.prefabManagerScriptableObject.buildings[change];

        //Set asset to building ID and clear inventory
        modAsset.modID = change.ToString();
        // Only public fields of AttachedModules are found by GetFields; each one must have a field
        // with the same name on modAsset to receive its values.
        Type t = typeof(BuildingModule.AttachedModules);
        modSceneInventory.inventoryBase.ClearInventory();

        FieldInfo[] fields = t.GetFields();
        FieldInfo[] assetFields = modAsset.GetType().GetFields();

        var propertiesList = new List<ModProp>();
        int i = 1;
        foreach (FieldInfo info in fields)
        {
            // With no buildingModule, every value is null, so no module is copied and the
            // inventory ends up empty.
            var value = prefab.buildingModule != null ? info.GetValue(prefab.buildingModule.attachedModules) : null;
            if (value != null)
            {
                //Cast and get values
                try
                {
                    // A module that doesn't implement IModdable throws InvalidCastException here;
                    // it is logged and skipped, and the remaining modules are still processed.
                    var moddableValue = ((IModdable)value).GetModProperties();

                    //Grab each module fields and corrolating value
                    Array.Find(assetFields, f => f.Name == info.Name).SetValue(modAsset, moddableValue);

                    //Get list of properties and values for the ModInventory display
                    propertiesList.AddRange(GetPropertiesAndvalues(info, moddableValue));
                }
                catch (InvalidCastException)
                {
                    Debug.LogError("Invalid cast, module isn't IModdable: " + info.Name);
                }
            }
            i++;
        }
        // The inventory was cleared first, so it shows only the newly selected building's
        // properties.
        modSceneInventory.CreateInventory<ModProp>(propertiesList);
    }

    private List<ModProp> GetPropertiesAndvalues(FieldInfo attachedModuleField, object moddableValues)
    {
        Type t = moddableValues.GetType();
        FieldInfo[] fields = t.GetFields();

        var onlyPropertiesList = new List<ModProp>();

        // The module object is read back from modAsset, after DropdownValueChanged stored it
        // there, so edits land on the object that will be saved.
        var modAssetField = modAsset.GetType().GetField(attachedModuleField.Name);
        var instanceOfModdableValues = modAssetField.GetValue(modAsset);

        //Header to help delimit categories in the inventory
        onlyPropertiesList.Add(new ModProp() { propertyName = attachedModuleField.FieldType.Name, header = true });

        //Grab fields and set them in moddy values object then set it in asset
        foreach (var field in fields)
        {
            var currentValue = field.GetValue(moddableValues);
            // Each callback captures its own field, sets the new value on the module object, and
            // writes that object back into modAsset; the write-back is needed when the module is a
            // struct, because reflection then works on a boxed copy.
            var callback = new UnityEngine.Events.UnityAction<object>((value) =>
            {
                field.SetValue(instanceOfModdableValues, value);
                modAssetField.SetValue(modAsset, instanceOfModdableValues);
            });

            onlyPropertiesList.Add(new ModProp()
            {
                propertyName = field.Name,
                propertyValue = currentValue,
                fieldType = field.FieldType,
                callback = callback
            });
        }

        return onlyPropertiesList;
    }

    public void SaveAsset()
    {
        // If the base folder can't be created, the error is logged and nothing is written.
        if (!System.IO.Directory.Exists(base_dir))
        {
            Debug.Log("mods directory doesn't exist under user data directory, creating it now");

            try
            {
                System.IO.Directory.CreateDirectory(base_dir);
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to create mods directory '" + base_dir + "': " + e.Message);
                return;
            }
        }
        string Modname = modNameInputField.text;
        // CreateDirectory does nothing when the folder already exists, so saving again under the
        // same mod name is allowed.
        System.IO.Directory.CreateDirectory(base_dir + Modname);
        System.IO.Directory.CreateDirectory(base_dir + Modname + "/Resources");
        System.IO.Directory.CreateDirectory(base_dir + Modname + "/Scripts");
        System.IO.Directory.CreateDirectory(base_dir + Modname + "/Audio");
        System.IO.Directory.CreateDirectory(base_dir + Modname + "/Meshes");
        System.IO.Directory.CreateDirectory(base_dir + Modname + "/Animations");
        // The JSON includes any edits made through the inventory callbacks, because those write
        // straight into modAsset.
        string serializedJson = JsonUtility.ToJson(modAsset);
        System.IO.File.WriteAllText(base_dir + Modname + "/BuildingData.json", serializedJson);
        // Copy runs after the folders exist; called on its own, it needs the Resources folder to
        // be present already.
        Copy();
    }
    /// <summary>
    /// Each loaded model that is set is copied to Resources as BuildingName_Exterior.fbx,
    /// _Interior.fbx or _Nav.fbx, replacing any existing file, and path is left holding the last
    /// source copied.
    /// </summary>
    public void Copy()
    {
        //Copy Meshes
        if (assetLoaderContextExterior != null)
        {
            path = assetLoaderContextExterior.Filename;
            System.IO.File.Copy(path, base_dir + modNameInputField.text + "/Resources/" + buildingNameInputField.text + "_Exterior.fbx", true);
        }
        if (assetLoaderContextInterior != null)
        {
            path = assetLoaderContextInterior.Filename;
            System.IO.File.Copy(path, base_dir + modNameInputField.text + "/Resources/" + buildingNameInputField.text + "_Interior.fbx", true);
        }
        if (assetLoaderContextNav != null)
        {
            path = assetLoaderContextNav.Filename;
            System.IO.File.Copy(path, base_dir + modNameInputField.text + "/Resources/" + buildingNameInputField.text + "_Nav.fbx", true);
        }
    }
}
