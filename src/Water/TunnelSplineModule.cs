using Dreamteck.Splines;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saves a spline as world-space point positions plus parent UIDs. Tunnel and power line splines
/// are restored differently.
/// </summary>
public class TunnelSplineModule : MonoBehaviour, ISaveable
{
    public SplineType splineType;
    public BuildingModule parentBuildingModule;

    //for Power Lines (only)
    public BuildingModule parentPowerLineBuildingModule;

    public SplineComputer splineComputer;

    private SerializableVector2 uvModifier;
    private bool meshColliderEnabled = true;//want to default to true, when activating they don't want collider on
    public SavableEntity savableEntity;

    //Rebuild the Spline computer and the corresponding mesh
    public void OnSelect()
    {
        // The spline mesh is rebuilt before the tunnel module is notified.
        splineComputer.Rebuild(true);
        parentBuildingModule.tunnelModule.OnSelect();
    }

    public void OnDeselect()
    {
        parentBuildingModule.tunnelModule.OnDeselect();
    }

    public void HoverEnter()
    {
        parentBuildingModule.tunnelModule.HoverEnter();
    }

    public void HoverExit()
    {
        parentBuildingModule.tunnelModule.HoverExit();
    }

    //FUTURE ME, there isn't a way to save/load/instantiate a SplineComputer in a smooth way
    //  please save yourself the heartache of trying to figure out that purpose of a
    //  mesh spline, spline computer, spline follower, spline sample.
    //someone probably wants to do tihs better than me ;)
    public object SaveData()
    {
        List<SerializableVector3> splinePointPositions = new List<SerializableVector3>();

        for (int i = 0; i < splineComputer.pointCount; i++)
        {
            splinePointPositions.Add(splineComputer.GetPointPosition(i, Dreamteck.Splines.SplineComputer.Space.World));
        }

        //only Tunnel pieces have parents
        string parentBuildingModuleUID = "-1";
        if (parentBuildingModule != null)
        {
            parentBuildingModuleUID = parentBuildingModule.savableEntity.uniqueID;
        }

        //only Power Lines have parents
        string parentPowerLineBuildingModuleUID = "-1";
        if (parentPowerLineBuildingModule != null)
        {
            parentPowerLineBuildingModuleUID = parentPowerLineBuildingModule.savableEntity.uniqueID;
        }

        //get the colliders active status to determine weather to turn on or off for TunnelCoreSpline
        MeshCollider mCollider = GetComponent<MeshCollider>();
        meshColliderEnabled = mCollider.enabled;
        var test = splineComputer;
        // The spline mesh UV scale is saved so tunnel pieces restore their texture scaling.
        uvModifier = test.GetComponent<SplineMesh>().uvScale;

        SavableEntityData data = new SavableEntityData()
        {
            splinePosition = gameObject.transform.localPosition,
            splinePointPositions = splinePointPositions,
            parentBuildingModuleUID = parentBuildingModuleUID,
            parentPowerLineBuildingModuleUID = parentPowerLineBuildingModuleUID,
            mcEnabled = meshColliderEnabled,
            uvModifier = uvModifier,
        };
        return data;
    }
    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;

        gameObject.transform.localPosition = data.splinePosition;
        // Points are rebuilt from positions only; every other point property takes the SplinePoint
        // constructor defaults.
        SplinePoint[] splinePoints = new SplinePoint[data.splinePointPositions.Count];

        for (int i = 0; i < data.splinePointPositions.Count; i++)
        {
            SplinePoint splinePoint = new(data.splinePointPositions[i]);
            splinePoints[i] = splinePoint;
        }
        // Set in world space, matching how SaveData read them.
        splineComputer.SetPoints(splinePoints, Dreamteck.Splines.SplineComputer.Space.World);

        // Only tunnel splines resolve parentBuildingModule from the UID; other types keep whatever
        // was already assigned.
        if (splineType == SplineType.Tunnel)//Tunnel spline
        {
            parentBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.parentBuildingModuleUID);
        }

        MeshRenderer splineMeshRenderer = GetComponent<MeshRenderer>();
        var test = splineComputer;
        if (parentBuildingModule != null)
        {
            gameObject.transform.SetParent(parentBuildingModule.buildingAssets.transform);
            // With a tunnel module the spline joins its lists; otherwise it is added as an
            // additional tunnel piece.
            if (parentBuildingModule.tunnelModule != null)
            {
                parentBuildingModule.tunnelModule.currentSplines.Add(gameObject);
                parentBuildingModule.tunnelModule.currentSplineMeshRenderers.Add(splineMeshRenderer);
            }
            else
            {
                parentBuildingModule.AddAdditionalTunnelPiece(gameObject);
            }
        }
        GetComponent<Renderer>().staticShadowCaster = true;

        if (splineType == SplineType.Powerline)
        {
            // Power line colliders are always enabled; the saved mcEnabled is used only for
            // tunnels.
            GetComponent<MeshCollider>().enabled = true;
            //get the parent building module
            parentPowerLineBuildingModule = SceneReferenceController
                .SR.prefabManager.GetUniqueBuildingModule(data.parentPowerLineBuildingModuleUID);

            //bring the mesh/spline under the building
            if (parentPowerLineBuildingModule != null)
            {
                gameObject.transform.SetParent(parentPowerLineBuildingModule.transform);
                parentPowerLineBuildingModule.powerLineModule.powerLineMeshRenderers.Add(splineMeshRenderer);
            }

            // One channel count per segment, so 5 points give 4; tunnels use a count of 1 instead.
            test.GetComponent<SplineMesh>().GetChannel(0).count = (splinePoints.Length - 1);
        }
        else if (splineType == SplineType.Tunnel)//Tunnel Spine
        {
            GetComponent<MeshCollider>().enabled = data.mcEnabled;

            SplineMesh splineMesh = test.GetComponent<SplineMesh>();
            splineMesh.uvScale = data.uvModifier;
            splineMesh.GetChannel(0).count = 1;

            // Rebuilds right away so the mesh reflects the new points and uvScale.
            splineComputer.RebuildImmediate(true);
        }
    }

    [Serializable]
    public struct SavableEntityData
    {
        public SerializableVector3 splinePosition;
        public List<SerializableVector3> splinePointPositions;
        public string parentBuildingModuleUID;
        public string parentPowerLineBuildingModuleUID;
        public bool mcEnabled;
        public SerializableVector2 uvModifier;
    }
}
