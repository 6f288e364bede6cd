/*
 * Tracks which building modules lie inside this recreation building's area of effect, highlights
 * them while the building is placed or selected, and links each of them back to this building.
 * During pre-placement the area module's building event feeds GetInRangeBuildingModules, which
 * rebuilds the observable inRangeBuildingModules list, and that list's CollectionChanged events
 * drive highlighting of added and removed entries. On placement, or after a move, the listener is
 * removed and each in-range module gets recreationBuildingInRange set and this building added to
 * its recreationModulesInRange; destroying the building undoes those links. For the
 * PhysicalMaintenance type it also scales crew health by a boost factor, and save/load keeps the
 * in-range list as unique IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using UnityEngine.Events;

public class RecreationalModule : MonoBehaviour, IBuildingFunctions, IMoveBuildingFunctionality, ISaveable
{
    public enum EventHandlerProgress
    {
        Empty,
        Started,
        InProgress,
        Finished
    }

    [System.Serializable]
    public struct EventHandlerData
    {
        public EventHandlerProgress eventHandlerProgress;
    }

    [System.Serializable]
    public struct SaveEntityData
    {
        public List<string> inRangeBuildingModulesUIDs;
        public List<string> assignedMiningSubmarinesUIDs;
        public bool bonusApplied;
    }

    [Header("Recreation")]
    public RecreationBuildingTypes recreationBuildingType;
    [Header("General References")]
    public BuildingModule buildingModule;
    public AreaOfEffectModule areaOfEffectModule;

    [Header("Physical Maintainance Centre")]
    public float physicalMaintenanceCentreHealthBoost = 1.2f;

    [Header("Unity Action")]
    UnityAction<List<BuildingModule>> checkBuildingModulesAction;

    /// <summary>
    /// Observable so that HighlightTargetBuildingModules can react to each Add and Remove while it
    /// is subscribed during pre-placement.
    /// </summary>
    public ObservableCollection<BuildingModule> inRangeBuildingModules = new ObservableCollection<BuildingModule>();

    /// <summary>
    /// When there is an addition or deletion of the list of building modules that are in range, add or remove assigned buildings accordingly
    /// </summary>
    public void GetInRangeBuildingModules(List<BuildingModule> BuildingModules)
    {
        // Removes entries one at a time from the end instead of calling Clear. Each Remove raises
        // a notification carrying OldItems, so the highlight handler can switch those highlights
        // off; Clear would raise a Reset with no OldItems.
        for (int i = inRangeBuildingModules.Count - 1; i >= 0; i--)
        {
            inRangeBuildingModules.Remove(inRangeBuildingModules[i]);
        }

        for (int i = 0; i < BuildingModules.Count; i++)
        {
            // Only modules with no habitation module and at least one building role are kept. The
            // highlight handler applies the same filter.
            if (BuildingModules[i].habitationModule == null)
            {
                if (BuildingModules[i].buildingRoles.Count < 1)
                {
                    continue;
                }

                inRangeBuildingModules.Add(BuildingModules[i]);
            }
        }
    }

    public void HighlightTargetBuildingModules(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (args == null)
        {
            return;
        }

        // NewItems is filled on Add notifications, so this branch highlights modules as they enter
        // range.
        if (args.NewItems != null)
        {
            if (args.NewItems.Count > 0)
            {
                IList items = args.NewItems;
                for (int i = 0; i < items.Count; i++)
                {
                    BuildingModule module = (BuildingModule)items[i];

                    if (module.habitationModule != null)
                    {
                        continue;
                    }

                    if (module.buildingRoles.Count < 1)
                    {
                        continue;
                    }

                    module.EnableExternalHighlight();
                }
            }
        }

        if (args == null)
            return;
        // OldItems is filled on Remove notifications, so this branch removes highlights from
        // modules that left range.
        if (args.OldItems != null)
        {
            if (args.OldItems.Count > 0)
            {
                IList items = args.OldItems;
                for (int i = 0; i < items.Count; i++)
                {
                    BuildingModule module = (BuildingModule)items[i];

                    if (module.habitationModule != null)
                    {
                        continue;
                    }

                    if (module.buildingRoles.Count < 1)
                    {
                        continue;
                    }

                    module.DisableExternalHighlight();
                }
            }
        }
    }

    public void ActivateBuildingModuleHighlight()
    {
        for (int i = 0; i < inRangeBuildingModules.Count; i++)
        {
            inRangeBuildingModules[i].EnableExternalHighlight();
        }
    }

    public void SetAOEObjectScale()
    {
        // Diameter plus 5 on every axis. For example, radius 10 gives a uniform scale of 25.
        float newSize = (areaOfEffectModule.radius * 2) + 5;

        buildingModule.UpdateAreaOfEffectSize(new Vector3(newSize, newSize, newSize));
    }

    public void DeactivateBuildingModuleHighlight()
    {
        for (int i = 0; i < inRangeBuildingModules.Count; i++)
        {
            inRangeBuildingModules[i].DisableExternalHighlight();
        }
    }

    #region REMOVE LISTENER ON DETECT
    /// <summary>
    /// This finds already existing BuildingModules in range and ADDS the recreational module reference
    /// </summary>
    public void DetectEligibleModulesRetroactively()
    {
        // The listener is attached only for this search. FindAllRetroactively repopulates
        // inRangeBuildingModules through GetInRangeBuildingModules, and the listener is removed at
        // the end of the method.
        checkBuildingModulesAction = GetInRangeBuildingModules;

        areaOfEffectModule.AOEBuildingEvent.BTBAddListener(checkBuildingModulesAction);

        areaOfEffectModule.FindAllRetroactively();

        if (inRangeBuildingModules.Count > 0)
        {
            for (int i = 0; i < inRangeBuildingModules.Count; i++)
            {
                inRangeBuildingModules[i].recreationBuildingInRange = true;
                inRangeBuildingModules[i].recreationModulesInRange.Add(buildingModule);
            }
        }

        areaOfEffectModule.AOEBuildingEvent.BTBRemoveListener(checkBuildingModulesAction);
    }
    #endregion

    #region PHYSICAL MAINTENANCE

    public void ApplyPhysicalMaintenancePerk(Crew crew)
    {
        // Does nothing for other recreation types, so callers can call it for any recreation
        // building.
        if(recreationBuildingType != RecreationBuildingTypes.PhysicalMaintenance)
        {
            return;
        }

        crew.IncreaseMaxHealthVital(physicalMaintenanceCentreHealthBoost);

        // Reads the vital stored under key 1 in the crew's vitalValues.
        crew.vitalValues.TryGetValue(1, out VitalInstance tempVitalInstance);
        // Scales the current value by the same factor. For example, 50 becomes 60 with the default
        // 1.2.
        tempVitalInstance.currentValue *= physicalMaintenanceCentreHealthBoost;
    }

    public void RemovePhysicalMaintenancePerk(Crew crew)
    {
        if (recreationBuildingType != RecreationBuildingTypes.PhysicalMaintenance)
        {
            return;
        }

        crew.DecreaseMaxHealthVital(physicalMaintenanceCentreHealthBoost);

        crew.vitalValues.TryGetValue(1, out VitalInstance tempVitalInstance);
        // Reverses the multiplication, so 60 returns to 50 with a factor of 1.2.
        tempVitalInstance.currentValue /= physicalMaintenanceCentreHealthBoost;
    }

    #endregion

    #region FRAMEWORK INTERFACE IMPLEMENTATION

    #region ALL FRAMEWORK ACTIONS
    public void OnPrePlacement()
    {
        // If the area module is not initialised yet, scaling is deferred to a one-shot
        // OnInitComplete handler.
        if(areaOfEffectModule.initComplete == true)
        {
            SetAOEObjectScale();
        }
        else
        {
            areaOfEffectModule.OnInitComplete += OnAOEModuleInit;
        }

        checkBuildingModulesAction = GetInRangeBuildingModules;
        areaOfEffectModule.AOEBuildingEvent.BTBAddListener(checkBuildingModulesAction);

        // While subscribed, each change the listener makes to the list highlights or un-highlights
        // modules as the area moves.
        inRangeBuildingModules.CollectionChanged += HighlightTargetBuildingModules;

        buildingModule.objectAreaOfEffect.gameObject.SetActive(true);
    }

    void OnAOEModuleInit()
    {
        // Unsubscribes itself, so the handler runs once for each subscription.
        areaOfEffectModule.OnInitComplete -= OnAOEModuleInit;

        SetAOEObjectScale();
    }

    public void OnCancelPrePlacement()
    {
        // Sets the radius to zero before a fresh search, while the listener added in
        // OnPrePlacement is still registered.
        areaOfEffectModule.radius = 0;
        areaOfEffectModule.FindAllInRadius();
    }

    /// <summary>
    /// Set up connection to all BuildingModules in range since the AOE at this point is in its final position
    /// </summary>
    public void OnPlacementComplete()
    {
        // Unsubscribes before the final search, so rebuilding the list does not highlight anything
        // again. Existing highlights are then cleared explicitly.
        inRangeBuildingModules.CollectionChanged -= HighlightTargetBuildingModules;

        DeactivateBuildingModuleHighlight();
        // Runs the final search while the listener is still attached, so the list matches the
        // final position. The listener is removed right after.
        areaOfEffectModule.FindAllInRadius();

        areaOfEffectModule.AOEBuildingEvent.BTBRemoveListener(checkBuildingModulesAction);

        if (inRangeBuildingModules.Count > 0)
        {
            for (int i = 0; i < inRangeBuildingModules.Count; i++)
            {
                inRangeBuildingModules[i].recreationBuildingInRange = true;
                inRangeBuildingModules[i].recreationModulesInRange.Add(buildingModule);
            }
        }
    }

    public void OnConstructionComplete()
    {

    }

    public void OnDestroyBuilding()
    {
        // Undoes the health perk for every crew member in the building's recreation crew list
        // before any links are removed.
        for(int i = 0; i < buildingModule.allRecreationCrew.Count; i++)
        {
            RemovePhysicalMaintenancePerk(buildingModule.allRecreationCrew[i]);
        }

        DeactivateBuildingModuleHighlight();

        // Loops backwards because entries are removed inside the loop. A module's
        // recreationBuildingInRange is cleared only when no other recreation building is left in
        // its list.
        for (int i = inRangeBuildingModules.Count - 1; i >= 0; i--)
        {
            inRangeBuildingModules[i].recreationModulesInRange.Remove(buildingModule);

            if (inRangeBuildingModules[i].recreationModulesInRange.Count < 1)
            {
                inRangeBuildingModules[i].recreationBuildingInRange = false;
            }

            inRangeBuildingModules.Remove(inRangeBuildingModules[i]);
        }

        // Unregisters this building from the recreation manager's list.
        SceneReferenceController.SR.recreationManager.recreationBuildings.Remove(buildingModule);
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

    /// <summary>
    /// Unlinks the old in-range modules first. OnPrePlacement then re-adds the listener and
    /// highlight subscription for the new position, and the rest repeats the steps of
    /// OnPlacementComplete.
    /// </summary>
    public void OnMoveBuildingComplete()
    {
        for (int i = 0; i < inRangeBuildingModules.Count; i++)
        {
            inRangeBuildingModules[i].recreationModulesInRange.Remove(buildingModule);

            if (inRangeBuildingModules[i].recreationModulesInRange.Count < 1)
            {
                inRangeBuildingModules[i].recreationBuildingInRange = false;
            }
        }

        OnPrePlacement();

        inRangeBuildingModules.CollectionChanged -= HighlightTargetBuildingModules;

        DeactivateBuildingModuleHighlight();
        areaOfEffectModule.FindAllInRadius();

        areaOfEffectModule.AOEBuildingEvent.BTBRemoveListener(checkBuildingModulesAction);

        for (int i = 0; i < inRangeBuildingModules.Count; i++)
        {
            inRangeBuildingModules[i].recreationBuildingInRange = true;
            inRangeBuildingModules[i].recreationModulesInRange.Add(buildingModule);
        }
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
    #endregion

    #region SAVE AND LOAD DATA
    public object SaveData()
    {
        List<string> tempInRangeBuildingModulesUIDs = new List<string>();

        for (int i = 0; i < inRangeBuildingModules.Count; i++)
        {
            // Each module is stored by its savableEntity.uniqueID so that LoadData can look it up
            // again.
            tempInRangeBuildingModulesUIDs.Add(inRangeBuildingModules[i].savableEntity.uniqueID);
        }

        return new SaveEntityData
        {
            inRangeBuildingModulesUIDs = tempInRangeBuildingModulesUIDs,
        };
    }

    public void LoadData(object o)
    {
        // The cast throws InvalidCastException if o is not a SaveEntityData.
        SaveEntityData saveData = (SaveEntityData)o;

        for (int i = 0; i < saveData.inRangeBuildingModulesUIDs.Count; i++)
        {
            BuildingModule tempBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveData.inRangeBuildingModulesUIDs[i]);
            // An ID with no matching module is logged and skipped, so loading continues with the
            // remaining IDs.
            if (tempBuildingModule == null)
            {
                Debug.LogError("Error on Load: Couldn't find inRangeBuildingModule at UID: " + saveData.inRangeBuildingModulesUIDs[i]);
            }
            else
            {
                inRangeBuildingModules.Add(tempBuildingModule);

                // The Contains check keeps this building from being listed twice on a module.
                if (!tempBuildingModule.recreationModulesInRange.Contains(buildingModule))
                {
                    tempBuildingModule.recreationModulesInRange.Add(buildingModule);
                }

                tempBuildingModule.recreationBuildingInRange = true;
            }
        }
    }
    #endregion

    private void MiningRelayModule_AssignedSubEventHandler(object sender, int e)
    {

    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }

    public void OnManualPowerToggle(bool toggle)
    {
    }

    public void OnConnectionCompleteFemale()
    {
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
    }

    public ValidityResponse OnValidityCheck()
    {
        // Placement is always reported as valid, with an empty message.
        return new ValidityResponse(true, "");
    }
    #endregion
}
