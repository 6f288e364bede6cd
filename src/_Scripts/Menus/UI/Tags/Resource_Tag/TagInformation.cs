/*
 * Defines the tag types and the runtime description of one tag, along with a serializable snapshot
 * for saving. GetTagData copies the runtime fields into TagData and replaces the tagged GameObject
 * with an ID supplied by the caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public enum TagType { Resource, PointOfInterest, Habitat, Tumor, Biome, Building, ObjectTag, IncidentTag, Submarine, None }

public class TagInformation
{
    /// <summary>
    /// The save form of TagInformation: the GameObject reference becomes objectToTagID, tagStatus
    /// is stored as objectStatus and icon as iconOverride.
    /// </summary>
    [Serializable]
    public struct TagData
    {
        public bool isSnappedToScreen;
        public TagType tagType;
        public string ID;
        public SubTagTypes objectStatus;
        public SubTagTypes iconOverride;
        public float tagPriority;
        public string objectToTagID;
        public SerializableVector3 objectPosition;
        public string primaryText;
        public int messsageObjectRef;
        public string eventRef;
    }
    public bool isSnappedToScreen;
    public TagType tagType;

    public string ID;
    public SubTagTypes tagStatus;
    public SubTagTypes icon;
    public float tagPriority;
    public GameObject objectToTag;
    public Vector3 objectPosition;
    public string primaryText;
    public int messsageObjectRef;
    public string eventRef;

    /// <summary>
    /// objectToTag itself is not read; objectID supplies the reference, and the position is
    /// assigned into a SerializableVector3.
    /// </summary>
    public TagData GetTagData(string objectID)
    {
        TagData tempData = new TagData
        {
            isSnappedToScreen = isSnappedToScreen,
            tagType = tagType,
            ID = ID,
            objectStatus = tagStatus,
            tagPriority = tagPriority,
            objectToTagID = objectID,
            objectPosition = objectPosition,
            primaryText = primaryText,
            messsageObjectRef = messsageObjectRef,
            eventRef = eventRef,
            iconOverride = icon
        };

        return tempData;
    }
}
