using Assets.Scripts.Player;
using SYLALIAUnityEvents;
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;

/// <summary>
/// Base class for anything that a player can click on and detect with the raycast.
/// Typically inherited by BaseObject, which is then inherited by other, more specific objects.
/// </summary>
[Serializable]
public class ClickableObject : MonoBehaviour
{
    /// <summary>
    /// Layer indices shared by every clickable object; Unity layers must stay within 0 to 31. These
    /// are static and hidden from the inspector, so a change made at runtime applies to all
    /// instances.
    /// </summary>
    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_OFF_BUILDING_VISIBLE_MESH_LAYER = 24;

    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_OFF_TUNNEL_VISIBLE_LAYER = 25;
    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_OFF_CREW_LAYER = 13;
    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_ON_DEFAULT_LAYER = 27;
    /// <summary>
    /// for buildings colliders
    /// </summary>
    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_ON_BUILDINGS_LAYER = 19;
    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_ON_NAVMESH_TUNNEL_LAYER = 20;
    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_OFF_NAVMESH_TUNNEL_LAYER = 28;
    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_ON_TUNNEL_VISIBLE_LAYER = 26;

    [UnityEngine.HideInInspector]
    public static int HIGHLIGHT_OFF_DEFAULT_LAYER = 0;

    [UnityEngine.HideInInspector]
    public static int TUNNEL_SELECTION_LAYER = 23;


    [UnityEngine.HideInInspector]
    public static int BUILDINGVOLUME_SELECTION_LAYER = 10;

    [UnityEngine.HideInInspector]
    public static int POWERLINE_LAYER = 21;
    /// <summary>
    /// A bool that is switched to true when this object has been lit.
    /// </summary>
    public bool isDiscovered;
    /// <summary>
    /// Is this object/resource currently being tagged by sonar equipment
    /// ie. alien relics
    /// </summary>
    private bool isTaggedBySonar;
    /// <summary>
    /// Only stored here. Setting it raises no event and adds or removes no tag.
    /// </summary>
    public bool IsTaggedBySonar { get { return isTaggedBySonar; } set { isTaggedBySonar = value; } }
    public SubTagTypes statusTagType;

    public event EventHandler<TagInformation> OnAddObjectStatusTag;
    public event EventHandler<string> OnRemoveObjectStatusTag;
    public event EventHandler<ClickableObject> OnRemoveAllObjectStatusTags;
    public event EventHandler<bool> OnLit;
    [HeaderAttribute("Scene References")]
    [HideInInspector]
    public ObjectPlacement objectPlacement;
    [HeaderAttribute("Name")]
    /// <summary>
    /// The name is what the player sees on the local display while they are viewing an unknown or new object.
    /// This will entirely override the entry in the Encyclopedia database for this object, if a matching entry is found.
    /// Leave this empty if you'd like to use the default encyclopedia name.
    /// This name will also be recorded in the player's analysis data, when they've view the object for a certain amount of time.
    /// Could be used for: Resources, encounters, buildings, crew members, vessels
    /// </summary>
    public string objectName;
    [HeaderAttribute("Description")]
    /// <summary>
    /// The description is what the player sees on the local display while they are viewing an unknown or new object.
    /// This will entirely override the entry in the Encyclopedia database for this object, if a matching entry is found.
    /// Leave this empty if you'd like to use the default encyclopedia description.
    /// Could be used for: Resources, encounters, buildings, crew members, vessels
    /// </summary>
    public string objectDescription;

    [HeaderAttribute("Highlight Effects")]
    /// <summary>
    /// Enables a highlight effect on a selected object
    /// </summary>
    public bool highlightOnHover;

    [UnityEngine.HideInInspector]
    public bool lockObjectHighlight;

    [UnityEngine.HideInInspector]
    public bool objectiveObjectHighlight;

    [SerializeField]
    bool lit;

    [HideInInspector]
    public float TimeInDarkness;

    [UnityEngine.HideInInspector]
    public bool Lit
    {
        get
        {
            return lit;
        }

        set
        {
            // The lit branch runs on every assignment of true, even when already lit, so each such
            // set resets TimeInDarkness, reissues the tag removal and keeps isDiscovered true.
            // Setting false never clears isDiscovered.
            if (value == true)
            {
                TimeInDarkness = 0f;

                // Subclasses can return false from HideResourceTagOnLit to keep this tag after the
                // object is lit.
                if (HideResourceTagOnLit)
                {
                    RemoveObjectStatusTag(1.ToString());
                }

                isDiscovered = true;
            }

            // Compared against the current state before assigning, so onLit and OnLit fire only on
            // an actual change, and both fire with the new value.
            if (Lit != value)
            {
                lit = value;
                // The serialized Unity event fires before the C# event, so inspector listeners run
                // first.
                onLit?.Invoke(value);
                OnLit?.Invoke(this, value);
            }

        }
    }

    public bool hasAreaOfEffect;
    public GameObject objectAreaOfEffect;

