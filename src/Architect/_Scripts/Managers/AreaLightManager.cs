/*
 * Works out what the registered area lights illuminate: buildings, controllable units, resources,
 * habitats, anomaly tumors, points of interest, environment LOD objects and terrain tiles. Lights
 * enter and leave through AddAreaLight and RemoveAreaLight, and each light's LightModule holds the
 * per-light lists that the scans clear and rebuild. Initialise starts a half-second loop that
 * rechecks only the controllable units and subscribes to the threat manager's UV toggle, which
 * triggers a full CheckAllRanges. CheckAllRanges runs every scan in a fixed order and raises
 * RecalculateLightsEventHandler at the end. Several scans process non-functional lights before
 * functional ones, so where ranges overlap the functional light's settings are written last and
 * win.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class AreaLightManager : MonoBehaviour, IInitialise
{
    [Header("General References")]
    public BuildingManager buildingManager;
    public ControllableUnitManager controllableUnitManager;
    public LayerMask resourceLayer, buildingLayer, environmentLayer, terrainLayer;
    [SerializeField] LensController lensController;
    [Header("To Get List of Resource Objects")]
    public ResourceManager resourceManager;
    [Header("To Get List of Points of Interest")]
    public PointOfInterestController pointOfInterestController;
    [Header("List of AreaLightModules")]
    public ObservableCollection<BuildingModule> areaLightBuildingModules = new ObservableCollection<BuildingModule>();
    [Header("Emergency Mode")]
    public Color emergencyModeLightColor;
    [SerializeField, Space(20)] GameObject mapLightGameObject;
    bool checkBuildings = true, checkSubmarines = true, checkResources = true, checkPOIS = true;
    /// <summary>
    /// Cached so the coroutine does not allocate a new wait object each time it yields.
    /// </summary>
    WaitForSeconds checkRangesForBuildingsDelay = new WaitForSeconds(0.5f);
    WaitForSeconds checkRangesForSubmarinesDelay = new WaitForSeconds(0.5f);
    WaitForSeconds checkRangesForResourcesDelay = new WaitForSeconds(2f);
    WaitForSeconds checkRangesForPOISDelay = new WaitForSeconds(2f);

    public event System.EventHandler RecalculateLightsEventHandler;

    public void Initialise(bool isLoaded)
    {
        // Starts the periodic controllable-unit check; the other scans only run on demand.
        ToggleCoroutines(true);
        SceneReferenceController.SR.threatManager.LateUVModeToggle += OnThreatUVModeToggle;
    }

    void OnThreatUVModeToggle(object sender, bool newState)
    {
        // newState is ignored; any UV toggle forces a full rescan, which rebuilds every litByUV
        // flag.
        CheckAllRanges();
    }

    public void ToggleCoroutines(bool toggle)
    {
        // Stopping everything first means repeated calls with true leave exactly one loop running.
        // Calling with false is how the loop is stopped, since checkSubmarines is never cleared
        // here.
        StopAllCoroutines();
        if (toggle)
        {
            StartCoroutine(CheckSubmarineRangesUpdate());
        }
    }

    public void AddAreaLight(BuildingModule lightBuildingModule)
    {
        // Null and already-registered modules are ignored, so a light can be added repeatedly
        // without being scanned twice.
        if (lightBuildingModule != null && !areaLightBuildingModules.Contains(lightBuildingModule))
        {
            areaLightBuildingModules.Add(lightBuildingModule);
        }
    }

    public void RemoveAreaLight(BuildingModule lightBuildingModule)
    {
        if (lightBuildingModule != null)
        {
            // Removing a module that is not registered leaves the collection unchanged.
            areaLightBuildingModules.Remove(lightBuildingModule);
        }
    }

    /// <summary>
    /// Returns true as soon as any fully functional light has the placed object strictly inside its
    /// range. Non-functional lights are skipped, and an empty list gives false.
    /// </summary>
    public bool CheckRangeForBuilding(BuildingModule objectBeingPlaced)
    {
        bool isInRange = false;

        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        {
            if (areaLightBuildingModules[x].FullyFunctional && Vector3.Distance(objectBeingPlaced.gameObject.transform.position, areaLightBuildingModules[x].gameObject.transform.position) < areaLightBuildingModules[x].lightModule.GetLightRange())
            {
                isInRange = true;
                break;
            }
        }

        if (isInRange)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the nearest light whose range contains bm, whether or not it is functional. For
    /// example, with light A at distance 10 and range 8 and light B at distance 15 and range 20, A
    /// fails the range test and B is chosen. bm is then marked lit only if that light is fully
    /// functional.
    /// </summary>
    public void AddBuildingToLight(BuildingModule bm)
    {
        float distance;
        // Acts as "no light found yet"; any light farther than 99999 units can never be picked.
        float closestDistance = 99999f;
        LightModule closestLightModule = null;
        BuildingModule closestBuildingModule = null;

        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        { // Gets closest light
            distance = Vector3.Distance(bm.gameObject.transform.position, areaLightBuildingModules[x].gameObject.transform.position);

            if (distance < closestDistance && distance < areaLightBuildingModules[x].lightModule.GetLightRange())
            {
                closestBuildingModule = areaLightBuildingModules[x];
                closestLightModule = areaLightBuildingModules[x].lightModule;
                closestDistance = distance;
            }
        }

        if (closestLightModule != null)
        {
            bm.InLight(closestBuildingModule.FullyFunctional);
            // Registers bm with the chosen light so FindAllLightsInRange and CheckBuildingLitByUV
            // can see it before the next full rescan.
            closestLightModule.buildingsInRange.Add(bm);
        }
    }

    /// <summary>
    /// Measures to every registered light, ignoring range and functional state. Returns 99999 when
    /// no lights are registered, so callers cannot tell that case from a very distant light.
    /// </summary>
    public float FindDistanceToNearestLight(Vector3 position)
    {
        float distance;
        float closestDistance = 99999f;

        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        { // Gets closest light
            distance = Vector3.Distance(position, areaLightBuildingModules[x].gameObject.transform.position);
            if (distance < closestDistance)
            {
                LightModule lm = areaLightBuildingModules[x].lightModule;
                closestDistance = distance;
            }
        }
        return closestDistance;
    }

    /// <summary>
    /// Same search as FindDistanceToNearestLight, but returns the light's module, or null when the
    /// collection is empty.
    /// </summary>
    public LightModule FindNearestLight(Vector3 position)
    {
        float distance;
        float closestDistance = 99999f;
        LightModule closestLM = null;

        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        { // Gets closest light
            distance = Vector3.Distance(position, areaLightBuildingModules[x].gameObject.transform.position);
            if (distance < closestDistance)
            {
                closestLM = areaLightBuildingModules[x].lightModule;
                closestDistance = distance;
            }
        }
        return closestLM;
    }

    /// <summary>
    /// This is a lookup in the buildingsInRange lists built by the last scan or by
    /// AddBuildingToLight, not a distance test. A building moved since then gives a stale answer.
    /// </summary>
    public List<BuildingModule> FindAllLightsInRange(BuildingModule bm)
    {
        List<BuildingModule> lightList = areaLightBuildingModules //where lightrange contains bm position
            .Where(x => x.lightModule.buildingsInRange.Contains(bm))
            .ToList();
        return lightList;
    }

    private IEnumerator CheckSubmarineRangesUpdate()
    {
        // Runs until ToggleCoroutines stops it; nothing here sets checkSubmarines to false.
        while (checkSubmarines)
        {
            CheckSubmarineRanges();
            yield return checkRangesForSubmarinesDelay;
        }
    }

    public void CheckAllRanges()
    {
        // Buildings go first so their InLight and litByUV state is settled before the rest runs
        // and before listeners are notified.
        CheckAllLightRanges();
        CheckResourceRanges();
        CheckPointsOfInterestRanges();
        CheckEnvironmentObjectRanges();
        SetAllTerrainsLitStatus();
        // While the snap-object lens is shown, the object being placed is re-highlighted so its
        // material reflects the new lit state.
        if (SceneReferenceController.SR.lensController.snapableObjectLensActive) //UPDATE SNAP OBJECT MATERIAL FOR LIT NESS
        {
            SceneReferenceController.SR.lensController.SetBuildingsSnapObjectHighlight(SceneReferenceController.SR.objectPlacement.buildingModule, true);
        }
        // Raised with null event args, only after all scans have finished.
        RecalculateLightsEventHandler?.Invoke(this, null);
    }

    /// <summary>
    /// True if any light that lists bm has its UV effect active. The lights' functional state is
    /// not checked here, and the result depends on the lists from the last scan.
    /// </summary>
    public bool CheckBuildingLitByUV(BuildingModule bm)
    {
        List<BuildingModule> lightModules = FindAllLightsInRange(bm);
        bool litByUV = false;

        for(int x = 0; x < lightModules.Count; x++)
        {
            if (lightModules[x].lightModule.isUVEffectActivated)
            {
                litByUV = true;
                break;
            }
        }
        return litByUV;
    }

    public void SetAllLightGridAreasOn()
    {
        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        {
            if (areaLightBuildingModules[x].FullyFunctional) //CHECK LITNESS
            {
                // Only functional lights mark grid squares. Range and one eighth of range are
                // passed, so a light with range 40 passes 40 and 5.
                SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(areaLightBuildingModules[x].transform.position, areaLightBuildingModules[x].lightModule.GetLightRange(), areaLightBuildingModules[x].lightModule.GetLightRange()/8f, true);
            }
        }
    }

    public void CheckAllLightRanges()
    {
        // Sorting descending on !FullyFunctional puts non-functional lights first. Their
        // InLight(false) calls are made before functional lights overwrite them with
        // InLight(true). This sorts a copy; the collection order is untouched.
        List<BuildingModule> lightsOrdered = areaLightBuildingModules.OrderByDescending(x => !x.FullyFunctional).ToList();
        for (int x = 0; x < lightsOrdered.Count; x++)
        {
            // Clearing every UV flag before rescanning means a flag survives only if some light
            // sets it again in this pass. The "keep any UV state" branch below relies on this.
            foreach (BuildingModule inRange in lightsOrdered[x].lightModule.buildingsInRange)
            {
                if (inRange != null)
                {
                    inRange.litByUV = false;
                }
            }
        }
        for (int x = 0; x < lightsOrdered.Count; x++)
        {
            CheckSingleLightRange(lightsOrdered[x]);
        }
    }    

    public void CheckSingleLightRange(BuildingModule lightModule)
    {
        // The list is rebuilt from scratch, so buildings that moved out of range or were destroyed
        // drop off.
        lightModule.lightModule.buildingsInRange.Clear();
        Collider[] hits = Physics.OverlapSphere(lightModule.transform.position, lightModule.lightModule.GetLightRange(), buildingLayer);
        for (int x = 0; x < hits.Length; x++)
        {
            BuildingModule hitBM = hits[x].GetComponentInParent<BuildingModule>();
            // The test is on the light's own type, so Beacon, PowerLine and ConnectingTunnel
            // lights collect no other buildings. Several colliders of one building resolve to the
            // same module, so Contains stops duplicates, and the light's own module is excluded
            // here because it is added separately below.
            if (lightModule.buildingType != BuildingTypesEnum.Beacon && lightModule.buildingType != BuildingTypesEnum.PowerLine 
                && lightModule.buildingType != BuildingTypesEnum.ConnectingTunnel && !lightModule.lightModule.buildingsInRange.Contains(hitBM) 
                && !hitBM.Equals(lightModule))
            {
                lightModule.lightModule.buildingsInRange.Add(hitBM);
            }
        }
        // This reads the type through the light module's back-reference rather than the scanned
        // module. A Beacon therefore ends up with an empty list.
        if (lightModule.lightModule.buildingModule.buildingType != BuildingTypesEnum.Beacon) //Add Light's Building Module
        {
            lightModule.lightModule.buildingsInRange.Add(lightModule.lightModule.buildingModule);
        }

        for (int x = 0; x < lightModule.lightModule.buildingsInRange.Count; x++) //Let Building Modules know which lights they are in range of
        {
            if (lightModule.lightModule.buildingsInRange[x] != null)
            {
                if (lightModule.FullyFunctional)
                {
                    lightModule.lightModule.buildingsInRange[x].InLight(true);
                    // Central hubs and mini hubs always give UV light, and other lights only do so
                    // while their UV effect is active.
                    if(lightModule.lightModule.buildingModule.buildingType == BuildingTypesEnum.CentralHub || lightModule.lightModule.buildingModule.buildingType == BuildingTypesEnum.MiniHub
                        || lightModule.lightModule.isUVEffectActivated)
                    {
                        lightModule.lightModule.buildingsInRange[x].litByUV = true;
                    }
                    else
                    {
                        // keep any UV state already set by another light
                    }                    
                }
                else
                {
                    // A non-functional light clears both flags. Because functional lights run
                    // later in CheckAllLightRanges, a building also covered by a working light
                    // ends up lit.
                    lightModule.lightModule.buildingsInRange[x].InLight(false);
                    lightModule.lightModule.buildingsInRange[x].litByUV = false;
                }
            }
        }
    }

    /// <summary>
    /// Runs every half second from the coroutine. A unit is lit if it is strictly inside any
    /// registered light's range, and functional state is not checked. With no lights, every unit
    /// gets InLight(false).
    /// </summary>
    public void CheckSubmarineRanges()
    {
        for (int x = 0; x < controllableUnitManager.controllableUnits.Count; x++)
        {
            bool isInRange = false;
            for (int y = 0; y < areaLightBuildingModules.Count; y++)
            {
                if(Vector3.Distance(controllableUnitManager.controllableUnits[x].transform.position, areaLightBuildingModules[y].gameObject.transform.position) < areaLightBuildingModules[y].lightModule.GetLightRange())
                {
                    isInRange = true;
                    break;
                }
            }

            if (isInRange)
            {
                controllableUnitManager.controllableUnits[x].InLight(true);
            }
            else
            {
                controllableUnitManager.controllableUnits[x].InLight(false);
            }
        }
    }

    public void CheckResourceRanges()
    {
        // OrderBy is stable and false sorts before true, so non-functional lights come first and
        // keep their relative order. The Move loop then applies that order to the shared
        // collection. For example, [on A, off B, on C] becomes [off B, on A, on C].
        List<BuildingModule> orderedAL = areaLightBuildingModules.OrderBy(x => x.FullyFunctional).ToList(); // puts all in list that are fully functional at end. unfunctional at beginning
        for(int a = 0;a < orderedAL.Count(); a++) // put back into den with fully functional areaLight list
        {
            // Each step moves the item that belongs at position a from wherever it now sits.
            // Earlier positions are already final, so the loop ends in sorted order.
            areaLightBuildingModules.Move(areaLightBuildingModules.IndexOf(orderedAL[a]), a);
        }

        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        {
            // All three per-light lists are rebuilt on every pass, just like buildingsInRange.
            areaLightBuildingModules[x].lightModule.resourcesInRange.Clear();
            areaLightBuildingModules[x].lightModule.habitatsInRange.Clear();
            areaLightBuildingModules[x].lightModule.tumorsInRange.Clear();
            Collider[] hits = Physics.OverlapSphere(areaLightBuildingModules[x].transform.position, areaLightBuildingModules[x].lightModule.GetLightRange()+4f, resourceLayer); // +4 just for resource since legnaghtRange does not consider hexagon grid, which currently represents resource footprint

            for (int y = 0; y < hits.Length; y++)
            {
                // One overlap query on the resource layer serves three kinds of object, told apart
                // by tag. Colliders with none of these tags are ignored.
                if(hits[y].gameObject.CompareTag("Resource"))
                {
                    Resource resource = hits[y].GetComponentInParent<Resource>();

                    if (resource == null)
                        continue;

                    areaLightBuildingModules[x].lightModule.resourcesInRange.Add(resource);
                }
                else if(hits[y].gameObject.CompareTag("Habitat"))
                {
                    Habitat habitat = hits[y].GetComponentInParent<Habitat>();

                    if (habitat == null)
                        continue;

                    areaLightBuildingModules[x].lightModule.habitatsInRange.Add(habitat);
                }
                else if (hits[y].gameObject.CompareTag("AnomalyTumor"))
                {
                    AnomalyTumor anomalyTumor = hits[y].GetComponentInParent<AnomalyTumor>();

                    if (anomalyTumor == null)
                        continue;

                    areaLightBuildingModules[x].lightModule.tumorsInRange.Add(anomalyTumor);
                }
            }


            // Non-functional lights were moved to the front, so their unlighting runs first. Any
            // functional light that covers the same object lights it again afterwards.
            if(areaLightBuildingModules[x].FullyFunctional)
            {
                // Created once per light, so it only stops repeated work within this one light's
                // list.
                HashSet<Resource> resourceAdded = new HashSet<Resource>();
                // Resource
                foreach (Resource resource in areaLightBuildingModules[x].lightModule.resourcesInRange)
                {
                    if (resource != null && !resourceAdded.Contains(resource))
                    {
                        resource.highlightOnHover = true;
                        resource.Lit = true;
                        
                    }
                    // A resource already in litResources is removed and added again rather than
                    // added a second time.
                    if (!resourceManager.litResources.Contains(resource))
                    {
                        resourceManager.litResources.Add(resource);
                    }
                    else
                    {
                        resourceManager.litResources.Remove(resource);
                        resourceManager.litResources.Add(resource);
                    }
                    resourceAdded.Add(resource);
                    
                }

                // Habitat
                foreach (Habitat habitat in areaLightBuildingModules[x].lightModule.habitatsInRange)
                {
                    if (habitat != null)
                    {
                        habitat.highlightOnHover = true;
                        habitat.Lit = true;

                    }
                }

                // Anomaly
                foreach (AnomalyTumor anomalyTumor in areaLightBuildingModules[x].lightModule.tumorsInRange)
                {
                    if (anomalyTumor != null)
                    {
                        anomalyTumor.highlightOnHover = true;
                        anomalyTumor.Lit = true;

                    }
                }
            }
            else
            {
                foreach (Resource resource in areaLightBuildingModules[x].lightModule.resourcesInRange)
                {
                    // Only objects still marked Lit are touched. Resources are also dropped from
                    // the resource manager's lit list.
                    if (resource != null && resource.Lit)
                    {
                        resource.highlightOnHover = false;
                        resource.Lit = false;
                        resourceManager.litResources.Remove(resource);
                    }
                }

                // Habitat
                foreach (Habitat habitat in areaLightBuildingModules[x].lightModule.habitatsInRange)
                {
                    if (habitat != null && habitat.Lit)
                    {
                        habitat.highlightOnHover = false;
                        habitat.Lit = false;

                    }
                }

                // Anomaly
                foreach (AnomalyTumor anomalyTumor in areaLightBuildingModules[x].lightModule.tumorsInRange)
                {
                    if (anomalyTumor != null && anomalyTumor.Lit)
                    {
                        anomalyTumor.highlightOnHover = false;
                        anomalyTumor.Lit = false;

                    }
                }
            }
        }

        // Active lenses are refreshed with -1 so they redraw from the updated lit state.
        if(lensController.resourceLensActive)
        {
            lensController.SetResourceLens(-1);
        }

        if ((lensController.fuelLensActive))
        {
            lensController.SetFuelLens(-1);
        }
    }

    /// <summary>
    /// Every point of interest has Lit and highlightOnHover set to true or false on each call, so
    /// nothing carries over from the last pass. Only fully functional lights count.
    /// </summary>
    public void CheckPointsOfInterestRanges()
    {
        for (int x = 0; x < pointOfInterestController.pointsOfInterest.Count; x++)
        {
            bool isInRange = false;
            for(int y = 0; y < areaLightBuildingModules.Count; y++)
            {
                if(areaLightBuildingModules[y].FullyFunctional)
                {
                    float distance = Vector3.Distance(pointOfInterestController.pointsOfInterest[x].transform.position, areaLightBuildingModules[y].gameObject.transform.position);

                    // A trench is judged by its snap points, not its centre. It is lit if any snap
                    // point is strictly inside a light's range.
                    if(pointOfInterestController.pointsOfInterest[x].pointOfInterestType == PointOfInterestTypes.Trench)
                    {
                        for (int z = 0; z < pointOfInterestController.pointsOfInterest[x].snapPointsObjects.Length;z++)
                        {
                            if(Vector3.Distance(pointOfInterestController.pointsOfInterest[x].snapPointsObjects[z].transform.position, areaLightBuildingModules[y].gameObject.transform.position) < areaLightBuildingModules[y].lightModule.GetLightRange())
                            {
                                isInRange = true;
                                // This only leaves the snap-point loop. The loop over lights goes
                                // on, but isInRange stays true.
                                break;
                            }
                        }
                    }
                    else if(distance < areaLightBuildingModules[y].lightModule.GetLightRange())
                    {
                        isInRange = true;
                        break;
                    }
                }

            }

            if (isInRange)
            {
                pointOfInterestController.pointsOfInterest[x].highlightOnHover = true;
                pointOfInterestController.pointsOfInterest[x].Lit = true;
            }
            else
            {
                pointOfInterestController.pointsOfInterest[x].highlightOnHover = false;
                pointOfInterestController.pointsOfInterest[x].Lit = false;
            }
        }
    }

    public void CheckEnvironmentObjectRanges()
    {
        // Applies the same non-functional-first reordering as CheckResourceRanges, so the ±1
        // contributions of functional lights are added last.
        List<BuildingModule> orderedAL = areaLightBuildingModules.OrderBy(x => x.FullyFunctional).ToList(); // puts all in list that are fully functional at end. unfunctional at beginning
        for (int a = 0; a < orderedAL.Count(); a++) // put back into den with fully functional areaLight list
        {
            areaLightBuildingModules.Move(areaLightBuildingModules.IndexOf(orderedAL[a]), a);
        }

        // Tracks which environment objects have been seen in this pass, so each one is reset
        // exactly once before any light adds to it.
        HashSet<LODGroupSwapper> resetObjects = new HashSet<LODGroupSwapper>();
        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        {
            // Uses a fixed 500-unit radius rather than the light's range, so objects outside a
            // light's range are counted too.
            Collider[] hits = Physics.OverlapSphere(areaLightBuildingModules[x].transform.position, 500f, environmentLayer);

            for (int y = 0; y < hits.Length; y++)
            {
                LODGroupSwapper envObject = hits[y].GetComponentInParent<LODGroupSwapper>();

                if (envObject != null)
                {
                    // HashSet.Add returns false for an object already seen, so the int.MinValue
                    // calls happen only on an object's first hit in this pass.
                    if (resetObjects.Add(envObject))
                    {
                        envObject.AddLASV(int.MinValue);
                        envObject.AddLAFV(int.MinValue);
                    }

                    // The distance is compared with the light settings' outerAngle plus 10. For
                    // example, with outerAngle 30 an object 45 units away (more than 40) updates
                    // the LASV counter, and one 35 units away updates LAFV. A functional light
                    // adds 1 and a non-functional light adds -1.
                    if (Vector3.Distance(areaLightBuildingModules[x].transform.position, envObject.transform.position) > (areaLightBuildingModules[x].lightModule.lightSettingsSC.lightSettings.outerAngle + 10f))
                    {
                        if (areaLightBuildingModules[x].FullyFunctional)
                        {
                            envObject.AddLASV(1);
                        }
                        else
                        {
                            envObject.AddLASV(-1);
                        }
                    }
                    else
                    {
                        if (areaLightBuildingModules[x].FullyFunctional)
                        {
                            envObject.AddLAFV(1);
                        }
                        else
                        {
                            envObject.AddLAFV(-1);
                        }
                    }
                    // LODs are reapplied after each contribution, not just once per object.
                    envObject.SetLODs(true);

                }
            }
        }
    }


    public void CheckCameraRange()
    {
        //Set tiles active based on light, if inside light, don't turn active no matter what      
        SceneReferenceController.SR.terrainCameraCulling.LightCulling();
    }
    /// <summary>
    /// A position is lit if it is strictly inside any light's range; functional state is not
    /// checked. With skipFlares set, Beacon lights are ignored, so a point covered only by a Beacon
    /// returns false.
    /// </summary>
    public bool IsLitPosition(Vector3 position, bool skipFlares = false)
    {
        bool isLit = false;
        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        {
            if (!skipFlares || areaLightBuildingModules[x].buildingType != BuildingTypesEnum.Beacon)
            {
                if (Vector3.Distance(position, areaLightBuildingModules[x].gameObject.transform.position) < areaLightBuildingModules[x].lightModule.GetLightRange())
                {
                    isLit = true;
                    break;
                }
            }
        }
        return isLit;
    }

    public void EmergencyModeEnter()
    {
        // Each light is moved to whatever type DeterminCurrentLightType reports, passing 1f and a
        // null last argument. EmergencyModeExit makes the same call.
        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        {
            areaLightBuildingModules[x].lightModule.TransitionLightColour(1f, areaLightBuildingModules[x].lightModule.DeterminCurrentLightType(), null);
        }
    }

    public void EmergencyModeExit()
    {
        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        {
            areaLightBuildingModules[x].lightModule.TransitionLightColour(1f, areaLightBuildingModules[x].lightModule.DeterminCurrentLightType(), null);
        }
    }

    public void ToggleLightsOnMode()
    {
        // Flips the developer flag and shows the map light object only while the flag is true.
        DeveloperMode.DM.placeInDarkness = !DeveloperMode.DM.placeInDarkness;
        mapLightGameObject.SetActive(DeveloperMode.DM.placeInDarkness);
    }

    public void SetAllTerrainsLitStatus()
    {
        // The reset must come first, or counts from the last pass would add to the new ones.
        SceneReferenceController.SR.terrainCameraCulling.ResetAllTerrainLightDetectors();

        for (int x = 0; x < areaLightBuildingModules.Count; x++)
        {
            SetTerrainLitStatus(areaLightBuildingModules[x]);
        }

        // The update comes after every light has contributed, so each detector sees its final
        // total.
        SceneReferenceController.SR.terrainCameraCulling.UpdateAllTerrainLightDetectors();
    }

    public void SetTerrainLitStatus(BuildingModule lightBM)
    {
        // Only the hit collider's own object is searched for a TerrainLightDetector; parents are
        // not.
        Collider[] hits = Physics.OverlapSphere(lightBM.transform.position, lightBM.lightModule.GetLightRange(), terrainLayer);
        TerrainLightDetector tld;

        for(int x = 0; x < hits.Length; x++)
        {
            tld = hits[x].GetComponent<TerrainLightDetector>();
            if (tld != null)
            {
                // A functional light adds 1 and a non-functional light adds -1, so overlapping
                // lights build up a per-tile total.
                tld.AddActiveLight(lightBM.FullyFunctional ? 1 : -1);
            }
        }
    }

}
