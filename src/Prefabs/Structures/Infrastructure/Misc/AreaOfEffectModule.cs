/*
 * Periodically scans a sphere around the object for colliders on the BuildingVolume and
 * ClickableObject layers and reports what it finds, grouped by kind, to Unity events and optional
 * Lua callbacks. Initialise copies the moddable settings into fields and, for a positive tickRate,
 * starts a coroutine that calls FindAllInRadius every tickRate real-time seconds. That loop only
 * runs while active is true, which OnPrePlacement sets before initialising. The building scan also
 * keeps buildingModulesInRange in step with the latest hits, and its CollectionChanged handler
 * turns each add and remove into enter and exit events. Saving, loading and modding all pass
 * through the ModdableValues struct, and loading or syncing reruns Initialise.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Achievements;
using SLua;
using UnityEngine;

public class AreaOfEffectModule : MonoBehaviour, IModdable, ISaveable, IBuildingFunctions
{
    /// <summary>
    /// Serialized copy of the settings that GetModProperties and SaveData hand out;
    /// SetModdableValuesVariable copies the working fields back into it.
    /// </summary>
    [SerializeField]
    private ModdableValues moddableValues;

    /// <summary>
    /// Filled in Awake, it restricts OverlapSphere to the two named layers, so objects on other
    /// layers are never reported.
    /// </summary>
    private LayerMask clickableLayerMask;

    /// <summary>
    /// Seconds between scans; zero or less means Initialise starts no periodic scan.
    /// </summary>
    private float tickRate;
    [HideInInspector]
    public float radius;

    /// <summary>
    /// Handle of the running tick enumerator, kept so Initialise can stop the previous loop before
    /// starting a new one.
    /// </summary>
    private IEnumerator AOECoroutine;

    /// <summary>
    /// Loop condition of CoroutineTick, checked after each wait; it starts false, so a loop started
    /// before OnPrePlacement or FindAllRetroactively sets it exits at once.
    /// </summary>
    private bool active = false;

    public BTBUnityEvents.AOECrewEvent AOECrewEvent;

    public BTBUnityEvents.AOEBuildingListEvent AOEBuildingEvent;

    public BTBUnityEvents.AOEBuildingEvent AOEBuildingExitRangeEvent;

    public BTBUnityEvents.AOEBuildingEvent AOEBuildingEnterRangeEvent;

    public BTBUnityEvents.AOEResourceEvent AOEResourceEvent;

    public BTBUnityEvents.AOEHabitatEvent AOEHabitatEvent;

    public BTBUnityEvents.AOEPOIEvent AOEPOIEvent;

    public BTBUnityEvents.AOETumorEvent AOETumorEvent;


    /// <summary>
    /// The scan checks only the LuaFunction fields, skipping any that are null; the string names
    /// are just copied to and from the moddable values.
    /// </summary>
    private string _luaCrewCallbackFunction;
    private LuaFunction LuaCrewCallbackFunction;

    private string _luaBuildingCallbackFunction;
    private LuaFunction LuaBuildingCallbackFunction;

    private string _luaResourceCallbackFunction;
    private LuaFunction LuaResourceCallbackFunction;

    private string _luaHabitatCallbackFunction;
    private LuaFunction LuaHabitatCallbackFunction;

    private string _luaPOICallbackFunction;
    private LuaFunction LuaPOICallbackFunction;

    /// <summary>
    /// Raised at the end of every Initialise call, after settings are applied and any loop started;
    /// initComplete lets later callers check without subscribing.
    /// </summary>
    public System.Action OnInitComplete;

    public bool initComplete = false;

    /// <summary>
    /// Everything that modding and saving carry for this module; Initialise unpacks it into the
    /// working fields.
    /// </summary>
    [System.Serializable]
    public struct ModdableValues
    {
        public float tickRate;
        public float radius;

        public string _luaCrewCallbackFunction;
        public string _luaBuildingCallbackFunction;
        public string _luaResourceCallbackFunction;
        public string _luaHabitatCallbackFunction;
        public string _luaPOICallbackFunction;
    }

    /// <summary>
    /// Buildings found by the last building scan, updated only while AOEBuildingEvent has listeners
    /// or a building Lua callback is set; each add or removal raises an enter or exit event through
    /// UpdateBuildingModules.
    /// </summary>
    public ObservableCollection<BuildingModule> buildingModulesInRange = new ObservableCollection<BuildingModule>();

    private void Awake()
    {
        // The handler is attached here, before any scan can fill the collection, so no enter event
        // is missed.
        clickableLayerMask = LayerMask.GetMask("BuildingVolume", "ClickableObject");
        buildingModulesInRange.CollectionChanged += UpdateBuildingModules;
    }

    private void OnDisable()
    {
        if (AOECoroutine != null)
        {
            active = false;
        }
    }


    /// <summary>
    /// Replaces all settings and restarts the scan loop. Example: tickRate 2 and radius 10 stop any
    /// old loop and start one scanning a 10-unit sphere every 2 real seconds, provided active is
    /// already true.
    /// </summary>
    public void Initialise(ModdableValues values)
    {
        moddableValues = values;

        tickRate = values.tickRate;
        radius = values.radius;

        _luaCrewCallbackFunction = values._luaCrewCallbackFunction;
        _luaBuildingCallbackFunction = values._luaBuildingCallbackFunction;
        _luaResourceCallbackFunction = values._luaResourceCallbackFunction;
        _luaHabitatCallbackFunction = values._luaHabitatCallbackFunction;
        _luaPOICallbackFunction = values._luaPOICallbackFunction;

        // Stopping first keeps a repeat call from leaving a second loop running on the old
        // enumerator.
        if (AOECoroutine != null)
            StopCoroutine(AOECoroutine);

        if (tickRate > 0)
        {
            AOECoroutine = CoroutineTick(tickRate);
            StartCoroutine(AOECoroutine);
        }
        initComplete = true;
        OnInitComplete?.Invoke();
    }


    /// <summary>
    /// Scans as soon as it is started, then waits; WaitForSecondsRealtime ignores Time.timeScale,
    /// so the interval holds while the game is paused or sped up.
    /// </summary>
    private IEnumerator CoroutineTick(float waitFor)
    {
        while (active)
        {
            FindAllInRadius();

            yield return new WaitForSecondsRealtime(waitFor);
        }

    }



    /// <summary>
    /// Runs one OverlapSphere, then builds a list per kind only for kinds that have event listeners
    /// or a Lua callback, so unobserved kinds cost nothing beyond the physics query.
    /// GetComponentInParent maps a hit on a child collider to its owning component, and each list
    /// uses Contains to keep one entry per component even when it has several colliders in range.
    /// </summary>
    public void FindAllInRadius()
    {

        Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius, clickableLayerMask);

        if (AOECrewEvent.ListenerCount > 0 || LuaCrewCallbackFunction != null)
        {
            // Crew are gathered per distinct building, so a building with three colliders in range
            // adds its allWorkplaceCrew once, not three times.
            List<Crew> crewInBuildings = new List<Crew>(0);

            if (hitColliders.Length > 0)
            {
                List<BuildingModule> checkingForDuplicates = new List<BuildingModule>(0);

                for (int i = 0; i < hitColliders.Length; i++)
                {
                    BuildingModule building = hitColliders[i].GetComponentInParent<BuildingModule>();

                    if (building != null)
                    {
                        if (!checkingForDuplicates.Contains(building))
                        {
                            crewInBuildings.AddRange(building.allWorkplaceCrew);
                            checkingForDuplicates.Add(building);
                        }
                    }
                }
            }
            AOECrewEvent?.Invoke(crewInBuildings);
            LuaCrewCallbackFunction?.call(crewInBuildings);
        }

        if (AOEBuildingEvent.ListenerCount > 0 || LuaBuildingCallbackFunction != null)
        {
            List<BuildingModule> buildingsInBuildings = new List<BuildingModule>(0);

            if (hitColliders.Length > 0)
            {
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    BuildingModule building = hitColliders[i].GetComponentInParent<BuildingModule>();

                    // Each distinct hit building is added to the tracked collection, raising an
                    // enter event the first time, and to this pass's list.
                    if (building != null)
                    {
                        if (!buildingModulesInRange.Contains(building))
                            buildingModulesInRange.Add(building);
                    }

                    if (building != null)
                    {
                        if (!buildingsInBuildings.Contains(building))
                        {
                            buildingsInBuildings.Add(building);
                        }
                    }
                }
            }
            // Walked backwards so RemoveAt does not shift unvisited items. Example: tracked {A, B}
            // and this scan hits {B, C}; C was added above with an enter event, A is removed here
            // with an exit event, and listeners then receive [B, C].
            for (int i = buildingModulesInRange.Count - 1; i >= 0; i--)
            {
                if (!buildingsInBuildings.Contains(buildingModulesInRange[i]))
                {
                    buildingModulesInRange.RemoveAt(i);
                }
            }
            AOEBuildingEvent?.Invoke(buildingsInBuildings);
            LuaBuildingCallbackFunction?.call(buildingsInBuildings);
        }

        if (AOEResourceEvent.ListenerCount > 0 || LuaResourceCallbackFunction != null)
        {
            List<Resource> resources = new List<Resource>(0);

            if (hitColliders.Length > 0)
            {
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    Resource resource = hitColliders[i].GetComponentInParent<Resource>();

                    if (resource != null)
                    {
                        if (!resources.Contains(resource))
                        {
                            resources.Add(resource);
                        }
                    }
                }
            }
            AOEResourceEvent?.Invoke(resources);
            LuaResourceCallbackFunction?.call(resources);
        }

        if (AOEPOIEvent.ListenerCount > 0 || LuaPOICallbackFunction != null)
        {
            List<PointOfInterest> poi = new List<PointOfInterest>(0);

            if (hitColliders.Length > 0)
            {
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    PointOfInterest p = hitColliders[i].GetComponentInParent<PointOfInterest>();

                    if (p != null)
                    {
                        if (!poi.Contains(p))
                        {
                            poi.Add(p);
                        }
                    }
                }
            }
            AOEPOIEvent?.Invoke(poi);
            LuaPOICallbackFunction?.call(poi);
        }

        if (AOETumorEvent.ListenerCount > 0 || LuaResourceCallbackFunction != null)
        {
            List<AnomalyTumor> tumor = new List<AnomalyTumor>(0);

            if (hitColliders.Length > 0)
            {
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    AnomalyTumor t = hitColliders[i].GetComponentInParent<AnomalyTumor>();

                    if (t != null)
                    {
                        if (!tumor.Contains(t))
                        {
                            tumor.Add(t);
                        }
                    }
                }
            }
            AOETumorEvent?.Invoke(tumor);
            LuaResourceCallbackFunction?.call(tumor);
        }

        if (AOEHabitatEvent.ListenerCount > 0 || LuaHabitatCallbackFunction != null)
        {
            List<Habitat> habitats = new List<Habitat>(0);

            if (hitColliders.Length > 0)
            {
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    Habitat habitat = hitColliders[i].GetComponentInParent<Habitat>();

                    if (habitat != null)
                    {
                        if (!habitats.Contains(habitat))
                        {
                            habitats.Add(habitat);
                        }
                    }
                }
            }
            AOEHabitatEvent?.Invoke(habitats);
            LuaHabitatCallbackFunction?.call(habitats);
        }
    }

    /// <summary>
    /// When the loop is already running this scans once and returns. Otherwise StartCoroutine runs
    /// the new enumerator up to its first yield straight away, so one scan happens here, and
    /// clearing active right after makes that loop end after its first wait instead of repeating.
    /// </summary>
    public void FindAllRetroactively()
    {
        if (active)
        {
            FindAllInRadius();
            return;
        }
        active = true;
        AOECoroutine = CoroutineTick(tickRate);
        StartCoroutine(AOECoroutine);
        active = false;
    }




    /* IModdable */

    #region IModdable

    public object GetModProperties()
    {
        return moddableValues; //VALUES ARE CONTAINED WITHIN THE MODDABLE STRUCT, FROM WHICH ALL MODDING PROPERTIES ARE BUILT
    }

    /// <summary>
    /// Accepts only a boxed ModdableValues, any other type throws on the cast; calling Initialise
    /// means a mod change restarts the scan loop with the new rate and radius.
    /// </summary>
    public void SyncModdableValues(object values)
    {
        ModdableValues v = (ModdableValues)values;
        moddableValues = v;
        Initialise(v);
    }
    #endregion


    #region ISaveable

    /// <summary>
    /// Only the moddable settings are saved; the tracked buildings and the active flag are not.
    /// </summary>
    [System.Serializable]
    private struct SaveEntityData
    {
        public ModdableValues moddableValues;
    }


    public object SaveData()
    {
        SaveEntityData data = new SaveEntityData();
        data.moddableValues = moddableValues;

        return data;
    }

    /// <summary>
    /// Goes through SyncModdableValues, so loading also reinitialises and raises OnInitComplete.
    /// </summary>
    public void LoadData(object loadData)
    {
        SaveEntityData data = (SaveEntityData)loadData;
        SyncModdableValues(data.moddableValues);
    }

    /// <summary>
    /// Copies the rate, radius and the crew, building and resource function names from the working
    /// fields back into the struct.
    /// </summary>
    public void SetModdableValuesVariable()
    {
        moddableValues.tickRate = tickRate;
        moddableValues.radius = radius;
        moddableValues._luaCrewCallbackFunction = _luaCrewCallbackFunction;
        moddableValues._luaBuildingCallbackFunction = _luaBuildingCallbackFunction;
        moddableValues._luaResourceCallbackFunction = _luaResourceCallbackFunction;
    }

    #endregion

    /// <summary>
    /// Add passes the new building in NewItems and RemoveAt passes the removed one in OldItems;
    /// when one change carries both, exit events go out before enter events.
    /// </summary>
    private void UpdateBuildingModules(object sender, NotifyCollectionChangedEventArgs args)
    {
        var newItems = args.NewItems;
        var oldItems = args.OldItems;

        if (oldItems != null)
        {
            for (int i = 0; i < oldItems.Count; i++)
            {
                BuildingModule building = (BuildingModule)oldItems[i];
                AOEBuildingExitRangeEvent?.Invoke(building);
            }
        }

        if (newItems != null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                BuildingModule building = (BuildingModule)newItems[i];
                AOEBuildingEnterRangeEvent?.Invoke(building);
            }
        }
    }

    /// <summary>
    /// Tells listeners that every still-tracked building has left range; the collection itself is
    /// left as it is.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < buildingModulesInRange.Count; i++)
        {
            BuildingModule building = buildingModulesInRange[i];
            AOEBuildingExitRangeEvent?.Invoke(building);
        }
    }


    #region IBuilding



    /// <summary>
    /// Sets active before Initialise so the loop started there keeps running.
    /// </summary>
    public void OnPrePlacement()
    {
        active = true;
        Initialise(moddableValues);
    }

    public void OnCancelPrePlacement()
    {
    }

    public void OnPlacementComplete()
    {

    }

    public void OnConstructionComplete()
    {

    }

    public void OnFunctional()
    {
    }

    public void OnNonFunctional()
    {
    }

    public void OnSelect()
    {

    }

    public void OnDeselect()
    {


    }

    public void OnDestroyBuilding()
    {
    }

    public void OnNoEnergy()
    {

    }

    public void OnNoOxygen()
    {
    }

    public void OnManualPowerToggle(bool toggle)
    {
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
    }

    /// <summary>
    /// Places no condition on placement.
    /// </summary>
    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true);
    }
    #endregion IBuilding


}
