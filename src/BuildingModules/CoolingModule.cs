/*
 * Keeps a list of buildings inside a cooling building's area of effect, skipping the types in an
 * exclusion list. It adds itself to each listed building's coolingModulesInRange only while it is
 * fully functional. During placement it listens to the area module's scan results and highlights
 * buildings as they enter or leave range. After construction it follows functionality changes to
 * add or remove itself. A move removes it from its old neighbours, rescans and adds it again. The
 * in-range list is saved as unique IDs and resolved back to buildings on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using UnityEngine;
using UnityEngine.Events;

public class CoolingModule : MonoBehaviour, ISaveable, IBuildingFunctions, IMoveBuildingFunctionality
{
    [Serializable]
    public struct SaveEntityData
    {
        public List<string> inRangeBuildingModulesUIDs;
    }

    [Header("General References")]
    public BuildingModule buildingModule;

    public AreaOfEffectModule areaOfEffectModule;
    /// <summary>
    /// Observable so that HighlightTargetBuildingModules can react to each add and remove while the
    /// building is being placed.
    /// </summary>
    public ObservableCollection<BuildingModule> inRangeBuildingModules = new();

    [Header("Unity Action")]
    UnityAction<List<BuildingModule>> checkBuildingModulesAction;

    /// <summary>
    /// Building types that never enter inRangeBuildingModules through a scan or the range-change
    /// handler.
    /// </summary>
    private List<BuildingTypesEnum> exculsionList = new List<BuildingTypesEnum>()
    {
        BuildingTypesEnum.CentralHub,
        BuildingTypesEnum.MiniHub,
        BuildingTypesEnum.ConnectingTunnel,
        BuildingTypesEnum.Elevator,
        BuildingTypesEnum.CoolingBuilding,
        BuildingTypesEnum.Beacon
    };

    /// <summary>
    /// Mirrors the building's fully-functional state; it decides whether range changes and
    /// placement add this module to its neighbours.
    /// </summary>
    private bool isFullyFunctional;

    private void OnEnable()
    {
        areaOfEffectModule.buildingModulesInRange.CollectionChanged += BuildingModulesInRangeOnCollectionChanged;
    }

    private void OnDisable()
    {
        areaOfEffectModule.buildingModulesInRange.CollectionChanged -= BuildingModulesInRangeOnCollectionChanged;
    }

    private void BuildingModulesInRangeOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Late arrivals in range are only picked up once the building is functional; before that,
        // inRangeBuildingModules is filled by GetInRangeBuildingModules during placement.
        if (isFullyFunctional && e.NewItems != null)
        {
            foreach (BuildingModule newbm in e.NewItems)
            {
                if (newbm != null && !exculsionList.Contains(newbm.buildingType))
                {
                    if (!inRangeBuildingModules.Contains(newbm))
                    {
                        inRangeBuildingModules.Add(newbm);
                    }
                    newbm.coolingModulesInRange.Add(buildingModule);
                }
            }
        }
    }

    private void OnBuildingFunctionalityChange(object sender, bool active)
    {
        // Adds or removes this module on every in-range building, so turning functionality off and
        // on again restores the links without rescanning.
        isFullyFunctional = active;
        if (isFullyFunctional)
        {
            foreach (BuildingModule module in inRangeBuildingModules)
            {
                module.coolingModulesInRange.Add(buildingModule);
            }
        }
        else
        {
            foreach (BuildingModule module in inRangeBuildingModules)
            {
                module.coolingModulesInRange.Remove(buildingModule);
            }
        }
    }

    public void GetInRangeBuildingModules(List<BuildingModule> BuildingModules)
    {
        // Removing entries one at a time raises a remove notification for each, letting the
        // highlight handler clear each building's highlight, which a single Clear reset would not
        // report as removed items.
        for (int i = inRangeBuildingModules.Count - 1; i >= 0; i--)
        {
            inRangeBuildingModules.Remove(inRangeBuildingModules[i]);
        }

        for (int i = 0; i < BuildingModules.Count; i++)
        {
            if (!exculsionList.Contains(BuildingModules[i].buildingType))
            {
                inRangeBuildingModules.Add(BuildingModules[i]);
            }
        }
    }

    public void DetectEligibleModulesRetroactively()
    {
        // The listener is attached only around the FindAllRetroactively call, so the in-range list
        // is rebuilt from that scan's results and not from later ones.
        checkBuildingModulesAction = GetInRangeBuildingModules;
        areaOfEffectModule.AOEBuildingEvent.BTBAddListener(checkBuildingModulesAction);
        areaOfEffectModule.FindAllRetroactively();
        areaOfEffectModule.AOEBuildingEvent.BTBRemoveListener(checkBuildingModulesAction);
    }

    public void HighlightTargetBuildingModules(object sender, NotifyCollectionChangedEventArgs args)
    {
        // Only buildings with at least one role and no habitation module get highlights added or
        // removed here.
        if (args == null) return;

        //Highlight as new items are added to inRangeBuildings
        if (args.NewItems != null && args.NewItems.Count > 0)
        {
            foreach (BuildingModule newbm in args.NewItems)
            {
                //If not living module and has a role highlight
                if (newbm.habitationModule == null && newbm.buildingRoles.Count > 0)
                {
                    newbm.EnableExternalHighlight();
                }
            }
        }

        //Remove highlight from any buildings that leave cooling module range
        if (args == null) return;
        if (args.OldItems != null && args.OldItems.Count > 0)
        {
            foreach (BuildingModule oldbm in args.OldItems)
            {
                if (oldbm.habitationModule == null && oldbm.buildingRoles.Count > 0)
                {
                    oldbm.DisableExternalHighlight();
                }
            }
        }
    }

    public void ActivateBuildingModuleHighlight()
    {
        foreach (BuildingModule module in inRangeBuildingModules)
        {
            module.EnableExternalHighlight();
        }
    }

    public void SetAOEObjectScale()
    {
        // The indicator is the diameter plus 5 on each axis; a radius of 10 gives a scale of 25.
        float scale = areaOfEffectModule.radius * 2 + 5;
        buildingModule.UpdateAreaOfEffectSize(new Vector3(scale, scale, scale));
    }

    public void DeactivateBuildingModuleHighlight()
    {
        foreach (BuildingModule module in inRangeBuildingModules)
        {
            module.DisableExternalHighlight();
        }
    }

    private void OnAOEModuleInit()
    {
        // Unsubscribes itself so the scale is set once per initialisation.
        areaOfEffectModule.OnInitComplete -= OnAOEModuleInit;
        SetAOEObjectScale();
    }

    public void OnPrePlacement()
    {
        // An area module that is not yet initialised is scaled later from OnAOEModuleInit.
        if (areaOfEffectModule.initComplete)
        {
            SetAOEObjectScale();
        }
        else
        {
            //Subscribe to the event that will be invoked if this is a stored entity
            areaOfEffectModule.OnInitComplete += OnAOEModuleInit;
        }

        // While placing, every scan result rebuilds the in-range list, and the collection handler
        // highlights buildings as they enter or leave.
        checkBuildingModulesAction = GetInRangeBuildingModules;
        areaOfEffectModule.AOEBuildingEvent.BTBAddListener(checkBuildingModulesAction);
        inRangeBuildingModules.CollectionChanged += HighlightTargetBuildingModules;
        buildingModule.objectAreaOfEffect.gameObject.SetActive(true);
    }

    public void OnCancelPrePlacement()
    {
        // Radius is set to zero before the scan.
        areaOfEffectModule.radius = 0;
        areaOfEffectModule.FindAllInRadius();
    }

    public void OnPlacementComplete()
    {
        // Highlight handling is detached first so the final scan does not highlight buildings;
        // that scan still reaches GetInRangeBuildingModules before the listener is removed.
        inRangeBuildingModules.CollectionChanged -= HighlightTargetBuildingModules;
        DeactivateBuildingModuleHighlight();
        areaOfEffectModule.FindAllInRadius();
        areaOfEffectModule.AOEBuildingEvent.BTBRemoveListener(checkBuildingModulesAction);

        // A building that is not functional yet adds itself later, through
        // OnBuildingFunctionalityChange.
        if (!isFullyFunctional)
        {
            return;
        }

        if (inRangeBuildingModules.Count > 0)
        {
            for (int i = 0; i < inRangeBuildingModules.Count; i++)
            {
                inRangeBuildingModules[i].coolingModulesInRange.Add(buildingModule);
            }
        }
    }

    public void OnConstructionComplete()
    {
        //Add action to functional change
        buildingModule.OnBuildingFullyFunctional += OnBuildingFunctionalityChange;

        //If this is restored from saved entity and is functional
        if (buildingModule.FullyFunctional)
        {
            // Subscribing does not replay a past change, so a building that is already functional
            // needs this direct call to add itself to its neighbours.
            OnBuildingFunctionalityChange(buildingModule, true);
        }
    }

    public void OnDestroyBuilding()
    {
        DeactivateBuildingModuleHighlight();

        //Unsubscribe from event
        buildingModule.OnBuildingFullyFunctional -= OnBuildingFunctionalityChange;

        //Remove self from inrange targets
        for (int i = inRangeBuildingModules.Count - 1; i >= 0; i--)
        {
            inRangeBuildingModules[i].coolingModulesInRange.Remove(buildingModule);
            inRangeBuildingModules.Remove(inRangeBuildingModules[i]);
        }

        // Also removes the building from the cooling manager's list of cooling buildings.
        SceneReferenceController.SR.coolingManager.coolingBuildings.Remove(buildingModule);
    }

    public void OnSelect()
    {
        ActivateBuildingModuleHighlight();
        SetAOEObjectScale();
    }

    public void OnDeselect()
    {
        DeactivateBuildingModuleHighlight();
    }

    public void OnFunctional()
    {
    }

    public void OnMoveBuildingStart()
    {
    }

    public void OnMoveBuildingComplete()
    {
        // Removes itself from the old neighbours, then repeats the placement steps at the new spot
        // and adds itself again according to its current functional state.
        foreach (BuildingModule module in inRangeBuildingModules)
        {
            module.coolingModulesInRange.Remove(buildingModule);
        }
        OnPrePlacement();
        inRangeBuildingModules.CollectionChanged -= HighlightTargetBuildingModules;
        DeactivateBuildingModuleHighlight();
        areaOfEffectModule.FindAllInRadius();
        areaOfEffectModule.AOEBuildingEvent.BTBRemoveListener(checkBuildingModulesAction);
        OnBuildingFunctionalityChange(buildingModule, isFullyFunctional);
    }

    public void OnNoEnergy()
    {
    }

    public void OnNoOxygen()
    {
    }

    public void OnMoveBuildingCancel()
    {
    }

    public void OnMoveUpdate()
    {
    }

    public void OnNonFunctional()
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

    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }

    #region Save

    public object SaveData()
    {
        List<string> inRangeBuildingModulesUIDs = new List<string>();
        for (int i = 0; i < inRangeBuildingModules.Count; i++)
        {
            inRangeBuildingModulesUIDs.Add(inRangeBuildingModules[i].savableEntity.uniqueID);
        }

        return new SaveEntityData
        {
            inRangeBuildingModulesUIDs = inRangeBuildingModulesUIDs
        };
    }

    public void LoadData(object o)
    {
        SaveEntityData bs = (SaveEntityData)o;

        // Taken from the building before the links are restored, so a non-functional building
        // loads its range list without adding itself to those buildings.
        isFullyFunctional = buildingModule.FullyFunctional;

        for (int i = 0; i < bs.inRangeBuildingModulesUIDs.Count; i++)
        {
            BuildingModule inRangeBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(
                bs.inRangeBuildingModulesUIDs[i]);
            // Saved IDs that no longer resolve are logged and skipped, so the loaded list can be
            // shorter than the saved one.
            if (inRangeBuildingModule == null)
            {
                Debug.LogError("Error on Load: Couldn't find inRangeBuildingModule at UID: " +
                               bs.inRangeBuildingModulesUIDs[i]);
                continue;
            }

            inRangeBuildingModules.Add(inRangeBuildingModule);

            //Only add if it's functional
            if (isFullyFunctional)
            {
                inRangeBuildingModule.coolingModulesInRange.Add(buildingModule);
            }
        }
    }

    #endregion
}
