using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Audio;
using System.Reflection;


#if UNITY_EDITOR
using UnityEditor;
#endif

#region Prefab Storage

[CreateAssetMenu(fileName = "Prefab Manager", menuName = "ScriptableObjects/Prefab Manager", order = 1)]
public class PrefabManagerScriptableObject : ScriptableObject
{
    public AudioMixerGroup masterAudioMixerGroup;

    public List<GameObject> allPrefabs = new List<GameObject>();

    public List<BuildingPrefab> buildings = new List<BuildingPrefab>();
    public List<ResourcePrefab> resourcePrefabs = new List<ResourcePrefab>();
    public List<PointOfInterestPrefab> pointOfInterestPrefabs = new List<PointOfInterestPrefab>();
    public List<ControllableUnitPrefab> controllableUnitPrefabs = new List<ControllableUnitPrefab>();

    #region Helper Functions

    public void OpenIdentifierDoc()
    {
        Application.OpenURL("https://docs.google.com/spreadsheets/d/YOUR_SPREADSHEET_ID/edit#gid=0");
    }

    [ContextMenu("Alphabetise building list")]
    public void SortOrder()
    {
        buildings = buildings.OrderBy(x => x.buildingModule.name).ToList();
    }

    [ContextMenu("Update moddableValues variable")]
    public void DoIt()
    {
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i].buildingModule != null)
            {
                var fieldList = typeof(BuildingModule.AttachedModules).GetFields();
                foreach (var field in fieldList)
                {
                    var fieldType = field.GetValue(buildings[i].buildingModule.attachedModules);
                    if (fieldType != null)
                    {
                        try
                        {
                            var c = ((IModdable)fieldType);
                            c.SetModdableValuesVariable();
                        }
                        catch (System.InvalidCastException)
                        {
                            Debug.LogError("Invalid cast on: " + field.Name + ", not IModdable");
                        }
                    }
                }
            }
        }
    }

    [ContextMenu("Attachments Evaluation")]
    public void Attachments()
    {
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i].buildingModule != null && buildings[i].buildingModule.attachmentModuleBuilding != null)
            {
                if (buildings[i].buildingModule.RequiredPower != buildings[i].buildingModule.attachmentModuleBuilding.powerRequirementIncrease)
                {
                    Debug.Log(string.Format("Power mismatch: BM: {0}, AM: {1} ", buildings[i].buildingModule.RequiredPower, buildings[i].buildingModule.attachmentModuleBuilding.powerRequirementIncrease) + buildings[i].buildingModule.buildingType.ToString());
                }
                if (buildings[i].buildingModule.RequiredOxygen != buildings[i].buildingModule.attachmentModuleBuilding.oxygenRequirementIncrease)
                {
                    Debug.Log(string.Format("Oxygen mismatch: BM: {0}, AM: {1} ", buildings[i].buildingModule.RequiredOxygen, buildings[i].buildingModule.attachmentModuleBuilding.oxygenRequirementIncrease) + buildings[i].buildingModule.buildingType.ToString());
                }
            }
        }
    }

    public void SetPrefabManagerDirty()
    {
    }

    public void UpdateReadyToSave()
    {
        // Scene
        SavableEntity[] savableEntityArray = FindObjectsOfType<SavableEntity>();
        foreach (SavableEntity savableEntity in savableEntityArray)
        {
            savableEntity.isReadyToSave = true;
        }
        for (int i = 0; i < allPrefabs.Count; i++)
        {
            if (allPrefabs[i] == null || allPrefabs[i].GetComponent<SavableEntity>() == null) continue;
            if (allPrefabs[i].GetComponent<BuildingModule>() != null || allPrefabs[i].GetComponent<TunnelSplineModule>() != null || allPrefabs[i].GetComponent<TunnelModule>() != null || allPrefabs[i].GetComponent<PowerLineModule>() != null)
            {
                allPrefabs[i].GetComponent<SavableEntity>().isReadyToSave = false;
                continue;
            }
            allPrefabs[i].GetComponent<SavableEntity>().isReadyToSave = true;
        }
    }

    public void UpdateSavableEntity(int i)
    {
        
        if (allPrefabs[i] == null)
        {
            return;
        }
        SavableEntity savableEntity = allPrefabs[i].GetComponent<SavableEntity>();
        if (savableEntity == null)
        {
            savableEntity = allPrefabs[i].AddComponent<SavableEntity>();
        }
        if (savableEntity.PrefabManagerScriptableObject == null)
        {
            savableEntity.GetPrefabManager();
        }
        savableEntity.SetPrefabID();
        
        // Link up module savable entities
        BuildingModule bm = allPrefabs[i].GetComponent<BuildingModule>();
        if (bm != null)
            bm.savableEntity = savableEntity;

        Resource resource = allPrefabs[i].GetComponent<Resource>();
        if (resource != null)
            resource.savableEntity = savableEntity;

        PointOfInterest pointOfInterest = allPrefabs[i].GetComponent<PointOfInterest>();
        if (pointOfInterest != null)
            pointOfInterest.savableEntity = savableEntity;

        ControllableUnit controllableUnit = allPrefabs[i].GetComponent<ControllableUnit>();
        if (controllableUnit != null)
            controllableUnit.savableEntity = savableEntity;

        CrewClickableObject character = allPrefabs[i].GetComponent<CrewClickableObject>();
        if (character != null)
            character.savableEntity = savableEntity;
    }

    public int GetBuildingListIndex(BuildingTypesEnum buildingTypesEnum)
    {
        return buildings.IndexOf(buildings.FirstOrDefault(x => x.buildingModule.buildingType == buildingTypesEnum));
    }
    public int GetPOIListIndex(PointOfInterestTypes poiType)
    {
        return pointOfInterestPrefabs.IndexOf(pointOfInterestPrefabs.FirstOrDefault(x => x.pointOfInterestScript.pointOfInterestType == poiType));
    }
    public int GetResourceListIndex(ResourceType resourceType)
    {
        return resourcePrefabs.IndexOf(resourcePrefabs.FirstOrDefault(x => x.resourceScript.resourceType == resourceType));
    }
    public int GetControllableUnitListIndex(SubmarineType subType)
    {
        return controllableUnitPrefabs.IndexOf(controllableUnitPrefabs.FirstOrDefault(x => x.controllableUnitScript.submarineType == subType));
    }
    public int GetIndex(ResourceType resourceTypesEnum, bool largeDeposit = false)
    {
        int index = resourcePrefabs.IndexOf(resourcePrefabs.FirstOrDefault(x => x.resourceScript.resourceType == resourceTypesEnum && x.resourceScript.isLargeResourceDeposit == largeDeposit));
        if (index == -1 || index > resourcePrefabs.Count)
        {
            index = resourcePrefabs.IndexOf(resourcePrefabs.FirstOrDefault(x => x.resourceScript.resourceType == resourceTypesEnum && x.resourceScript.isLargeResourceDeposit == !largeDeposit));
        }


        return index;
    }

    public int GetTumorIndex()
    {
        return allPrefabs.IndexOf(allPrefabs.First(x => x.GetComponent<AnomalyTumor>() != null));
    }

    public int GetIndex(GameObject gameObject)
    {
        return buildings.IndexOf(buildings.FirstOrDefault(x => Equals(x.gameObject,gameObject)));
    }

    public void AddToBuildingList(BuildingModule buildingModule, Sprite sprite)
    {
        BuildingPrefab buildingPrefab = new BuildingPrefab
        {
            buildingModule = buildingModule,
            excludeFromBuildingList = false,
            gameObject = buildingModule.gameObject,
            techTreeItem = null,
            buildingSelectionSprite = sprite
        };
        buildings.Add(buildingPrefab);
    }
    public void AddToResourceList(Resource resouce, string localizationKey, Sprite resourceSprite)
    {
        ResourcePrefab resourcePrefab = new ResourcePrefab { gameObject = resouce.gameObject, resourceScript = resouce, localizationKey = localizationKey, resourceSprite = resourceSprite };
        resourcePrefabs.Add(resourcePrefab);
    }


    #endregion


    #region Unlock Everything
    public void SetAllBuildingsToDiscovered()
    {
        for (int i = 0; i < allPrefabs.Count; i++)
        {
            if (allPrefabs[i] != null && allPrefabs[i].GetComponent<BuildingModule>() != null)
            {
                if (allPrefabs[i].GetComponent<BuildingModule>().buildingType != BuildingTypesEnum.DestroyedCentralHub)
                {
                    allPrefabs[i].GetComponent<BuildingModule>().isDiscovered = true;
                }
            }
        }
        for (int i = 0; i < allPrefabs.Count; i++)
        {
            if (allPrefabs[i] == null)
            {
                Debug.LogError("PrefabManager: Element at index " + i + " is empty");
            }
        }
    }
