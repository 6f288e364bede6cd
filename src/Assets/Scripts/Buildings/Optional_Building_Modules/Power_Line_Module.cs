/*
 * Represents a placed power line. It links both ways to other power lines, records buildings in
 * range, spreads the powered material across linked lines, and saves those links as unique IDs.
 * Placement and validation go through the scene's shared PowerlineBuilder, and setTexture tints
 * the preview only until building has started. OnPowerLineComplete marks the line and its splines
 * ready to save, makes its renderers static shadow casters, refreshes the nearest light and
 * registers the line with the power manager. nodesToSave holds the path points used for darkness
 * checks and for repainting terrain squares when the line is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class PowerLineModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    public BuildingModule buildingModule;
    public bool isPowerLineActive;
    public List<MeshRenderer> powerLineMeshRenderers = new List<MeshRenderer>();
    public List<TunnelSplineModule> powerlineSplineModules = new List<TunnelSplineModule>();

    public List<PowerLineModule> powerLineModules;
    public List<BuildingModule> inRangeBuildingModules;

    /// <summary>
    /// Resolved from the scene controller on every access, so all power lines use the same builder.
    /// </summary>
    public PowerlineBuilder powerlineBuilder { get { return SceneReferenceController.SR.objectPlacement.powerlineBuilder; } }
    [HideInInspector]
    public List<SerializableVector3> nodesToSave;
    /// <summary>
    /// Once true, setTexture stops changing the preview material. Both StartPowerLinePlacement and
    /// LoadData set it.
    /// </summary>
    bool startedBuilding;

    public void StartPowerLinePlacement(Vector3 startPos)
    {
        startedBuilding = true;
        powerlineBuilder.StartPath(startPos);
        powerLineVisualRepresentationObject.gameObject.SetActive(false);
    }

    public GameObject powerLineVisualRepresentationObject;
    public MeshRenderer powerLineVisualRepresentationMeshRenderer;

    #region Building Modules
    public void AddBuildingModule(BuildingModule buildingModule)
    {
        // Connecting tunnels are never linked or recorded.
        if (buildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            return;
        }

        if (buildingModule.powerLineModule != null)
        {
            // Without these two guards, the reciprocal call below would recurse endlessly between
            // the two lines.
            if (buildingModule.powerLineModule == this) return;
            if (powerLineModules.Contains(buildingModule.powerLineModule)) return;

            // Adding before the reciprocal call ends the recursion. For lines A and B, A adds B
            // and calls B, B adds A and calls A, and A then finds B already listed and returns.
            powerLineModules.Add(buildingModule.powerLineModule);
            buildingModule.powerLineModule.AddBuildingModule(this.buildingModule);
        }
        else
        {
            // For a building that is not a power line, this line is recorded once in the
            // building's allPowerlines, even if the building is already in range.
            if (!buildingModule.allPowerlines.Contains(this))
            {
                buildingModule.allPowerlines.Add(this);
            }
            if (inRangeBuildingModules.Contains(buildingModule)) return;

            if (buildingModule.powerGeneratorModule != null)
            {
                inRangeBuildingModules.Add(buildingModule);
                // A generator also records this line on its own side, so the link exists in both
                // directions.
                buildingModule.powerGeneratorModule.AddPowerLineModule(this);
            }
            else
            {
                inRangeBuildingModules.Add(buildingModule);
            }
        }
    }

    public void GetSortedInRangeBuildingModules(Vector3 powerGeneratorModulePosition)
    {
        try
        {
            // Sorts in place, nearest to the given position first. Both distances are recomputed
            // on every comparison.
            inRangeBuildingModules.Sort((x, y) => Vector3.Distance(x.transform.position, powerGeneratorModulePosition).CompareTo(Vector3.Distance(y.transform.position, powerGeneratorModulePosition)));
        }
        catch (StackOverflowException e)
        {
            Debug.LogError(e);
            throw;
        }

    }
    #endregion

    public void OnPowerLineComplete()
    {
        SetReadyToSave();

        for(int i = 0; i < powerLineMeshRenderers.Count; i++)
        {
            // The renderers are made static shadow casters before the nearest light's shadow map
            // is refreshed.
            powerLineMeshRenderers[i].staticShadowCaster = true;
        }
        LightModule light = SceneReferenceController.SR.areaLightManager.FindNearestLight(transform.position);
        if (light != null) light.UpdateShadowMap();


        buildingModule.BuildingStage = BuildingModule.BuildingConstructionStage.ConstructionComplete;
        // The line is added to the power manager only after construction is marked complete.
        SceneReferenceController.SR.powerManager.powerLineBuildingModules.Add(buildingModule);
    }

    public void SetReadyToSave()
    {
        buildingModule.savableEntity.isReadyToSave = true;
        // GetComponentsInChildren includes this object and skips inactive children by default.
        TunnelSplineModule[] splines = GetComponentsInChildren<TunnelSplineModule>();
        foreach (TunnelSplineModule part in splines)
        {
            part.savableEntity.isReadyToSave = true;
        }
    }

    public void PowerLineOn()
    {
        isPowerLineActive = true;
    }

    public void PowerLineOff()
    {
        isPowerLineActive = false;
    }

    public void UpdatePowerLine()
    {

    }

    #region Highlight
    /// <summary>
    /// Paints this line's renderers with the powered material, then its direct neighbours'
    /// renderers. It then recurses into each neighbour's neighbours that are not yet active.
    /// isPowerLineActive is set only when a material actually changed, and the active check is what
    /// stops the walk from revisiting lines in a loop.
    /// </summary>
    public void HighlightPowerlines()
    {
        for (int i = 0; i < powerLineMeshRenderers.Count; i++)
        {
            if (powerLineMeshRenderers[i].material != SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial)
            {
                powerLineMeshRenderers[i].material = SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial;
                isPowerLineActive = true;
            }
        }

        for (int i = 0; i < powerLineModules.Count; i++)
        {
            for (int j = 0; j < powerLineModules[i].powerLineMeshRenderers.Count; j++)
            {
                // For a chain A–B–C highlighted from A, A paints B here, then calls C's
                // HighlightPowerlines if C is still inactive.
                if (powerLineModules[i].powerLineMeshRenderers[j].material != SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial)
                {
                    powerLineModules[i].powerLineMeshRenderers[j].material = SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial;
                    powerLineModules[i].isPowerLineActive = true;
                    for (int x = 0; x < powerLineModules[i].powerLineModules.Count; x++)
                    {
                        if (!powerLineModules[i].powerLineModules[x].isPowerLineActive)
                        {
                            powerLineModules[i].powerLineModules[x].HighlightPowerlines();
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Save & Load
    [Serializable]
    public struct SavableEntityData
    {
        public bool isPowerLineActive;
        public List<string> powerLineModulesUIDs;
        public List<string> inRangeBuildingModulesUIDs;
        public List<SerializableVector3> nodesToSaveSaved;
    }

    public object SaveData()
    {
        List<string> allPowerlinesToSave = new List<string>();
        for (int i = 0; i < powerLineModules.Count; i++)
        {
            // Null links are logged and skipped, so a single broken reference does not stop the
            // save.
            if (powerLineModules[i] == null)
            {
                Debug.LogError("Null Powerline Module on Save");
                continue;
            }
            if (powerLineModules[i].buildingModule == null)
            {
                Debug.LogError("Null Powerline Module Building Module on Save");
                continue;
            }
            allPowerlinesToSave.Add(powerLineModules[i].buildingModule.savableEntity.uniqueID);
        }

        List<string> allInRangeBuildingModulesToSave = new List<string>();
        for(int i = 0; i < inRangeBuildingModules.Count; i++)
        {
            if(inRangeBuildingModules[i] == null)
            {
                Debug.LogError("Null Building Module for Powerline on Save");
                continue;
            }

            allInRangeBuildingModulesToSave.Add(inRangeBuildingModules[i].savableEntity.uniqueID);
        }

        SavableEntityData data = new SavableEntityData()
        {
            isPowerLineActive = this.isPowerLineActive,
            powerLineModulesUIDs = allPowerlinesToSave,
            inRangeBuildingModulesUIDs = allInRangeBuildingModulesToSave,
            nodesToSaveSaved = nodesToSave
        };

        return data;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;
        this.isPowerLineActive = data.isPowerLineActive;

        for (int i = 0; i < data.powerLineModulesUIDs.Count; i++)
        {
            // Each ID is looked up twice: once for the null check and once to add the result.
            if (SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.powerLineModulesUIDs[i]) == null)
            {
                Debug.LogError("Tried to load a Null PowerLine into a Power Grid");
                continue;
            }
            this.powerLineModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.powerLineModulesUIDs[i]).powerLineModule);
        }

        for(int i = 0; i < data.inRangeBuildingModulesUIDs.Count; i++)
        {
            // In-range buildings are appended without a null check.
            this.inRangeBuildingModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.inRangeBuildingModulesUIDs[i]));
        }

        // When the save has no node list, the current nodesToSave is kept.
        if(data.nodesToSaveSaved != null)
        {
            this.nodesToSave = data.nodesToSaveSaved;
        }

        // Loaded lines count as already being built: the preview is hidden and setTexture stops
        // changing it.
        startedBuilding = true;
        powerLineVisualRepresentationObject.gameObject.SetActive(false);
    }
    #endregion

    #region Building Functions
    public void OnPrePlacement()
    {
        // The preview material follows the builder's validation result while the line is being
        // placed.
        setTexture(powerlineBuilder.CheckPowerLineValidations());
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
        // Repaints the squares under this line's path with the invalid colour, then refreshes
        // valid squares across the grid. The refresh runs even when there are no nodes.
        if(nodesToSave.Count > 0)
            SceneReferenceController.SR.pathController.objectPlacement.terrainGridHandler.SetTerrainGridSquaresPower(nodesToSave, SceneReferenceController.SR.pathController.objectPlacement.terrainGridHandler.invalidPowerlineGridColour);
        SceneReferenceController.SR.pathController.objectPlacement.terrainGridHandler.RefreshAllValidPowerlineGridSqaures();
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

    public ValidityResponse OnValidityCheck()
    {
        string message = "";
        // The builder fills message by reference; it stays empty unless the builder writes to it.
        bool checkResponse = powerlineBuilder.CheckPowerLineValidations(ref message);
        setTexture(checkResponse);

        return new ValidityResponse(checkResponse, message);
    }
    #endregion

    void setTexture(bool validPlacement)
    {
        // After building starts, validation results no longer change the preview.
        if (startedBuilding)
        {
            return;
        }

        if (validPlacement)
        {
            powerLineVisualRepresentationMeshRenderer.material = SceneReferenceController.SR.pathController.buildingManager.powerLinePoweredMaterial;
        }
        else
        {
            powerLineVisualRepresentationMeshRenderer.material = SceneReferenceController.SR.pathController.buildingManager.powerLineInvalidMaterial;
        }
    }

    /// <summary>
    /// Returns true at the first node that IsPlaceableObjectInRangeOfOthers does not report as
    /// within range of the given lights. An empty node list returns false.
    /// </summary>
    public bool CheckAnyNodeInDarkness(List<float> lightRanges, List<Vector3> lightPositions)
    {
        for (int j = 0; j < nodesToSave.Count; j++)
        {
            if (!SceneReferenceController.SR.pathController.objectPlacement.IsPlaceableObjectInRangeOfOthers(nodesToSave[j], 0.0f, lightPositions, lightRanges, null))
            {
                return true;
            }
        }

        return false;
    }
}
