/*
 * Saves a gatherer's progress on a resource: the resource types, yield, target position, tend
 * time, animation name, reach distance and a min/max colour pair. It also keeps the state of a
 * tree being removed, including whether it is falling, its start and end rotations and its fall
 * time.
 */
using UnityEngine;
[System.Serializable]
public class ResourceGatherInfo
{
    public ResourceType resourceType;
    public ResourceType currentResourceType;
    public float resourceYield;
    public SerializableVector3 targetResourcePosition;
    public float tendResourceTime;
    public string resourceAnimationName;
    public float reachedResourceDistance;

    public float minColorFloat, maxColorFloat;

    //Tree Info
    public int treeToRemove;
    public SerializableVector3 treePosition;
    public bool treeFalling;
    public SerializableVector3 treeStartRotation;
    public SerializableVector3 treeEndRotation;
    public float timeToFall;

    /// <summary>
    /// Positions and rotations arrive already as SerializableVector3, and each argument is copied
    /// straight into its field. reachedResourceDistance is not a parameter, so it keeps its default
    /// until set separately.
    /// </summary>
    public ResourceGatherInfo(ResourceType pResourceTypeEnum, ResourceType pCurrentResourceTypeEnum, float pResourceYield, SerializableVector3 pTargetResourcePosition, float pTendResourceTime, string pResourceAnimName, float pMinColorFloat, float pMaxColorFloat, int pTreeToRemove, SerializableVector3 pTreePosition, bool pTreeFalling, SerializableVector3 pTreeStartRotation, SerializableVector3 pTreeEndRotation, float pTimeToFall)
    {
        resourceType = pResourceTypeEnum;
        currentResourceType = pCurrentResourceTypeEnum;
        resourceYield = pResourceYield;
        targetResourcePosition = pTargetResourcePosition;
        tendResourceTime = pTendResourceTime;
        resourceAnimationName = pResourceAnimName;

        minColorFloat = pMinColorFloat;
        maxColorFloat = pMaxColorFloat;

        treeToRemove = pTreeToRemove;
        treePosition = pTreePosition;
        treeFalling = pTreeFalling;
        treeStartRotation = pTreeStartRotation;
        treeEndRotation = pTreeEndRotation;
        timeToFall = pTimeToFall;
    }

}