    public bool hasSnappedBuilding;
    public SnapPoint[] snapPointsObjects;
    public SnapPoint.SavableData[] snapPoints;

    public int threatValue = 1;

    public UnityEvent OnClick;
    public UnityEvent OnDeselect;
    public UnityEvent OnHoverEnter;
    public UnityEvent OnHoverExit;
    public SYLALIAUnityEvent<bool> onLit;

    public virtual bool HideResourceTagOnLit { get { return true; } }

    internal virtual void Awake()
    {
        // Forces a serialized true back to false at startup, which raises both lit events once. A
        // serialized false raises nothing.
        Lit = false;
        SubscribeTagFunctions();
    }

    public virtual void SubscribeTagFunctions()
    {
        // Without a scene reference controller no tag handlers are attached, so AddStatusTag,
        // RemoveObjectStatusTag and RemoveAllStatusTags do nothing for this object.
        if (SceneReferenceController.SR == null )
        {
            return;
        }

        OnAddObjectStatusTag += SceneReferenceController.SR.statusTagController.RequestTag;
        OnRemoveObjectStatusTag += SceneReferenceController.SR.statusTagController.RemoveTagProcess;
        OnRemoveAllObjectStatusTags += SceneReferenceController.SR.statusTagController.RemoveAllTagsProcess;
    }

    public virtual void UnsubscribeTagFunctions()
    {
        // Expects SceneReferenceController.SR and its statusTagController to be set when called.
        OnAddObjectStatusTag -= SceneReferenceController.SR.statusTagController.RequestTag;
        OnRemoveObjectStatusTag -= SceneReferenceController.SR.statusTagController.RemoveTagProcess;
        OnRemoveAllObjectStatusTags -= SceneReferenceController.SR.statusTagController.RemoveAllTagsProcess;
    }

    public virtual string GetName()
    {
        return objectName;
    }

    public virtual string GetDescription()
    {
        return objectDescription;
    }

    public virtual void OnDestroy()
    {
        // Frees every saved snap point so other placements can use them once this object is gone.
        // A null array is skipped, and snapPointsObjects is not touched.
        if (snapPoints != null)
        {
            for (int i = 0; i < snapPoints.Length; i++)
            {
                snapPoints[i].Occupied = false;
            }
        }
    }

    public virtual void Select() 
    {
        OnClick?.Invoke();
    }

    public virtual void Deselect() 
    {
        OnDeselect?.Invoke();
    }

    public virtual void HoverEnter()
    {
        OnHoverEnter?.Invoke();
    }

    public virtual void HoverExit()
    {
        OnHoverExit?.Invoke();
    }

    public void AddStatusTag(TagType tagType, string ID, int tagPriority, SubTagTypes objectStatusTags, GameObject objectToTag, Vector3 objectToTagPosition, int associatedMessagetype = -1, string associatedEventUID = "-1", bool isSnappedToScreen = false)
    {
        // This overload uses the status type as the icon as well.
        OnAddObjectStatusTag?.Invoke(this, CreateNewTagInformation(tagType, ID, tagPriority, objectStatusTags, objectStatusTags, objectToTag, objectToTagPosition, associatedMessagetype, associatedEventUID, isSnappedToScreen));
    }

    public void AddStatusTag(TagType tagType, string ID, int tagPriority, SubTagTypes objectStatusTags, SubTagTypes icon, GameObject objectToTag, Vector3 objectToTagPosition, int associatedMessagetype = -1, string associatedEventUID = "-1", bool isSnappedToScreen = false)
    {
        OnAddObjectStatusTag?.Invoke(this, CreateNewTagInformation(tagType, ID, tagPriority, objectStatusTags, icon, objectToTag, objectToTagPosition, associatedMessagetype, associatedEventUID, isSnappedToScreen));
    }

    public void RemoveObjectStatusTag(string tagID)
    {
        OnRemoveObjectStatusTag?.Invoke(this, tagID);
    }
    public void RemoveAllStatusTags()
    {
        // The object is passed as both sender and argument, so handlers can read it from either.
        OnRemoveAllObjectStatusTags?.Invoke(this, this);
    }

    /// <summary>
    /// Unset message and event references default to -1 and "-1", matching the defaults of
    /// AddStatusTag.
    /// </summary>
    public TagInformation CreateNewTagInformation(TagType tagType, string ID, int tagPriority, SubTagTypes objectStatusTags, SubTagTypes icon, GameObject objectToTag, Vector3 objectPosition, int messageTypeRef = -1, string eventRef = "-1", bool isSnappedToScreen = false)
    {
        TagInformation tag = new();
        tag.isSnappedToScreen = isSnappedToScreen;
        tag.tagType = tagType;
        tag.ID = ID;
        tag.tagStatus = objectStatusTags;
        tag.icon = icon;
        tag.tagPriority = tagPriority;
        tag.objectToTag = objectToTag;
        tag.objectPosition = objectPosition;
        tag.messsageObjectRef = messageTypeRef;
        tag.eventRef = eventRef;

        return tag;
    }
}