#endregion

#region One shot functions

    [ContextMenu("Reset Building Functions")]
    public void ResetBuildingFunctions()
    {
        for (int i = 0; i < buildings.Count; i++)
        {
            (buildings[i]).buildingFunctionItems.Clear();

            if (buildings[i].buildingModule.cloningLabModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.GeneralAbility,
                    amount = "",
                    description = "Can increase base population through cloning."
                });
            }
            if (buildings[i].buildingModule.vehicleManufacturingModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.GeneralAbility,
                    amount = "",
                    description = "Can manufacture additional submarines." 
                });
            }
            if (buildings[i].buildingModule.dockModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.GeneralAbility,
                    amount = "",
                    description = "Can transport crew to distant Outposts." 
                });
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.Submarines,
                    amount = "1",
                    description = "Sub Slots"
                });
            }
            if (buildings[i].buildingModule.elevatorModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.GeneralAbility,
                    amount = "",
                    description = "Allows tunnels to be placed at different heights." 
                });
            }
            if (buildings[i].buildingModule.lightModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.GeneralAbility,
                    amount = "",
                    description = "Allows buildings to be placed in the darkness." 
                });
            }
            if (buildings[i].buildingModule.medicalBayModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.GeneralAbility,
                    amount = "",
                    description = "Can heal Injured Crew." 
                });
            }
            if (buildings[i].buildingModule.sonarTowerModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.GeneralAbility,
                    amount = "",
                    description = "Can discover Resources, Habitats & Points of Interest in the darkness."
                });
            }
            if (buildings[i].buildingModule.powerGeneratorModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.PowerOutput,
                    amount = string.Format("{0}", buildings[i].buildingModule.powerGeneratorModule.MaxPowerOutput),
                    description = "Power Output: "
                });
            }
            if (buildings[i].buildingModule.oxygenGeneratorModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.OxygenOutput,
                    amount = string.Format("{0}", buildings[i].buildingModule.oxygenGeneratorModule.MaxOxygenOutput),
                    description = "Oxygen Output: "
                });
            }
            if (buildings[i].buildingModule.habitationModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.CrewHousing,
                    amount = string.Format("{0}", buildings[i].buildingModule.buildingRoles.Count),
                    description = "Crew Housed: "
                });
            }
            if (buildings[i].buildingModule.productionModule != null)
            {
                float amountOfHoursPerDay = 120f;
                float baseTime = buildings[i].buildingModule.productionModule.BaseProductionTime;
                switch (buildings[i].buildingModule.buildingType)
                {
                    case BuildingTypesEnum.DrillExtractor:
                    case BuildingTypesEnum.ImpactExtractor:
                    case BuildingTypesEnum.CoalExtractor:
                    case BuildingTypesEnum.BlastExtractor:
                        (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                        {
                            buildingFunctionType = BuildingFunctionType.GeneralAbility,
                            description = "Used to acquire resources from extraction points.",
                            resourceType = buildings[i].buildingModule.productionModule.resourcesToMine[0]
                        });
                        (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                        {
                            buildingFunctionType = BuildingFunctionType.Resource,
                            amount = string.Format("{0}", buildings[i].buildingModule.productionModule.resourceChance),
                            description = "Chance of successful mine: ",
                            resourceType = buildings[i].buildingModule.productionModule.resourcesToMine[0],
                            isPercentage = true
                        });
                        (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                        {
                            buildingFunctionType = BuildingFunctionType.Resource,
                            amount = string.Format("{0} Per {1} hrs", buildings[i].buildingModule.productionModule.productionRate, (int)(buildings[i].buildingModule.productionModule.BaseProductionTime / 5f)),
                            description = "Rate of Production: ",
                            resourceType = buildings[i].buildingModule.productionModule.resourcesToMine[0]
                        });
                        break;

                    case BuildingTypesEnum.OilRefinery:
                    case BuildingTypesEnum.LowQualityFarm:
                    case BuildingTypesEnum.AlloyFurnace:
                    case BuildingTypesEnum.AdvancedLowQualityFarm:
                    case BuildingTypesEnum.BasicHighQualityFarm:
                    case BuildingTypesEnum.AdvancedHighQualityFarm:
                        (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                        {
                            buildingFunctionType = BuildingFunctionType.Resource,
                            amount = string.Format("+{0} per day", buildings[i].buildingModule.productionModule.productionRate * (amountOfHoursPerDay / baseTime)),
                            description = Assets.SimpleLocalization.LocalizationManager.Localize(string.Format("_{0}Resource", buildings[i].buildingModule.productionModule.resource)) + " Production: ",
                            resourceType = buildings[i].buildingModule.productionModule.resource
                        });
                        break;

                    case BuildingTypesEnum.TrenchExtractor:
                        (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                        {
                            buildingFunctionType = BuildingFunctionType.ResearchData,
                            description = "Used to acquire Anomalous Materials.",
                            resourceType = buildings[i].buildingModule.productionModule.resourcesToMine[0]
                        });
                        break;

                    default:
                        (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                        {
                            buildingFunctionType = BuildingFunctionType.Resource,
                            amount = string.Format("{0}", buildings[i].buildingModule.productionModule.productionRate),
                            description = Assets.SimpleLocalization.LocalizationManager.Localize(string.Format("_{0}Resource", buildings[i].buildingModule.productionModule.resource)) + " Production: ",
                            resourceType = buildings[i].buildingModule.productionModule.resource
                        });
                        (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                        {
                            buildingFunctionType = BuildingFunctionType.Resource,
                            amount = string.Format("{0} hrs", (int)(buildings[i].buildingModule.productionModule.BaseProductionTime / 5f)),
                            description = "Rate of Production: ",
                            resourceType = buildings[i].buildingModule.productionModule.resource
                        });
                        break;
                }
            }

            if (buildings[i].buildingModule.airQualityModifier != 0)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.AirQuality,
                    amount = string.Format("{0}", buildings[i].buildingModule.airQualityModifier),
                    description = "Air Quality Impact: "                    
                });
            }
            if (buildings[i].buildingModule.researchModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.ResearchData,
                    amount = string.Format("{0}",buildings[i].buildingModule.researchModule.BaseSciencePerDay),
                    description = "Research Data per day: "
                });
            }
            if (buildings[i].buildingModule.attachmentModuleBuilding != null)
            {
                if (buildings[i].buildingModule.buildingType == BuildingTypesEnum.MarineRestorator)
                {
                    (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                    {
                        buildingFunctionType = BuildingFunctionType.GeneralAbility,
                        description = (Assets.SimpleLocalization.LocalizationManager.Localize("_MarineRestoratorBuildingFunctionDescription"))
                    });
                }
                else
                {
                    ResearchAttachmentModule researchAttachmentModule = buildings[i].gameObject.GetComponent<ResearchAttachmentModule>();

                    switch (buildings[i].buildingModule.buildingType)
                    {
                        case BuildingTypesEnum.FaunaCaptureRateModuleAttachment:
                            (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                            {
                                buildingFunctionType = BuildingFunctionType.AttachmentFunctions,
                                amount = string.Format("{0}x", researchAttachmentModule.baseResearchMultiplier),
                                description = "Research Data Effect: "
                            });
                            (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                            {
                                buildingFunctionType = BuildingFunctionType.AttachmentFunctions,
                                amount = string.Format("{0}", researchAttachmentModule.effectorAttachmentModule.multiplierValue*100f),
                                description = "Affect to Capture Times: ",
                                isPercentage = true
                            });
                            break;
                        case BuildingTypesEnum.PowerEfficiencyModuleAttachment:
                        case BuildingTypesEnum.MultiplierResearchAttachmentModule:
                            (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                            {
                                buildingFunctionType = BuildingFunctionType.AttachmentFunctions,
                                amount = string.Format("{0}x", researchAttachmentModule.baseResearchMultiplier),
                                description = "Research Data Effect: "
                            });
                            break;
                        case BuildingTypesEnum.RatePerDayAttachmentModule:
                            (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                            {
                                buildingFunctionType = BuildingFunctionType.AttachmentFunctions,
                                amount = string.Format("3-{0}", researchAttachmentModule.flatRate),
                                description = "Flat Rate RD Effect: "
                            });
                            break;
                    }
                }
            }
            if (buildings[i].buildingModule.stockpileModule != null)
            {
                string[] tempNameStrings = System.Text.RegularExpressions.Regex.Split(buildings[i].buildingModule.buildingType.ToString(), "(?<!^)(?=[A-Z])");
                string tempNameString = string.Join(" ", tempNameStrings);

                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.Resource,
                    amount = string.Format("{0}", buildings[i].buildingModule.stockpileModule.maxStockpileIncreaseAmount),
                    description = "Stockpile: " +tempNameString
                });
            }
            if (buildings[i].buildingModule.stabiliserModule != null)
            {

                   (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                    {
                        buildingFunctionType = BuildingFunctionType.GeneralAbility,
                        amount = "",
                        description = (Assets.SimpleLocalization.LocalizationManager.Localize("_MarineStabiliserBuildingFunctionDescription"))
                    });

            }
            if (buildings[i].buildingModule.submarineCommandModule != null)
            {
                (buildings[i]).buildingFunctionItems.Add(new BuildingFunctionItem
                {
                    buildingFunctionType = BuildingFunctionType.Submarines,
                    amount = "2",
                    description = "Sub Slots"
                });
            }



        }

        for (int i = 0; i < allPrefabs.Count; i++)
        {
            if (allPrefabs[i] == null)
            {
                Debug.LogError("PrefabManager: Element at index " + i + " is empty");
            }
        }
    }

    public void UpdateAllRepairTimes()
    {
        for (int i = 0; i < allPrefabs.Count; i++)
        {
            if (allPrefabs[i] != null && allPrefabs[i].GetComponent<BuildingModule>() != null)
            {
                allPrefabs[i].GetComponent<BuildingModule>().timeToRepair = allPrefabs[i].GetComponent<BuildingModule>().timeToConstruct / 2f;
                allPrefabs[i].GetComponent<BuildingModule>().RemainingTimeToRepair = allPrefabs[i].GetComponent<BuildingModule>().timeToRepair;
            }
        }
        for (int i = 0; i < allPrefabs.Count; i++)
        {
            if (allPrefabs[i] == null)
            {
                Debug.LogError("PrefabManager: Element at index " + i + " is empty");
            }
        }
    }

    [ContextMenu("Update All Prefabs (Post Early Access)")]
    public void UpdatePrefabsPostEarlyAccess()
    {
        for (int i = 0; i < allPrefabs.Count; i++)
        {
            if (allPrefabs[i] == null)
            {
                Debug.LogError("PrefabManager: Element at index " + i + " is empty");
                continue;
            }
            for (int j = 0; j < allPrefabs.Count; j++)
            {
                if (i == j) continue;
                if (allPrefabs[j] != null && allPrefabs[j].gameObject == allPrefabs[i].gameObject)
                {
                    Debug.LogError("PrefabManager: Duplicate game object found. Element " + j + " and element " + i + " are using the same game object."); 
                }

                if (allPrefabs[j] != null && allPrefabs[j].GetComponent<SavableEntity>() != null && allPrefabs[i] != null && allPrefabs[i].GetComponent<SavableEntity>() != null)
                {

                    if (allPrefabs[j].GetComponent<SavableEntity>().prefabId == allPrefabs[i].GetComponent<SavableEntity>().prefabId)
                    {
                        Debug.LogError("PrefabManager: Duplicate prefab ID found. Element " + j + " and element " + i + " are using the same prefab ID " + allPrefabs[i].GetComponent<SavableEntity>().prefabId);
                    }
                }
                
            }
            UpdateSavableEntity(i);
        }
    }

    public void UpdateBuildingPrefabsTechTreeReferences()
    {
    }

[ContextMenu("Set Dirty")]
    public void SetDirty()
    {
        SetPrefabManagerDirty();
    }
    #endregion
}

#endregion

#region Classes

public class ReadOnlyAttribute : PropertyAttribute { }
[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
public class ScriptableObjectIdAttribute : PropertyAttribute { }
#endregion
