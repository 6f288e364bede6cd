/*
 * Drives visual overlays called lenses: it repaints building, tunnel, deposit, habitat and crew
 * visuals with lens materials, and restores them when a lens is switched off. Each Toggle method
 * stores its flag and raises its event with the new state. It then either starts a repeating
 * coroutine (oxygen, power, crew, mining relays) that re-queries the building manager every
 * lensUpdateSeconds of real time, or does a single pass. All coroutines run on this one component,
 * so each StopAllCoroutines call ends whatever loop was running before the next one starts.
 * Recreation and habitat lenses reschedule themselves with Invoke instead, so they can run
 * alongside a coroutine lens. Other helpers place pooled tunnel-connection markers and show snap
 * targets for certain building types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LensController : MonoBehaviour
{
    /// <summary>
    /// Scene managers assigned in the Inspector. The building and resource managers are read
    /// directly, while other systems are reached through SceneReferenceController.SR.
    /// </summary>
    [SerializeField] BuildingManager            buildingManager;
    [SerializeField] ObjectPlacement            objectPlacement;
    [SerializeField] ResourceManager            resourceManager;
    [SerializeField] ControllableUnitManager    controllableUnitManager;

    /// <summary>
    /// One flag per lens, written by the Toggle methods and read by AnyLensActive and
    /// AnyBuildingLensActive. snapableObjectLensActive is set only by the large-resource and
    /// habitat snap-highlight helpers.
    /// </summary>
    public bool o2LensActive, powerLensActive, resourceLensActive, fuelLensActive, biomeLensActive, crewLensActive, snapableObjectLensActive, airQualityLensActive, recreationLensActive, habitatLensActive;

    /// <summary>
    /// Both crew material arrays default to two slots, and the Inspector can resize them.
    /// </summary>
    [Header("Crew materials")]
    public Material[] crewBaseMaterials = new Material[2];
    [Header("Crew Lens materials")]
    public Material[] crewLensMaterials = new Material[2];

    /// <summary>
    /// ColorUsage(true, true) makes the Inspector show an alpha channel and an HDR colour picker
    /// for this colour.
    /// </summary>
    [ColorUsage(true, true)]
    public Color o2MaterialOxygenGen;
    [Header("Oxygen Lens Materials")]
    public Material o2OkMaterial;
    /// <summary>
    /// The oxygen lens uses these together with unsafeZoneMaterial and dangerousZoneMaterial.
    /// Generators, buildings with enough oxygen and buildings or tunnels short of oxygen each get
    /// their own material.
    /// </summary>
    public Material o2GeneratorMaterial, o2WarningMaterial, o2CriticalMaterial;

    [Header("Power Lens Materials")]
    public Material powerOkMaterial;
    /// <summary>
    /// Power lens materials. powerConditionalMaterial is for buildings short of power that report
    /// IsNearConstructionPowerline.
    /// </summary>
    public Material powerGeneratorMaterial, powerWarningMaterial, powerCriticalMaterial, powerConditionalMaterial;

    [Header("Resource Lens Materials")]
    public Material fuelDepositMaterial;
    public Material resourceDepositMaterial;
    public Material oxygenDepositMaterial;
    /// <summary>
    /// Applied to deposits whose resource type matches selectedResourceIndex, and to every exterior
    /// mesh of mining relays while a fuel or resource lens runs their loop.
    /// </summary>
    public Material depositBeingGatheredMaterial;

    /// <summary>
    /// Resource type cast to int that gets the being-gathered material. The toggles reset it to -1,
    /// which matches no type, so all deposits show their category material.
    /// </summary>
    public int selectedResourceIndex;

    
    [Header("Air Quality Lens Materials")]
    public Material unsafeZoneMaterial;
    public Material dangerousZoneMaterial;

    /// <summary>
    /// These materials are read by SetRecreationLens (the first four) and by the crew lens slot
    /// colouring (the last two).
    /// </summary>
    [Header("Oxygen Lens Materials")]
    public Material recreationBuildingMaterial;
    public Material hasRecreationMaterial;
    public Material noRecreationMaterial;
    public Material NARecreationMaterial;
    public Material openEmployeeSlotMaterial;
    public Material noOpenEmployeeSlotMaterial;

    /// <summary>
    /// Seconds of real time between passes of every coroutine lens loop. The recreation and habitat
    /// lenses use their own fixed 3-second Invoke delay instead.
    /// </summary>
    public float lensUpdateSeconds = 2.5f;

    // Tunnels and Nodes
    [Header("Tunnels & Tunnel Markers")]
    public SimpleObjectPooler lensObjectPooler;
    public Material tunnelMetalMat;
    public Material tunnelGlassMat;
    public Material tcMarkerDefault;
    public Material tcMarkerValid;
    public Material tcMarkerInvalid;

    /// <summary>
    /// Guards ToggleTunnelValidPlacementLens so that a second activation does not place a second
    /// set of markers.
    /// </summary>
    bool tunnelValidNodeLensActive = false;

    /// <summary>
    /// The single trench whose snap points SetTrenchSnapPoints shows or hides.
    /// </summary>
    public ClickableObject trench;

    // Lens type enum
    public enum Lenses
    {
        /// <summary>
        /// Members get implicit values 0 to 9 in declaration order, so inserting a member shifts
        /// the number of every member after it.
        /// </summary>
        o2,
        power,
        resource,
        allLenses,
        fuel,
        biome,
        crew,
        airQuality,
        recreation,
        habitat
    }

    /// <summary>
    /// Each event is raised by its Toggle method with the new on/off state. The biome lens has no
    /// event.
    /// </summary>
    public event EventHandler<bool> O2LensEventHandler;
    public event EventHandler<bool> PowerLensEventHandler;
    public event EventHandler<bool> ResourceLensEventHandler;
    public event EventHandler<bool> CrewLensEventHandler;
    public event EventHandler<bool> FuelLensEventHandler;
    public event EventHandler<bool> AirQualityEventHandler;
    public event EventHandler<bool> RecreationLensEventHandler;
    public event EventHandler<bool> HabitatLensEventHandler;

    /// <summary>
    /// Layer indices that other code can read but the Inspector does not show.
    /// </summary>
    [HideInInspector]  public int HIGHLIGHT_ON_LAYER = 19;
    [HideInInspector]  public int HIGHLIGHT_ON_NAVMESH_LAYER = 20;
    [HideInInspector]  public int HIGHLIGHT_OFF_LAYER;
    [HideInInspector]  public int DEFAULT_NAVMESH_LAYER = 14;

    public OctagonConnectionTypes tunnelOctagonConnectionType;
    public OctagonConnectionTypes powerLineOctagonConnectionType;

    /// <summary>
    /// Starting with the crew lens off raises CrewLensEventHandler(false), resets crew-eligible
    /// building and tunnel materials, and refreshes every crew renderer once.
    /// </summary>
    void Start()
    {
        ToggleCrewLens(false);
    }

    #region Lens Functions

    #region Fuel Lenses

    /// <summary>
    /// Sets the fuel flag and notifies listeners, then clears the selection to -1 before
    /// SetFuelLens. As a result, each lit fuel deposit shows the plain fuel material until a type
    /// is chosen. Finally it starts or stops the mining relay loop, which calls StopAllCoroutines
    /// and so also ends any oxygen, power, crew or grid loop.
    /// </summary>
    public void ToggleFuelLens(bool enabled)
    {
        fuelLensActive = enabled;
        FuelLensEventHandler?.Invoke(this, enabled);
        selectedResourceIndex = -1;//-1 selects all resources
        SetFuelLens();
        ToggleMiningRelayLens(enabled);
    }

    // Function for setting fuel lens
    public void SetFuelLens(int resourceType = -1)
    {
        // The default argument -1 keeps the current selection. Any other value replaces it, so
        // calling SetFuelLens(3) makes deposits whose type casts to 3 use the being-gathered
        // material.
        if (resourceType != -1)//-1 selects all resources
        {
            selectedResourceIndex = resourceType;
        }

        // Unlit deposits of every category are hidden first, so only lit deposits can show a lens
        // renderer.
        List<Resource> resourcesNotLit = resourceManager.resourceList.Where(x => !x.Lit).ToList();
        for (var i = 0; i < resourcesNotLit.Count; i++)
        {
            resourcesNotLit[i].LensActive = false;
        }

        // Turn on resource lens for any lit resources
        var litResources = resourceManager.GetLitResources();
        for (var i = 0; i < litResources.Count; i++)
        {
            // Only fuel deposits are touched here. Lit deposits of other categories keep whatever
            // state the resource lens gave them.
            if (litResources[i].resourceCategory == ResourceCategory.Fuel)
            {
                MeshRenderer resourceLensRenderer = litResources[i].resourceLensRenderer;

                if(resourceLensRenderer != null)
                {
                    // The selected type wins over the category material. The else branch repeats
                    // the fuel check, which the outer if has already passed.
                    if((int)litResources[i].resourceType == selectedResourceIndex)
                    {
                        resourceLensRenderer.material = depositBeingGatheredMaterial;
                    }
                    else if(litResources[i].resourceCategory == ResourceCategory.Fuel)
                    {
                        resourceLensRenderer.material = fuelDepositMaterial;
                    }
                    // Visibility follows fuelLensActive, so calling this after the lens is
                    // switched off hides lit fuel deposits while leaving their material set.
                    litResources[i].LensActive = fuelLensActive;
                }
            }
        }

        // Runs after the deposit loop, so the clicked mining relay's highlight call comes after
        // this method's material changes.
        if( SceneReferenceController.SR.clickController.ClickedBuildingModule != null &&
            SceneReferenceController.SR.clickController.ClickedBuildingModule.miningRelayModule != null)
        {
            SceneReferenceController.SR.clickController.ClickedBuildingModule.miningRelayModule.ActivateResourceHighlight();
        }
    }
    #endregion

    /// <summary>
    /// True when any of the ten lens flags is set, including the snap-object flag that the
    /// placement helpers set.
    /// </summary>
    public bool AnyLensActive()
    {
        return o2LensActive || powerLensActive || resourceLensActive || fuelLensActive || biomeLensActive || crewLensActive || snapableObjectLensActive || airQualityLensActive || recreationLensActive || habitatLensActive;
    }

    /// <summary>
    /// Only the oxygen, power, air quality and recreation flags count here; crew, resource, fuel,
    /// biome and habitat do not.
    /// </summary>
    public bool AnyBuildingLensActive()
    {
        return o2LensActive || powerLensActive || airQualityLensActive || recreationLensActive;
    }

    /// <summary>
    /// Picks the first active lens in the fixed order below and repaints the given buildings with
    /// it. Only the oxygen and power branches do anything. When another lens is the first one
    /// active, the buildings are left as they are.
    /// </summary>
    public void UpdateBuildingVisualsBasedOnActiveLens(List<BuildingModule> buildings)
    {
        if(o2LensActive)
        {
            UpdateOxygenLensBuildingVisuals(buildings, true);
        }
        else if(powerLensActive)
        {
            UpdatePowerLensBuildingVisuals(buildings, true);
        }
        else if(resourceLensActive)
        {
            
        }
        else if(fuelLensActive)
        {
            
        }
        else if(biomeLensActive)
        {
            
        }
        else if(crewLensActive)
        {
            
        }
        else if(snapableObjectLensActive)
        {
            
        }
        else if(airQualityLensActive)
        {
            
        }
        else if(recreationLensActive)
        {
            
        }
        else if(habitatLensActive)
        {
            
        }
    }

    #region Oxygen Lenses
    /// <summary>
    /// Switching on replaces whatever coroutine lens loop was running with the whole-base oxygen
    /// loop. Switching off stops it and resets every building and tunnel once. ToList passes a
    /// copy, so null entries the update removes do not change buildingManager.buildingModules.
    /// </summary>
    public void ToggleOxygenLens(bool enabled)
    {
        o2LensActive = enabled;
        O2LensEventHandler?.Invoke(this, enabled);
        if (o2LensActive)
        {
            StopAllCoroutines();
            StartCoroutine(RepeatUpdateOxygenLensAllVisuals());
        }
        else
        {
            StopAllCoroutines();
            UpdateOxygenLensBuildingVisuals(buildingManager.buildingModules.ToList(), false);
            UpdateOxygenLensTunnelVisuals(buildingManager.tunnels, false);
        }
    }

    // Function for setting oxygen lens
    public void SetOxygenGridLens(string oxygenGridUID)
    {
        StopAllCoroutines();
        StartCoroutine(RepeatUpdateOxygenLensGridVisuals(oxygenGridUID));
    }
    

    /// <summary>
    /// Re-selects crew-eligible buildings every pass so new and removed buildings are picked up. It
    /// excludes the central hub in both its normal and destroyed state, and any building with a
    /// habitation module. The loop only ends through StopAllCoroutines.
    /// </summary>
    private IEnumerator RepeatUpdateForEmploymentBuildings()
    {
        while (true)
        {
            List<BuildingModule> allSpaceBuildings       = buildingManager.buildingModules
                 .Where(x => x.requiresCrew         && 
                        x.buildingType  != BuildingTypesEnum.CentralHub && 
                        x.buildingType  != BuildingTypesEnum.DestroyedCentralHub &&
                        x.habitationModule   == null).ToList();

            UpdateCrewLensBuildingVisuals(allSpaceBuildings, true);
            // WaitForSecondsRealtime ignores Time.timeScale, so the lens keeps updating while the
            // game is paused or sped up.
            yield return new WaitForSecondsRealtime(lensUpdateSeconds);
        }
    }

    /// <summary>
    ///  Handles the enabling of all oxygen related buildings to the oxygen lens
    /// </summary>
    /// <returns>IEnumerator setup for RepeatUpdateOxygenLens; Called when lens is toggled</returns>
    private IEnumerator RepeatUpdateOxygenLensAllVisuals()
    {
        while (true)
        {
            // Elevators, junctions and the central hub are included even when they do not require
            // oxygen, so they are painted too.
            List<BuildingModule> allSpaceBuildings = buildingManager.buildingModules
                .Where(x => x.requiresOxygen
                 || x.buildingType == BuildingTypesEnum.Elevator
                 || x.buildingType == BuildingTypesEnum.Junction
                 || x.buildingType == BuildingTypesEnum.CentralHub
                 ).ToList();
            
            UpdateOxygenLensBuildingVisuals(allSpaceBuildings, true);
            UpdateOxygenLensTunnelVisuals(buildingManager.tunnels, true);
            yield return new WaitForSecondsRealtime(lensUpdateSeconds);
        }
    }

    /// <summary>
    ///  Handles the enabling of all oxygen related buildings to the selected oxygen grid
    /// </summary>
    /// <param name="oxygenGridUID">The oxygenGridUID of the grid you wish to see</param>
    /// <returns>IEnumerator setup for RepeatUpdateOxygenLens; Called when option is pressed from the O2 lens panel</returns>
    private IEnumerator RepeatUpdateOxygenLensGridVisuals(string oxygenGridUID)
    {
        while(true)
        {
            // Looks the grid up again on every pass, because grids can be rebuilt between passes.
            // The variable named targetedPowerGrid holds an oxygen grid.
            var targetedPowerGrid = SceneReferenceController.SR.oxygenGridManager.allOxygenGrids.FirstOrDefault(x => x.OxygenGridUID == oxygenGridUID);
            if(targetedPowerGrid != null)
            {
                // Connecting-tunnel building modules are excluded from the building list and
                // handled instead through the grid's tunnel modules in the next line.
                var oxygenGridBuildings = targetedPowerGrid.BuildingModules.Where(x => x != null && x.buildingType != BuildingTypesEnum.ConnectingTunnel).ToList();
                var oxygenGridTunnels = targetedPowerGrid.TunnelModules.Where(x => x != null && x.buildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel).ToList();
                
                // Every building not in the grid is reset one at a time in a one-element list. The
                // cost of this check grows with base size times grid size.
                foreach(var building in buildingManager.buildingModules.Where(x => oxygenGridBuildings.All(x2 => x2 != x)))
                {
                    UpdateOxygenLensBuildingVisuals(new List<BuildingModule> { building }, false);
                }

                foreach(var tunnel in buildingManager.tunnels.Where(x => oxygenGridTunnels.All(x2 => x2 != x)))
                {
                    UpdateOxygenLensTunnelVisuals(new List<TunnelModule> { tunnel }, false);
                }
                
   
                // The grid's own buildings and tunnels are painted after the resets, so a module
                // that passed both filters ends with its lens material.
                UpdateOxygenLensBuildingVisuals(oxygenGridBuildings, true);
                UpdateOxygenLensTunnelVisuals(oxygenGridTunnels, true);
            }
            else
            {
                // If the UID no longer matches a grid, this switches to the whole-base lens.
                // ToggleOxygenLens stops every coroutine on this component, this one included,
                // then starts the all-buildings loop and raises O2LensEventHandler(true) again.
                ToggleOxygenLens(true);
            }
            yield return new WaitForSecondsRealtime(lensUpdateSeconds);
        }
    }

    /// <summary>
    /// Handles changing the material of the buildings on the crew lens
    /// </summary>
    /// <param name="buildingsToUpdate">List of buildings that can have crew</param>
    private void UpdateCrewLensBuildingVisuals(List<BuildingModule> buildingsToUpdate, bool isLensEnabled)
    {
        // Only discovered buildings are repainted or reset. Undiscovered ones keep their materials
        // whether the lens is on or off.
        for (var i = 0; i < buildingsToUpdate.Count; i++)
        {
            try
            {
                if(buildingsToUpdate[i] != null)
                {
                    if (buildingsToUpdate[i].isDiscovered)
                    {
                        if (isLensEnabled)
                        {
                            // Convert to a list to count the number of filled slots
                            List<BuildingRole> openSlots = buildingsToUpdate[i].buildingRoles.Where(x => x.crewMemberInRole != null).ToList();                        

                            // Show open slots if there is at least one open
                            if (openSlots.Count < buildingsToUpdate[i].buildingRoles.Count)
                            {
                                for (var e = 0; e < buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes.Length; e++)
                                {
                                    buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[e].material = openEmployeeSlotMaterial;
                                    // Attached tunnels take the same material. The call sits
                                    // inside the mesh loop, so it repeats once per exterior mesh.
                                    buildingsToUpdate[i].SetAdditionalTunnelsMaterial(openEmployeeSlotMaterial);
                                }
                            }
                            // Otherwise no open slots
                            else
                            {
                                for (var e = 0; e < buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes.Length; e++)
                                {
                                    buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[e].material = noOpenEmployeeSlotMaterial;
                                    buildingsToUpdate[i].SetAdditionalTunnelsMaterial(noOpenEmployeeSlotMaterial);
                                }
                            }
                            // Flags that the exterior materials were replaced by a lens material.
                            buildingsToUpdate[i].originalMaterialChanged = true;
                        }
                        else
                        {
                            // Reset the material for all of the buildings in the crew list
                            buildingsToUpdate[i].ResetBuildingMaterial();
                            // Turning the lens off restores the building's own material and
                            // returns attached tunnels to the glass tunnel material.
                            buildingsToUpdate[i].SetAdditionalTunnelsMaterial(tunnelGlassMat);
                        }
                    }
                }
                else
                {
                    // A null entry is removed from the caller's list in place.
                    buildingsToUpdate.RemoveAt(i);
                }
            }
            catch(Exception e)
            {
                // Logs the stack trace and the building that failed, then rethrows. One bad
                // building ends the pass, and when called from a coroutine it also ends that
                // coroutine.
                Debug.LogError(e.StackTrace);
                if(buildingsToUpdate[i] != null)
                {
                    Debug.LogError(buildingsToUpdate[i]);
                }
                else
                {
                    Debug.LogError("buildingsToUpdate[i] is null");
                }
                throw;
            }
        }
    }
    /// <summary>
    /// Shared by the whole-base and single-grid oxygen loops and by the reset on switch-off. When
    /// enabled, only discovered buildings are repainted; when disabled, every non-null building is
    /// reset regardless of discovery.
    /// </summary>
    private void UpdateOxygenLensBuildingVisuals(List<BuildingModule> buildingsToUpdate, bool lensEnabled)
    {
        for (var i = 0; i < buildingsToUpdate.Count; i++)
        {
            try
            {
                if (buildingsToUpdate[i] != null)
                {
                    if (lensEnabled)
                    {
                        if (buildingsToUpdate[i].isDiscovered)
                        {
                            // If we have enough oxygen provde the appropriate material
                            if (buildingsToUpdate[i].CurrentOxygen >= buildingsToUpdate[i].RequiredOxygen / 2f)
                            {
                                for (int j = 0; j < buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                                {
                                    // The air-quality band decides the material for buildings that
                                    // are not generators. A band other than the three checked
                                    // leaves the mesh material as it was but still sets the
                                    // changed flag.
                                    var zoneInfo = SceneReferenceController.SR.oxygenManager.CalculateAirQualityThreshold(buildingsToUpdate[i].CurrentAirQuality);
                                    // Generators always show the generator material, whatever
                                    // their air quality.
                                    if (buildingsToUpdate[i].oxygenGeneratorModule)
                                    {
                                        buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = o2GeneratorMaterial;
                                        buildingsToUpdate[i].SetAdditionalTunnelsMaterial(o2GeneratorMaterial);
                                    }
                                    else if (zoneInfo == OxygenManager.AirQualityThresholds.Safe)
                                    {
                                        buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = o2OkMaterial;
                                        buildingsToUpdate[i].SetAdditionalTunnelsMaterial(o2OkMaterial);
                                    }
                                    else if (zoneInfo == OxygenManager.AirQualityThresholds.Unsafe)
                                    {
                                        buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = unsafeZoneMaterial;
                                        buildingsToUpdate[i].SetAdditionalTunnelsMaterial(unsafeZoneMaterial);
                                    }
                                    else if (zoneInfo == OxygenManager.AirQualityThresholds.Dangerous)
                                    {
                                        buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = dangerousZoneMaterial;
                                        buildingsToUpdate[i].SetAdditionalTunnelsMaterial(dangerousZoneMaterial);
                                    }
                                    buildingsToUpdate[i].originalMaterialChanged = true;
                                }
                            }
                            else
                            {
                                // A building below half its oxygen gets the warning material on
                                // every non-null exterior mesh and on its attached tunnels.
                                for (int j = 0; j < buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                                {
                                    if (buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j] != null)
                                    {
                                        buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = o2WarningMaterial;
                                        buildingsToUpdate[i].SetAdditionalTunnelsMaterial(o2WarningMaterial);
                                        buildingsToUpdate[i].originalMaterialChanged = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        buildingsToUpdate[i].ResetBuildingMaterial();
                        buildingsToUpdate[i].SetAdditionalTunnelsMaterial(tunnelGlassMat);
                    }
                }
                else
                {
                    buildingsToUpdate.RemoveAt(i);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
                if (buildingsToUpdate[i] != null)
                {
                    Debug.LogError(buildingsToUpdate[i]);
                }
                else
                {
                    Debug.LogError("buildingsToUpdate[i] is null");
                }
                throw;
            }
        }
    }

    /// <summary>
    /// Tunnels use a stricter test than buildings: they need the full requirement and a positive
    /// supply. For example, RequiredOxygen 10, CurrentOxygen 10 and oxygenSupplyFloat 0 still gives
    /// the warning material. Disabled tunnels go back to the glass material, which is also how the
    /// crew lens resets tunnels.
    /// </summary>
    private void UpdateOxygenLensTunnelVisuals(List<TunnelModule> tunnelsToUpdate, bool lensEnabled)
    {
        for(var i = 0; i < tunnelsToUpdate.Count; i++)
        {
            if(lensEnabled)
            {
                if(tunnelsToUpdate[i].buildingModule.CurrentOxygen >= tunnelsToUpdate[i].buildingModule.RequiredOxygen && 
                   tunnelsToUpdate[i].buildingModule.oxygenSupplyFloat > 0.0f)
                {
                    var zoneInfo = SceneReferenceController.SR.oxygenManager.CalculateAirQualityThreshold(tunnelsToUpdate[i].buildingModule.CurrentAirQuality);
                    if(zoneInfo == OxygenManager.AirQualityThresholds.Safe)
                    {
                        tunnelsToUpdate[i].SetMaterial(o2OkMaterial);
                    }
                    else if(zoneInfo == OxygenManager.AirQualityThresholds.Unsafe)
                    {
                        tunnelsToUpdate[i].SetMaterial(unsafeZoneMaterial);
                    }
                    else if (zoneInfo == OxygenManager.AirQualityThresholds.Dangerous)
                    {
                        tunnelsToUpdate[i].SetMaterial(dangerousZoneMaterial);
                    }
                }
                else
                {
                    tunnelsToUpdate[i].SetMaterial(o2WarningMaterial);
                }
            }
            else
            {
                tunnelsToUpdate[i].SetMaterial(tunnelGlassMat);
            }
        }
    }

    #endregion

    #region Power Lenses

    /// <summary>
    /// Sets the power lens for all buildings on the instance
    /// </summary>
    public void TogglePowerLens(bool enabled)
    {
        powerLensActive = enabled;
        PowerLensEventHandler?.Invoke(this, enabled);
        if (powerLensActive)
        {
            SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetGridMaterialFloat("_PowerGridActive", 1.0f);
            SceneReferenceController.SR.powerManager.PowerLinesOn();
            StopAllCoroutines();
            StartCoroutine(RepeatUpdatePowerLensAllVisuals());
        }
        else
        {
            SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetGridMaterialFloat("_PowerGridActive", 0.0f);
            SceneReferenceController.SR.powerManager.PowerLinesOff();
            StopAllCoroutines();
            UpdatePowerLensBuildingVisuals(buildingManager.buildingModules.ToList(), false);
        }

        SceneReferenceController.SR.objectPlacement.SetTerrainGrid(powerLensActive);

    }

    /// <summary>
    /// Sets the power lens for all buildings assoicated with the passed in powerGridUID
    /// </summary>
    public void SetPowerGridLens(string powerGridUID)
    {
        StopAllCoroutines();
        StartCoroutine(RepeatUpdatePowerLensGridVisuals(powerGridUID));
    }

    /// <summary>
    /// Handles the enabling of all power related buildings to the power lens
    /// </summary>
    private IEnumerator RepeatUpdatePowerLensAllVisuals()
    {
        while (true)
        {
            // Selects buildings that need power, have a generator module, or are the central hub.
            List<BuildingModule> allPowerBuildings = buildingManager.buildingModules
                .Where(x => x.requiresPower 
                        || x.powerGeneratorModule != null 
                        || x.buildingType == BuildingTypesEnum.CentralHub).ToList();
            
            UpdatePowerLensBuildingVisuals(allPowerBuildings, true);

            yield return new WaitForSecondsRealtime(lensUpdateSeconds);
        }
    }
    
    /// <summary>
    /// Handles the enabling of all power related buildings to the selected power grid
    /// </summary>
    /// <param name="powerGridUID">powerGridUID of the selected power grid</param>
    private IEnumerator RepeatUpdatePowerLensGridVisuals(string powerGridUID)
    {
        while(true)
        {
            // Re-resolves the grid on every pass so a rebuilt or merged grid is noticed.
            var targetedPowerGrid = SceneReferenceController.SR.powerGridManager.allPowerGrids.FirstOrDefault(x => x.powerGridUID == powerGridUID);
            if(targetedPowerGrid != null)
            {

                // All lines are hidden and then only the target grid's lines are shown again, so
                // lines from other grids never stay visible.
                SceneReferenceController.SR.powerManager.PowerLinesOff();
                SceneReferenceController.SR.powerManager.PowerLinesOn(targetedPowerGrid);
                var powerGridBuildings = targetedPowerGrid.buildingModules.Where(x => x != null && x.buildingType != BuildingTypesEnum.ConnectingTunnel).ToList();

                // Buildings outside the grid are reset one at a time, then the grid's buildings
                // are painted.
                foreach(var building in buildingManager.buildingModules.Where(x => powerGridBuildings.All(x2 => x2 != x)))
                {
                    UpdatePowerLensBuildingVisuals(new List<BuildingModule> { building }, false);
                }

                UpdatePowerLensBuildingVisuals(powerGridBuildings, true);
            }
            else
            {
                // If the grid is gone, this restarts the whole-base power lens. That stops this
                // coroutine and raises PowerLensEventHandler(true) again.
                TogglePowerLens(true);
            }
            yield return new WaitForSecondsRealtime(lensUpdateSeconds);
        }
    }

    /// <summary>
    /// Updates the power lens material for the passed in buildings
    /// </summary>
    /// <param name="buildingsToUpdate">list of buildings to update materials for</param>
    public void UpdatePowerLensBuildingVisuals(List<BuildingModule> buildingsToUpdate)
    {
        UpdatePowerLensBuildingVisuals(buildingsToUpdate, powerLensActive);
    }

    /// <summary>
    /// Unlike the oxygen lens, this does not check isDiscovered and does not repaint attached
    /// tunnels. Null entries are removed from the caller's list in place.
    /// </summary>
    public void UpdatePowerLensBuildingVisuals(List<BuildingModule> buildingsToUpdate, bool lensEnabled)
    {
        // Loop through list of power buildings to update
        for (var i = 0; i < buildingsToUpdate.Count; i++)
        {
            if (buildingsToUpdate[i] != null)
            {
                if (lensEnabled)
                {
                    // If we have enough power provde the appropriate material
                    if (buildingsToUpdate[i].CurrentPower >= buildingsToUpdate[i].RequiredPower)
                    {
                        for (int j = 0; j < buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                        {
                            // Generators keep the generator material in both the powered and
                            // near-powerline cases. In the last branch every mesh, generator or
                            // not, gets the warning material.
                            if (buildingsToUpdate[i].powerGeneratorModule)
                            {
                                buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = powerGeneratorMaterial;
                            }
                            else
                            {
                                buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = powerOkMaterial;
                            }
                            buildingsToUpdate[i].originalMaterialChanged = true;
                        }
                    }
                    else if (buildingsToUpdate[i].IsNearConstructionPowerline)
                    {
                        for (int j = 0; j < buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                        {
                            if (buildingsToUpdate[i].powerGeneratorModule)
                            {
                                buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = powerGeneratorMaterial;
                            }
                            else
                            {                                
                                buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = powerConditionalMaterial;
                            }
                            buildingsToUpdate[i].originalMaterialChanged = true;
                        }
                    }
                    else
                    {
                        for (int j = 0; j < buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                        {
                            if (buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j] != null)
                            {
                                buildingsToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = powerWarningMaterial;
                                buildingsToUpdate[i].originalMaterialChanged = true;
                            }
                        }
                    }
                }
                else
                {
                    buildingsToUpdate[i].ResetBuildingMaterial();
                }
            }
            else
            {
                buildingsToUpdate.RemoveAt(i);
            }
        }
    }
    #endregion

    #region Crew Lens
    /// <summary>
    /// Both paths stop any running coroutine lens. Switching off resets crew-eligible building
    /// materials and returns every tunnel to glass through the oxygen tunnel reset. SetCrewLens
    /// then refreshes every crew renderer in both cases.
    /// </summary>
    public void ToggleCrewLens(bool enabled)
    {
        crewLensActive = enabled;
        CrewLensEventHandler?.Invoke(this, enabled);
        if (crewLensActive)
        {
            StopAllCoroutines();
            StartCoroutine(RepeatUpdateForEmploymentBuildings());
        }
        else
        {
            StopAllCoroutines();
            UpdateCrewLensBuildingVisuals(buildingManager.buildingModules.ToList(), false);
            UpdateOxygenLensTunnelVisuals(buildingManager.tunnels, false);
        }
        SetCrewLens();
    }

    /// <summary>
    /// Passes straight through to SetCrewLensForBuilding.
    /// </summary>
    public void ToggleCrewLensBuilding(bool enabled, BuildingModule buildingModule)
    {
        SetCrewLensForBuilding(enabled, buildingModule);
    }

    // Function for updating the crew renderers for the crew lens
    public void SetCrewLens()
    {
        // Each crew member is handled in its own try block, so a missing crew object is logged and
        // the loop moves on to the next one.
        for (var i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
        {
            try
            {
                SceneReferenceController.SR.crewManager.allCrew[i].crewObject.crewClickableObject.UpdateRenderer();
            }
            catch(Exception E)
            {
                Debug.LogError("CrewObject is Null: SetCrewLens: " + E);
            }
        }
    }

    /// <summary>
    /// Locks or unlocks the crew-lens highlight of one crew member. A failure is logged rather than
    /// thrown.
    /// </summary>
    public void SetCrewLensIndividual(Crew crew, bool active)
    {
        try
        {
            crew.crewObject.crewClickableObject.SetCrewLensLockedOn(active);
        }
        catch (Exception E)
        {
            Debug.LogError("CrewObject is Null: SetCrewLensIndividual: " + E);
        }
        
    }

    /// <summary>
    /// Handles updating the crew materials to check if they are located inside of this building
    /// </summary>
    /// <param name="enabled">Is the crew lens enabled</param>
    /// <param name="buildingModule">Instance of the building being checked</param>
    public void SetCrewLensForBuilding(bool enabled, BuildingModule buildingModule)
    {
        List<Crew> buildingCrewList;

        // Habitation buildings list their residents. Other buildings combine workplace crew and
        // prisoners into one list, copied with ToList so the building's own collections are not
        // changed.
        if (buildingModule.habitationModule != null)
        {
            buildingCrewList = buildingModule.allResidentialCrew.ToList();
        }
        else
        {
            buildingCrewList = buildingModule.allWorkplaceCrew.ToList();
            buildingCrewList.AddRange(buildingModule.allPrisonerCrew.ToList());
        }

        for (var i = 0; i < buildingCrewList.Count; i++)
        {
            ObjectToPool crewObject = null;

            // A crew member missing from the crew manager is only logged and is still processed
            // below.
            if (!SceneReferenceController.SR.crewManager.allCrew.Contains(buildingCrewList[i]))
            {
                Debug.LogError(buildingCrewList[i].crewFirstName + buildingCrewList[i].crewLastName + " does not exist in crewmanager.allcrew");
            }
            try
            {
                crewObject = buildingCrewList[i].crewObject;
                // If crew lens is active mark this building as selected for the crew member
                if (enabled)
                {
                    crewObject.crewClickableObject.AddCrewLensBuildingSelected(buildingModule);

                }
                else
                {
                    crewObject.crewClickableObject.RemoveCrewLensBuildingSelected(buildingModule);

                }
            }
            catch(Exception E)
            {
                Debug.LogError("CrewObject is Null: SetCrewLensForBuilding: " + E);
            }

        }
    }
    #endregion

    #region Biome Lenses
    /// <summary>
    /// Flips the biome flag and passes the new value to the bool overload.
    /// </summary>
    public void ToggleBiomeLens()
    {
        biomeLensActive = !biomeLensActive;
        ToggleBiomeLens(biomeLensActive);
    }

    // Function for toggling biome lens on and off
    public void ToggleBiomeLens(bool enabled)
    {
        biomeLensActive = enabled;

    }
    #endregion

    #region Resource Lenses

    // Function for toggling resource lens on and off
    public void ToggleResourceLens(bool enabled)
    {
        resourceLensActive = enabled;
        ResourceLensEventHandler?.Invoke(this, enabled);
        selectedResourceIndex = -1;
        SetResourceLens();//Sets it to all deposits.
        ToggleMiningRelayLens(enabled);
    }

    // Function for setting resource lens
    public void SetResourceLens(int resourceType = -1)
    {
        if (resourceType != -1)//-1 selects all resources
        {
            selectedResourceIndex = resourceType;
        }
        
        // Unlit deposits of every category are hidden first.
        List<Resource> resourcesNotLit = resourceManager.resourceList.Where(x => !x.Lit).ToList();
        for (var i = 0; i < resourcesNotLit.Count; i++)
        {
            resourcesNotLit[i].LensActive = false;
        }

        // Turn on resource lens for any lit resources
        var litResources = resourceManager.GetLitResources();
        for (var i = 0; i < litResources.Count; i++)
        {
            MeshRenderer resourceLensRenderer = litResources[i].resourceLensRenderer;

            if (resourceLensRenderer != null)
            {
                    // The selected type is checked before the category, so a matching deposit gets
                    // the being-gathered material. Deposits of type OxygenCollection get their own
                    // material instead of the general resource one.
                    if ((int)litResources[i].resourceType == selectedResourceIndex)
                    {
                        resourceLensRenderer.material = depositBeingGatheredMaterial;
                    }
                    else if (litResources[i].resourceCategory == ResourceCategory.Resource)
                    {
                        if (litResources[i].resourceType == ResourceType.OxygenCollection)
                        {
                            resourceLensRenderer.material = oxygenDepositMaterial;
                        }
                        else
                        {
                            resourceLensRenderer.material = resourceDepositMaterial;
                        }
                    }
                    // Every lit deposit is shown only while this lens is on and the deposit is in
                    // the Resource category, so lit fuel deposits are hidden by this pass.
                    litResources[i].LensActive = resourceLensActive && litResources[i].resourceCategory == ResourceCategory.Resource;
            }
        }

        if (SceneReferenceController.SR.clickController.ClickedBuildingModule != null &&
            SceneReferenceController.SR.clickController.ClickedBuildingModule.miningRelayModule != null)
        {
            SceneReferenceController.SR.clickController.ClickedBuildingModule.miningRelayModule.ActivateResourceHighlight();
        }
    }

    /// <summary>
    /// Shows large deposits that are not being extracted and whose type is in the given list, but
    /// only when the deposit is lit and its position is lit by the area light manager. Other large
    /// deposits in the filter are hidden. Large deposits outside the filter are left untouched. The
    /// materials are read from the scene-registered lens controller.
    /// </summary>
    private void SetLitLargeResourceHighlights(List<ResourceType> resourceTypesToHighlight)
    {
        // Get all large resources that are not currently being extracted and whose resource type matches
        List<Resource> largeResources = resourceManager.resourceList.Where(x => x.isLargeResourceDeposit
                                                                                && !x.beingExtracted
                                                                                && resourceTypesToHighlight.Contains(x.resourceType)).ToList();
        
        for (int i = 0; i < largeResources.Count; i++)
        {
            if (largeResources[i].Lit && SceneReferenceController.SR.areaLightManager.IsLitPosition(largeResources[i].gameObject.transform.position))
            {
                MeshRenderer currentResourceMeshRenderer = largeResources[i].resourceLensRenderer;

                largeResources[i].LensActive = true;
                if (largeResources[i].resourceCategory == ResourceCategory.Fuel)
                {
                    currentResourceMeshRenderer.material = SceneReferenceController.SR.lensController.fuelDepositMaterial;
                }
                else if (largeResources[i].resourceCategory == ResourceCategory.Resource)
                {
                    currentResourceMeshRenderer.material = SceneReferenceController.SR.lensController.resourceDepositMaterial;
                }
            }
            else
            {
                largeResources[i].LensActive = false;
            }
        }

        // Marks the snap-object lens active, which AnyLensActive counts.
        snapableObjectLensActive = true;
    }

    /// <summary>
    /// Hides every large deposit, whatever its type or extraction state, and clears the snap-object
    /// flag.
    /// </summary>
    private void DeactivateAllLargeResourceHighlights()
    {
        List<Resource> largeResources = resourceManager.resourceList.Where(x => x.isLargeResourceDeposit).ToList();

        for (int i = 0; i < largeResources.Count; i++)
        {
            largeResources[i].LensActive = false;
        }

        snapableObjectLensActive = false;
    }
    #endregion

    #region Recreation Lenses
    /// <summary>
    /// Flips the recreation flag and runs the bool overload with the new value.
    /// </summary>
    public void ToggleRecreationLens()
    {
        recreationLensActive = !recreationLensActive;
        ToggleRecreationLens(recreationLensActive);
    }

    /// <summary>
    /// Stores the flag, raises RecreationLensEventHandler and repaints immediately. While the flag
    /// is on, the repaint keeps rescheduling itself.
    /// </summary>
    public void ToggleRecreationLens(bool enabled)
    {
        recreationLensActive = enabled;
        RecreationLensEventHandler?.Invoke(this, enabled);
        SetRecreationLens();
    }

    public void SetRecreationLens()
    {
        // Each call while the lens is on queues one more call 3 seconds later, so the lens
        // refreshes roughly every 3 seconds until a call with the flag off cancels the pending
        // one. This uses Invoke rather than a coroutine, so StopAllCoroutines does not end it.
        if(recreationLensActive)
        {
            Invoke("SetRecreationLens", 3);
        }
        else
        {
            CancelInvoke("SetRecreationLens");
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.UpdateRecreationLensUI();

        var allBuildings = SceneReferenceController.SR.buildingManager.buildingModules;
        for(var i = 0; i < allBuildings.Count; i++)
        {
            // Cases are checked in order: a building with a recreational module gets the
            // recreation material; a building with recreation in range gets the has-recreation
            // material; a building without a habitation module, out of range and with at least one
            // role gets the no-recreation material; anything else gets the not-applicable
            // material. A habitation building out of range therefore shows the not-applicable
            // material.
            if(recreationLensActive)
            {
                if(allBuildings[i].isDiscovered)
                {
                    if(allBuildings[i].recreationalModule)
                    {
                        for(var j = 0; j <  allBuildings[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                        {
                            allBuildings[i].childBuildingPrefab.exteriorMeshes[j].material = recreationBuildingMaterial;
                            allBuildings[i].originalMaterialChanged = true;
                        }
                    }
                    else if (allBuildings[i].recreationBuildingInRange)
                    {                        
                        for (var j = 0; j < allBuildings[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                        {
                            allBuildings[i].childBuildingPrefab.exteriorMeshes[j].material = hasRecreationMaterial;                            
                            allBuildings[i].originalMaterialChanged = true;
                        }
                    }
                    else if (!allBuildings[i].habitationModule && !allBuildings[i].recreationBuildingInRange && allBuildings[i].buildingRoles.Count > 0)
                    {
                        for (var j = 0; j < allBuildings[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                        {
                            allBuildings[i].childBuildingPrefab.exteriorMeshes[j].material = noRecreationMaterial;
                            allBuildings[i].originalMaterialChanged = true;
                        }
                    }
                    else
                    {
                        for (var j = 0; j < allBuildings[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                        {
                            allBuildings[i].childBuildingPrefab.exteriorMeshes[j].material = NARecreationMaterial;
                            allBuildings[i].originalMaterialChanged = true;
                        }
                    }
                }
            }
            else
            {
                // Switching off resets every building, discovered or not.
                allBuildings[i].ResetBuildingMaterial();
            }
        }

        // While the lens is on, every tunnel shows the not-applicable material; when it is off,
        // tunnels return to glass.
        for (int i = 0; i < buildingManager.tunnels.Count; i++)
        {
            if (recreationLensActive)
            {
                buildingManager.tunnels[i].SetMaterial(NARecreationMaterial);
            }
            else
            {
                buildingManager.tunnels[i].SetMaterial(tunnelGlassMat);
            }
        }
    }
    #endregion

    #region Habitat Lenses

    /// <summary>
    /// Flips the habitat flag and runs the bool overload with the new value.
    /// </summary>
    public void ToggleHabitatLens()
    {
        habitatLensActive = !habitatLensActive;
        ToggleHabitatLens(habitatLensActive);
    }

    /// <summary>
    /// Stores the flag, raises HabitatLensEventHandler and refreshes at once. The refresh
    /// reschedules itself while the flag stays on.
    /// </summary>
    public void ToggleHabitatLens(bool enabled)
    {
        habitatLensActive = enabled;
        HabitatLensEventHandler?.Invoke(this, enabled);
        SetHabitatLens();
    }

    public void SetHabitatLens()
    {
        // Same self-rescheduling as the recreation lens: each call while the lens is on queues
        // another call 3 seconds later, and a call with the lens off cancels the pending one.
        if (habitatLensActive)
        {
            Invoke("SetHabitatLens", 3);
        }
        else
        {
            CancelInvoke("SetHabitatLens");
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.UpdateHabitatLensUI();

        // Loop over the biomes
        List<Biome> allBiomes = SceneReferenceController.SR.biomeController.generatedBiomes;
        // Habitats are gathered biome by biome, and only discovered or lit habitats are changed.
        for (int i = 0; i < allBiomes.Count; i++)
        {
            // Grab the habitats in the biome
            List<Habitat> allHabitats = SceneReferenceController.SR.wildlifeAcquisitionManager.GetAllHabitatsInBiome(allBiomes[i], null);

            // Change the habitat lens mesh based on the habitat's population
            if (habitatLensActive)
            {
                for (var j = 0; j < allHabitats.Count; j++)
                {
                    if (allHabitats[j].Discovered || allHabitats[j].Lit)
                    {
                        // A population below 1 shows the depleted material with no status tag
                        // handling. A populated habitat shows the highlight material. Both lock
                        // the object highlight and show the lens objects.
                        if (allHabitats[j].habitant.Population < 1)
                        {
                            foreach (MeshRenderer targetRenderer in allHabitats[j].habitatLensRenderer)
                            {
                                targetRenderer.material = allHabitats[j].depletedMat;
                            }

                            allHabitats[j].lockObjectHighlight = true;
                            foreach (GameObject habitatLensGameObject in allHabitats[j].habitatLensGameObject)
                            {
                                habitatLensGameObject.SetActive(true);
                            }
                        }
                        else
                        { 
                            foreach (MeshRenderer targetRenderer in allHabitats[j].habitatLensRenderer)
                            {
                                targetRenderer.material = allHabitats[j].highlightMat;
                            }

                            allHabitats[j].lockObjectHighlight = true;
                            foreach (GameObject habitatLensGameObject in allHabitats[j].habitatLensGameObject)
                            {
                                habitatLensGameObject.SetActive(true);
                            }
                            
                            // A populated habitat without a snapped building gets a building
                            // status tag keyed by its rarity index as a string. Once a building is
                            // snapped, that tag is removed on the next refresh.
                            if (!allHabitats[j].hasSnappedBuilding)
                            {
                                allHabitats[j].AddStatusTag(TagType.Building,allHabitats[j].rarityTagIndex.ToString(),14,(SubTagTypes)allHabitats[j].rarityTagIndex, allHabitats[j].gameObject, transform.position, -1, "-1", false);
                            }
                            else
                            {
                                allHabitats[j].RemoveObjectStatusTag(allHabitats[j].rarityTagIndex.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                for (var j = 0; j < allHabitats.Count; j++)
                {
                    // Switching off unlocks the highlight, restores the default material, hides
                    // the lens objects and removes the rarity tag from each discovered or lit
                    // habitat.
                    if (allHabitats[j].Discovered || allHabitats[j].Lit)
                    {
                        allHabitats[j].lockObjectHighlight = false;
                        foreach (MeshRenderer targetRenderer in allHabitats[j].habitatLensRenderer)
                        {
                            targetRenderer.material = allHabitats[j].defaultMat;
                        }

                        foreach (GameObject habitatLensGameObject in allHabitats[j].habitatLensGameObject)
                        {
                            habitatLensGameObject.SetActive(false);
                        }
                        allHabitats[j].RemoveObjectStatusTag(allHabitats[j].rarityTagIndex.ToString());
                    }
                }
            }
        }
    }

    #endregion

    #region Other Lenses
    /// <summary>
    /// Places or removes the markers on all empty tunnel nodes.
    /// </summary>
    public void ToggleTunnelValidPlacementLens(bool active, OctagonConnectionTypes octagonConnectionType)
    {
        if(tunnelValidNodeLensActive && active)
        {
            //its already active.  Don't need to do this all over again, can cause issues If it's called when already active.
            return;
        }
        tunnelValidNodeLensActive = active;
        // Grab all building modules that can connect tunnels
        var connectableBuildings = buildingManager.buildingModules.Where(x => x.canConnectTunnels).ToList();
        
        if (tunnelValidNodeLensActive)
        {
            // Only the Tunnel connection type highlights the tunnel connection point modules.
            // Other types just get markers.
            if(octagonConnectionType == OctagonConnectionTypes.Tunnel)
            {
                //Highlight all tunnel connection points
                foreach(BuildingModule tunnelConnectionPoint in buildingManager.tunnelConnectionPointModules)
                {
                    tunnelConnectionPoint.tunnelConnectionModule.Highlight(true);
                }
            }

            // Place a marker on every available tunnel connection
            for (int i = 0; i < connectableBuildings.Count; i++)
            {
                var building = connectableBuildings[i];
                for (var j = 0; j < building.tunnelConnections.Count; j++)
                {
                    if (!building.tunnelConnections[j].occupied && !building.tunnelConnections[j].blocked)
                    {
                        // The connection offset is added to the footprint collider's world
                        // position without rotation, and the marker faces the connection's
                        // direction with world up as its up axis.
                        Vector3 position = building.buildingFootprintCollider.transform.position + building.tunnelConnections[j].pos;
                        Quaternion rotation = Quaternion.LookRotation(building.tunnelConnections[j].dirVector, Vector3.up);
                        var instantiatedObject = lensObjectPooler.GetPooledObject("TCMarker", position, rotation);
                        // Stores the marker's renderer on the connection so ResetAllTCMarkers and
                        // the reset below can recolour it later.
                        building.tunnelConnections[j].TCMarkerRef = instantiatedObject.GetComponentInChildren<MeshRenderer>();
                    }
                }
            }
        }
        else
        {
            // Reset all tunnel markers
            lensObjectPooler.ResetAllPooledObjects();

            // Reset the marker material of all tunnel connections
            for (int i = 0; i < buildingManager.buildingModules.Count; i++)
            {
                var building = buildingManager.buildingModules[i];
                if (building.canConnectTunnels)
                {
                    for (var j = 0; j < building.tunnelConnections.Count; j++)
                    {
                        if(building.tunnelConnections[j].TCMarkerRef)
                        {
                            building.tunnelConnections[j].TCMarkerRef.material = tcMarkerDefault;
                        }
                    }
                }
            }
            if (octagonConnectionType == OctagonConnectionTypes.Tunnel)
            {
                //Cancel highlight of all tunnel connection points
                foreach (BuildingModule tunnelConnectionPoint in buildingManager.tunnelConnectionPointModules)
                {
                    tunnelConnectionPoint.tunnelConnectionModule.Highlight(false);
                }
            }
        }
    }


    /// <summary>
    /// Recolours existing markers against a height. Markers not at currentHeight, within the margin
    /// used by BTBUtilities.EqualsWithErrorMargin, get the invalid material, and markers at that
    /// height get the default material.
    /// </summary>
    public void ResetAllTCMarkers(float currentHeight)
    {
        try
        {
            // Grab all building modules that can connect tunnels
            var connectableBuildings = buildingManager.buildingModules.Where(x => x.canConnectTunnels).ToList();

            // Mark tunnel connections that are not at the current height as invalid
            for (int i = 0; i < connectableBuildings.Count; i++)
            {
                // Elevators are checked per connection, using footprint height plus the
                // connection's own y offset, because their connections can sit at different
                // heights. Other buildings are checked once, using the building's transform height
                // for all of their connections.
                if(connectableBuildings[i].buildingType == BuildingTypesEnum.Elevator)
                {
                    for (var j = 0; j < connectableBuildings[i].tunnelConnections.Count; j++)
                    {
                        if (connectableBuildings[i].tunnelConnections[j] != null)
                        {
                            var connectedBuildingFootprintCollider = connectableBuildings[i].buildingFootprintCollider;
                            if (!BTBUtilities.EqualsWithErrorMargin((connectedBuildingFootprintCollider.transform.position.y + connectableBuildings[i].tunnelConnections[j].pos.y), currentHeight))
                            {
                                if(connectableBuildings[i].tunnelConnections[j].TCMarkerRef)
                                {
                                    connectableBuildings[i].tunnelConnections[j].TCMarkerRef.material = tcMarkerInvalid;
                                }
                            }
                            else
                            {
                                if (connectableBuildings[i].tunnelConnections[j].TCMarkerRef)
                                {
                                    connectableBuildings[i].tunnelConnections[j].TCMarkerRef.material = tcMarkerDefault;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!BTBUtilities.EqualsWithErrorMargin(connectableBuildings[i].transform.position.y, currentHeight))
                    {
                        for (var j = 0; j < connectableBuildings[i].tunnelConnections.Count; j++)
                        {
                            if (connectableBuildings[i].tunnelConnections[j] != null && connectableBuildings[i].tunnelConnections[j].TCMarkerRef)
                            {
                                connectableBuildings[i].tunnelConnections[j].TCMarkerRef.material = tcMarkerInvalid;
                            }
                        }
                    }
                    else
                    {
                        for (var j = 0; j < connectableBuildings[i].tunnelConnections.Count; j++)
                        {
                            if (connectableBuildings[i].tunnelConnections[j] != null && connectableBuildings[i].tunnelConnections[j].TCMarkerRef)
                            {
                                connectableBuildings[i].tunnelConnections[j].TCMarkerRef.material = tcMarkerDefault;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Goes over every habitat, not biome by biome. A habitat that is lit and at a lit position
    /// shows its lens objects with the depleted material for population below 1 and the highlight
    /// material otherwise. Any other habitat that has lens objects hides them. Unlike
    /// SetHabitatLens, this does not lock highlights or add tags.
    /// </summary>
    private void SetLitHabitatHighlights()
    {
        // Change the lit habitat mesh based on the habitat's population
        for (int i = 0; i < SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats.Count; i++)
        {
            if (SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].Lit &&
                SceneReferenceController.SR.areaLightManager.IsLitPosition(SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].gameObject.transform.position))
            {
                if (SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].habitatLensGameObject.Count >= 1)
                {
                    foreach (GameObject habitatLensObject in SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].habitatLensGameObject)
                    {
                        habitatLensObject.SetActive(true);
                    }

                    foreach (MeshRenderer targetRenderer in SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].habitatLensRenderer)
                    {
                        if (SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].habitant.Population < 1)
                        {
                            targetRenderer.material = SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].depletedMat;
                        }
                        else
                        {
                            targetRenderer.material = SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].highlightMat;
                        }
                    }
                }
            }
            else if(SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].habitatLensGameObject.Count > 0)
            {
                foreach (GameObject habitatLensObject in SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].habitatLensGameObject)
                {
                    habitatLensObject.SetActive(false);
                }
            }
        }
        snapableObjectLensActive = true;
    }

    /// <summary>
    /// Hides the lens objects of every habitat and clears the snap-object flag.
    /// </summary>
    private void DeactivateAllHabitatHighlights()
    {
        for (int i = 0; i < SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats.Count; i++)
        {
            foreach (GameObject habitatLensObject in SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].habitatLensGameObject)
            {
                habitatLensObject.SetActive(false);
            }
        }

        snapableObjectLensActive = false;
    }

    // Trench support functions
    public void SetTrenchSnapPoints(bool isOn)
    {
        try
        {
            if (!trench.isDiscovered)
            {
                return;
            }
            // The loop counts snapPoints but indexes snapPointsObjects, so the two arrays are
            // expected to line up.
            for (int i = 0; i < trench.snapPoints.Length; ++i)
            {
                ClickableObject clickableObject = trench;
                if (!trench.snapPointsObjects[i].cachedSaveData.Occupied)
                {
                    clickableObject.snapPointsObjects[i].visibleMesh.enabled = isOn;
                }
                else
                {
                    clickableObject.snapPointsObjects[i].visibleMesh.enabled = false;
                }
            }
        }
        catch (Exception E)
        {
            // Any exception is logged with a message naming the trench reference, and the rest of
            // the snap points are skipped.
            Debug.LogError("LensController.SetTrenchSnapPoints: Trench reference is null\n\t" + E);
        }
    }
    #endregion

    /// <summary>
    /// Enabling first switches the resource lens off through the menu's lens controller, so the
    /// deposit lens does not compete with the snap highlights. It then chooses a highlight by
    /// building type. Extractors highlight large deposits of the types they mine. Hunters, farms,
    /// the biomass generator and the fauna trap highlight habitats. The trench extractor shows
    /// trench snap points. Any other building type changes nothing beyond the resource lens.
    /// </summary>
    public void SetBuildingsSnapObjectHighlight(BuildingModule buildingModule, bool enableHighlight = true)
    {
        if (enableHighlight)
        {
            SceneReferenceController.SR.menuController.menuControllerLenses.ToggleResourceLens(false);
        }
        if (buildingModule.buildingType == BuildingTypesEnum.DrillExtractor
            || buildingModule.buildingType == BuildingTypesEnum.BlastExtractor
            || buildingModule.buildingType == BuildingTypesEnum.ImpactExtractor
            || buildingModule.buildingType == BuildingTypesEnum.CoalExtractor)
        {
            if (!enableHighlight)
            {
                DeactivateAllLargeResourceHighlights();
            }
            else
            {
                SetLitLargeResourceHighlights(buildingModule.productionModule.resourcesToMine);
            }
        }
        else if (buildingModule.buildingType == BuildingTypesEnum.GenomeHunter
            || buildingModule.buildingType == BuildingTypesEnum.BasicHighQualityFarm
            || buildingModule.buildingType == BuildingTypesEnum.AdvancedHighQualityFarm
            || buildingModule.buildingType == BuildingTypesEnum.BasicHighQualityFarm
            || buildingModule.buildingType == BuildingTypesEnum.BiomassGenerator
            || buildingModule.buildingType == BuildingTypesEnum.AdvancedFaunaTrap)
        {
            if (!enableHighlight)
            {
                DeactivateAllHabitatHighlights();
            }
            else
            {
                SetLitHabitatHighlights();
            }
        }
        else if(buildingModule.buildingType == BuildingTypesEnum.TrenchExtractor)
        {
            SetTrenchSnapPoints(enableHighlight);
        }
    }

    #region Mining Relay
    /// <summary>
    /// StopAllCoroutines runs before either branch, so switching a fuel or resource lens off also
    /// ends any other coroutine lens that was running. Switching off resets every mining relay
    /// building once.
    /// </summary>
    private void ToggleMiningRelayLens(bool enabled)
    {
        StopAllCoroutines();
        if (enabled)
        {
            StartCoroutine(RepeatUpdateMiningRelayVisuals(enabled));
        }
        else
        {
            
            List<BuildingModule> allMiningRelays = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.miningRelayModule != null).ToList();
            
            UpdateMiningRelayVisuals(allMiningRelays, enabled);
        }
    }

    /// <summary>
    /// Handles the enabling of all Mining Relays to the Fuel or Resource lens
    /// </summary>
    private IEnumerator RepeatUpdateMiningRelayVisuals(bool enabled)
    {
        while (true)
        {
            List<BuildingModule> allMiningRelays = SceneReferenceController.SR.buildingManager.buildingModules
                .Where(x => x.miningRelayModule != null).ToList();
            UpdateMiningRelayVisuals(allMiningRelays, enabled);
            yield return new WaitForSecondsRealtime(lensUpdateSeconds);
        }
    }

    /// <summary>
    /// Enabled paints every exterior mesh with the being-gathered material and flags the building
    /// as changed, while disabled restores the original material. Null entries are removed from the
    /// caller's list in place.
    /// </summary>
    private void UpdateMiningRelayVisuals(List<BuildingModule> miningRelaysToUpdate, bool lensEnabled)
    {
            // Loop through list of mining relays to update
        for (var i = 0; i < miningRelaysToUpdate.Count; i++)
        {
            if (miningRelaysToUpdate[i] != null)
            {
                if (lensEnabled)
                {
                    for (int j = 0; j < miningRelaysToUpdate[i].childBuildingPrefab.exteriorMeshes.Length; j++)
                    {
                        miningRelaysToUpdate[i].childBuildingPrefab.exteriorMeshes[j].material = depositBeingGatheredMaterial;
                        miningRelaysToUpdate[i].originalMaterialChanged = true;
                    }
                }
                else
                {
                    miningRelaysToUpdate[i].ResetBuildingMaterial();
                }
            }
            else
            {
                miningRelaysToUpdate.RemoveAt(i);
            }
        }
    }
    #endregion
    #endregion
}
