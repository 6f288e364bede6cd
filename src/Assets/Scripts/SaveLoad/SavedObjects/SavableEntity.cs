/*
 * Gives a scene object its save identity. The uniqueID is the object's name plus a GUID, and the
 * prefab ID indexes a same-named prefab in PrefabManagerScriptableObject. CaptureState and
 * RestoreState move data between every ISaveable under the object and a dictionary keyed by
 * component type name. Once SetPrefabID sets isInstantiated, Awake gives each object carrying that
 * flag, such as copies made from it, a fresh uniqueID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SavableEntity : MonoBehaviour
{
    [SerializeField] public string uniqueID = string.Empty;

    public bool isReadyToSave;
    public bool isInstantiated;
    public SavableType savableType;
    public PrefabManagerScriptableObject PrefabManagerScriptableObject;

    [SerializeField] private string prefabID = string.Empty;

    public void Awake()
    {
        if (isInstantiated == true)
        {
            GenerateUniqueID();
        }
    }

    #region Support

    public string prefabId
    {
        get
        {
            return this.prefabID;
        }
    }
    
    public string uniqueId
    {
        get
        {
            return this.uniqueID;
        }
    }
    

    public void GeneratePrefabID()
    {
        this.prefabID = GetPrefabID(this.gameObject.name);
    }

    /// <summary>
    /// Order matters here. The unique ID is made first if it is empty, and the prefab ID only if
    /// none is stored. The saved type is then derived from the components, and the instantiated
    /// flag is set last.
    /// </summary>
    public void SetPrefabID()
    {
        GetPrefabManager();
        if (this.uniqueId == string.Empty || this.uniqueId == "")
        {
            GenerateUniqueID();
        }

        if (this.prefabID == string.Empty)
        {
            this.prefabID = GetPrefabID(this.gameObject.name);
            Debug.LogError("Savable Entity: " + this.gameObject.name + " has been given a Prefab ID. Prefab ID: " + this.prefabID);
        }
        SetSavabletype();
        isInstantiated = true;
    }


    public void GetPrefabManager()
    {
    }


    /// <summary>
    /// Matches by exact GameObject name and skips null entries, returning the matching index as
    /// text; a name found at index 12 yields "12". With no match it logs an error and returns an
    /// empty string.
    /// </summary>
    public string GetPrefabID(string prefabName)
    {
        for (int i = 0; i < PrefabManagerScriptableObject.allPrefabs.Count; i++)
        {
            if (PrefabManagerScriptableObject.allPrefabs[i] != null)
            {
                if (PrefabManagerScriptableObject.allPrefabs[i].name == prefabName)
                {
                    return PrefabManagerScriptableObject.allPrefabs.IndexOf(PrefabManagerScriptableObject.allPrefabs[i]).ToString();
                }
            }
        }
        Debug.LogError("Couldn't find prefab in prefab manager list");
        return "";
    }

    /// <summary>
    /// The GameObject name has a new GUID appended directly, so the result differs on every call,
    /// even for objects with the same name.
    /// </summary>
    public void GenerateUniqueID()
    {
        uniqueID = this.gameObject.name + Guid.NewGuid().ToString();
    }
    #endregion


    #region Capture and Restore
    /// <summary>
    /// Keys are each component's full runtime type name, so two saveables of one type in this
    /// hierarchy share a key, and the later one overwrites the earlier. Components on inactive
    /// children are not included.
    /// </summary>
    public object CaptureState()
    {
        //Create dictionary for whole game
        Dictionary<string, object> state = new Dictionary<string, object>();
        foreach (ISaveable saveable in GetComponentsInChildren<ISaveable>())
        {
            state[saveable.GetType().ToString()] = saveable.SaveData();
        }
        return state;
    }

    /// <summary>
    /// The state must be the Dictionary&lt;string, object&gt; that CaptureState produces, or the
    /// cast throws. Components with no entry are left as they are, and an exception in one LoadData
    /// is logged so the rest still load.
    /// </summary>
    public void RestoreState(object state)
    {
        //Create dictionary for whole game
        //dictionary<savable type, state>
        System.Collections.Generic.Dictionary<string, object> stateDict = (System.Collections.Generic.Dictionary<string, object>)state;

        //SaveableEntities may have an number of sub components from which to load data
        foreach (ISaveable saveable in GetComponentsInChildren<ISaveable>())
        {
            string saveableType = saveable.GetType().ToString();
            object val;
            if (stateDict.TryGetValue(saveableType, out val))
            {
                try
                {
                    saveable.LoadData(val);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error Loading: " + saveableType);

                    Debug.LogError("Fatal Load error\n\t" + ex);


                }
            }

        }


    }
    #endregion

    /// <summary>
    /// Each check overwrites the one before it, so the last matching component decides. For
    /// example, BuildingModule plus TunnelConnectionPrefab gives Tunnel, but adding a Resource
    /// makes it Resource. With none of these components the type is left unchanged.
    /// </summary>
    public void SetSavabletype()
    {
        if (GetComponent<BuildingModule>())
        {
            savableType = SavableType.Building;
        }
        if (GetComponent<BuildingModule>() && GetComponent<TunnelConnectionPrefab>())
        {
            savableType = SavableType.Tunnel;
        }
        if (GetComponent<TunnelModule>())
        {
            savableType = SavableType.Building;
        }
        if (GetComponent<CrewClickableObject>())
        {
            savableType = SavableType.Crew;
        }
        if (GetComponent<ControllableUnit>())
        {
            savableType = SavableType.Submarine;
        }
        if (GetComponent<Resource>())
        {
            savableType = SavableType.Resource;
        }
        if (GetComponent<TunnelSplineModule>())
        {
            savableType = SavableType.Tunnel;
        }
    }

}
