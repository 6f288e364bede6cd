/*
 * Answers two kinds of lookup for saving and loading. Index lookups return prefabs, sprites,
 * building objects, building modules and exclusion flags straight from lists on the assigned
 * PrefabManagerScriptableObject, so an out-of-range id throws. Unique-ID lookups scan arrays of
 * scene components and compare the saved ID of each component's SavableEntity with the requested
 * one. Each array is filled by FindObjectsOfType the first time its property is read and reused
 * afterwards. A failed unique-ID lookup logs an error with the current stack trace and returns
 * null.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before any index lookup, since each of them reads its lists directly.
    /// </summary>
    public PrefabManagerScriptableObject prefabManagerScriptableObject;

    /// <summary>
    /// Each cache stays null until its property first runs a scene search, and it is not rebuilt
    /// after that. Objects created later are missed and destroyed ones remain as null entries
    /// unless the cache is reset through its setter.
    /// </summary>
    private SavableEntity[] _savableEntityCache;
    private BuildingModule[] _buildingModuleCache;
    private TunnelModule[] _tunnelModuleCache;
    private PowerLineModule[] _powerLineModuleCache;
    private Resource[] _resourceCache;
    private ControllableUnit[] _controllableUnitCache;
    private PointOfInterest[] _pointOfInterestCache;
    private ExpeditionObject[] _expeditionObjectCache;
    private Habitat[] _habitatCache;
    private AnomalyTumor[] _tumorCache;
    private ClickableObject[] _clickableObjectCache;


    /// <summary>
    /// The id is a position in allPrefabs, the same index that SavableEntity.GetPrefabID returns as
    /// a string, so a stored prefab ID has to be parsed to an int before this call.
    /// </summary>
    public GameObject GetPrefab(int id)
    {
        return prefabManagerScriptableObject.allPrefabs[id];
    }

    /// <summary>
    /// Reads resourcePrefabs, which is a different list from allPrefabs, so the same number can
    /// point at different entries across these methods.
    /// </summary>
    public Sprite GetResourceSprite(int id)
    {
        return prefabManagerScriptableObject.resourcePrefabs[id].resourceSprite;
    }
    /// <summary>
    /// Building ids index the buildings list, which this method shares with the three that follow.
    /// </summary>
    public Sprite GetBuildingSprite(int id)
    {
        return prefabManagerScriptableObject.buildings[id].buildingIcon;
    }
    public GameObject GetBuildingGameObject(int id)
    {
        return prefabManagerScriptableObject.buildings[id].gameObject;
    }


    /// <summary>
    /// gets building module component instead of gameobject - used mainly for scaffolding
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public BuildingModule GetBuildingModuleFromID(int id)
    {
        // Returns the component rather than the GameObject of the same buildings entry.
        return prefabManagerScriptableObject.buildings[id].buildingModule;
    }

    /// <summary>
    /// Determines if prefab is to be removed from building list
    /// </summary>
    public bool IsPrefabExcluded(int id)
    {
        return prefabManagerScriptableObject.buildings[id].excludeFromBuildingList;
    }
    //GetUniqueGameObject
    private SavableEntity[] SavableEntityCache
    {
        // This is a null check, not an empty check, so a search that found nothing caches an empty
        // array and is not repeated.
        get
        {
            if (_savableEntityCache == null)
            {
                _savableEntityCache = FindObjectsOfType<SavableEntity>();
            }
            return _savableEntityCache;
        }
        set
        {
            _savableEntityCache = value;
        }
    }
    /// <summary>
    /// Scans every cached entity without stopping, so if two entities share an ID the last one in
    /// the array wins. If none match, it logs and returns null.
    /// </summary>
    public GameObject GetUniqueGameObject(string uniqueID)
    {
        GameObject goToReturn = null;
        for (int i = 0; i < SavableEntityCache.Length; i++)
        {
            if (SavableEntityCache[i].uniqueID == uniqueID)
            {
                goToReturn = SavableEntityCache[i].gameObject;
            }
        }
        if (goToReturn != null)
        {
            return goToReturn;
        }

        // The appended stack trace shows which loader asked for the missing ID.
        Debug.LogError("Error on Load: Could not find gameobject of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    //Get unique building module
    private BuildingModule[] BuildingModuleCache
    {
        get
        {
            if (_buildingModuleCache == null)
            {
                _buildingModuleCache = FindObjectsOfType<BuildingModule>();
            }
            return _buildingModuleCache;
        }
        set
        {
            _buildingModuleCache = value;
        }
    }
    /// <summary>
    /// Returns the first match. Destroyed modules compare equal to null in Unity, so each one is
    /// logged and skipped. Modules without a SavableEntity are skipped silently, and the scan goes
    /// on in both cases.
    /// </summary>
    public BuildingModule GetUniqueBuildingModule(string uniqueID)
    {
        for (int i = 0; i < BuildingModuleCache.Length; i++)
        {
            if (BuildingModuleCache[i] != null)
            {
                if (BuildingModuleCache[i].savableEntity != null)
                {
                    if (BuildingModuleCache[i].savableEntity.uniqueID == uniqueID)
                    {
                        return BuildingModuleCache[i];
                    }
                }
            } else
            {
                // Logged once per null element on every call, so each lookup made after an object
                // is destroyed repeats this error.
                Debug.LogError("An element in the buildingModuleCache has become null at some point during load");
            }
        }
        Debug.LogError("Error on Load: Could not find building module of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    //Get Unique tunnel module
    private TunnelModule[] TunnelModuleCache
    {
        get
        {
            if (_tunnelModuleCache == null)
            {
                _tunnelModuleCache = FindObjectsOfType<TunnelModule>();
            }
            return _tunnelModuleCache;
        }
        set
        {
            _tunnelModuleCache = value;
        }
    }
    /// <summary>
    /// Keeps the last match. Each cached tunnel must have its buildingModule and that module's
    /// savableEntity set; otherwise the comparison throws a NullReferenceException instead of
    /// logging.
    /// </summary>
    public TunnelModule GetUniqueTunnelModule(string uniqueID)
    {
        TunnelModule goToReturn = null;
        for (int i = 0; i < TunnelModuleCache.Length; i++)
        {
            if (TunnelModuleCache[i].buildingModule.savableEntity.uniqueID == uniqueID)
            {
                goToReturn = TunnelModuleCache[i];
            }
        }
        if (goToReturn != null)
        {
            return goToReturn;
        }
        Debug.LogError("Error on Load: Could not find tunnel module of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    //Get Unique powerline module
    private PowerLineModule[] PowerLineModuleCache
    {
        get
        {
            if (_powerLineModuleCache == null)
            {
                _powerLineModuleCache = FindObjectsOfType<PowerLineModule>();
            }
            return _powerLineModuleCache;
        }
        set
        {
            _powerLineModuleCache = value;
        }
    }
    /// <summary>
    /// Same scan as the tunnel lookup: the last match wins, and a missing buildingModule or
    /// savableEntity throws.
    /// </summary>
    public PowerLineModule GetUniquePowerlineModule(string uniqueID)
    {
        PowerLineModule goToReturn = null;
        for (int i = 0; i < PowerLineModuleCache.Length; i++)
        {
            if (PowerLineModuleCache[i].buildingModule.savableEntity.uniqueID == uniqueID)
            {
                goToReturn = PowerLineModuleCache[i];
            }
        }
        if (goToReturn != null)
        {
            return goToReturn;
        }
        Debug.LogError("Error on Load: Could not find powerline module of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    //Get unique resource
    public Resource[] ResourceCache
    {
        get
        {
            if (_resourceCache == null)
            {
                _resourceCache = FindObjectsOfType<Resource>();
            }
            return _resourceCache;
        }
        set
        {
            _resourceCache = value;
        }
    }
    /// <summary>
    /// The last match wins. Each cached resource needs a savableEntity, otherwise the comparison
    /// throws.
    /// </summary>
    public Resource GetUniqueResource(string uniqueID)
    {
        Resource goToReturn = null;
        for (int i = 0; i < ResourceCache.Length; i++)
        {
            if (ResourceCache[i].savableEntity.uniqueID == uniqueID)
            {
                goToReturn = ResourceCache[i];
            }
        }
        if (goToReturn != null)
        {
            return goToReturn;
        }
        Debug.LogError("Error on Load: Could not find resource of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    //Get Unique Controllable Unit
    private ControllableUnit[] ControllableUnitCache
    {
        get
        {
            if (_controllableUnitCache == null)
            {
                _controllableUnitCache = FindObjectsOfType<ControllableUnit>();
            }
            return _controllableUnitCache;
        }
        set
        {
            _controllableUnitCache = value;
        }
    }
    /// <summary>
    /// Same pattern: the last matching unit is kept, and a unit without a savableEntity throws.
    /// </summary>
    public ControllableUnit GetControllableUnit(string uniqueID)
    {
        ControllableUnit goToReturn = null;
        for (int i = 0; i < ControllableUnitCache.Length; i++)
        {
            if (ControllableUnitCache[i].savableEntity.uniqueID == uniqueID)
            {
                goToReturn = ControllableUnitCache[i];
            }
        }
        if (goToReturn != null)
        {
            return goToReturn;
        }
        Debug.LogError("Error on Load: Could not find controllableunit of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    //Get Unique point of interest
    private PointOfInterest[] PointOfInterestCache
    {
        get
        {
            if (_pointOfInterestCache == null)
            {
                _pointOfInterestCache = FindObjectsOfType<PointOfInterest>();
            }
            return _pointOfInterestCache;
        }
        set
        {
            _pointOfInterestCache = value;
        }
    }
    /// <summary>
    /// Same pattern for points of interest: the last match wins, and a null savableEntity throws.
    /// </summary>
    public PointOfInterest GetUniquePointOfInterest(string uniqueID)
    {
        PointOfInterest goToReturn = null;
        for (int i = 0; i < PointOfInterestCache.Length; i++)
        {
            if (PointOfInterestCache[i].savableEntity.uniqueID == uniqueID)
            {
                goToReturn = PointOfInterestCache[i];
            }
        }
        if (goToReturn != null)
        {
            return goToReturn;
        }
        Debug.LogError("Error on Load: Could not find point of interest of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }


    //Get Unique Expedition Object
    private ExpeditionObject[] ExpeditionObjectCache
    {
        get
        {
            if (_expeditionObjectCache == null)
            {
                _expeditionObjectCache = FindObjectsOfType<ExpeditionObject>();
            }
            return _expeditionObjectCache;
        }
        set
        {
            _expeditionObjectCache = value;
        }
    }
    /// <summary>
    /// Calls GetComponent on every iteration, so the SavableEntity must sit on the same GameObject
    /// as the expedition object, and one without it throws. The last match wins.
    /// </summary>
    public ExpeditionObject GetUniqueExpeditionObject(string uniqueID)
    {
        ExpeditionObject goToReturn = null;
        for (int i = 0; i < ExpeditionObjectCache.Length; i++)
        {
            if (ExpeditionObjectCache[i].GetComponent<SavableEntity>().uniqueID == uniqueID)
            {
                goToReturn = ExpeditionObjectCache[i];
            }
        }
        if (goToReturn != null)
        {
            return goToReturn;
        }
        Debug.LogError("Error on Load: Could not find expedition object of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    //Get Unique Habiat
    private Habitat[] HabitatCache
    {
        get
        {
            if (_habitatCache == null)
            {
                _habitatCache = FindObjectsOfType<Habitat>();
            }
            return _habitatCache;
        }
        set
        {
            _habitatCache = value;
        }
    }

    //Get Unique Tumor
    private AnomalyTumor[] TumorCache
    {
        get
        {
            if (_tumorCache == null)
            {
                _tumorCache = FindObjectsOfType<AnomalyTumor>();
            }
            return _tumorCache;
        }
        set
        {
            _tumorCache = value;
        }
    }



    /// <summary>
    /// Unlike most lookups here, returns the first habitat whose ID matches and stops scanning.
    /// </summary>
    public Habitat GetUniqueHabitat(string uniqueID)
    {
        for (int i = 0; i < HabitatCache.Length; i++)
        {
            if (HabitatCache[i].savableEntity.uniqueID == uniqueID)
            {
                return HabitatCache[i];
            }
        }
        Debug.LogError("Error on Load: Could not find habitat of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    /// <summary>
    /// Also returns the first match; the tumor cache is filled on first use like the others.
    /// </summary>
    public AnomalyTumor GetUniqueTumor(string uniqueID)
    {
        for (int i = 0; i < TumorCache.Length; i++)
        {
            if (TumorCache[i].savableEntity.uniqueID == uniqueID)
            {
                return TumorCache[i];
            }
        }
        Debug.LogError("Error on Load: Could not find tumor of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }

    //Get unique clickable object (MS SPECIFIC)

    private ClickableObject[] ClickableObjectCache
    {
        get
        {
            if (_clickableObjectCache == null)
            {
                _clickableObjectCache = FindObjectsOfType<ClickableObject>();
            }
            return _clickableObjectCache;
        }
        set
        {
            _clickableObjectCache = value;
        }
    }

    /// <summary>
    /// Fetches the SavableEntity of each clickable object and skips objects without one instead of
    /// throwing. It returns the first match, compared through the uniqueId property, which reads
    /// the same field as uniqueID.
    /// </summary>
    public ClickableObject GetUniqueClickableObject(string uniqueID)
    {
        SavableEntity uniqueEntity;
        ClickableObject goToReturn = null;
        for (int i = 0; i < ClickableObjectCache.Length; i++)
        {
            uniqueEntity = ClickableObjectCache[i].GetComponent<SavableEntity>();

            if (uniqueEntity != null)
            {
                if (uniqueEntity.uniqueId == uniqueID)
                {
                    return ClickableObjectCache[i];
                }
            }

        }
        Debug.LogError("Error on Load: Could not find clickable object of UID: " + uniqueID + "StackTrace: " + System.Environment.StackTrace);
        return null;
    }





    /// <summary>
    /// Opens an external spreadsheet in the system browser when chosen from this component's
    /// context menu in the Unity inspector.
    /// </summary>
    [ContextMenu("Open Identifier Spreadsheet")]
    public void OpenIdentifierDoc()
    {
        Application.OpenURL("https://docs.google.com/spreadsheets/d/SPREADSHEET_ID/edit#gid=0");
    }
}
