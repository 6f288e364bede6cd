/*
 * Keeps one TagGroup per (object, TagType) pair in tagDictionary and drives the on-screen UI tag
 * that follows each tagged object. Initialise hooks CollectionChanged handlers on the sonar
 * tower's scanned lists and on the tracked habitat list. Each handler removes the ID "1" tag for
 * items that left a list and requests a preset ID "1" tag for items that arrived. RequestTag
 * either appends a TagInformation to an existing group and refreshes its icon, or creates the
 * group and its UI tag through menuControllerStatusTags. Removal drops one entry by ID and
 * destroys the UI tag once the group is empty; SaveData and LoadData write each group keyed by the
 * followed object's unique ID and replay it through RequestTag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Collections.Specialized;
using System;
using System.Linq;
using Assets.SimpleLocalization;

public class StatusTagController : MonoBehaviour, IInitialise, ISaveable
{
    private SonarTowerManager sonarTowerManager;
    /// <summary>
    /// Read from SceneReferenceController in Initialise, and set again in LoadData because
    /// CrewNewTagGameObject needs it to build UI tags while loading.
    /// </summary>
    private MenuControllerStatusTags menuControllerStatusTags;

    /// <summary>
    /// Tuple equality compares both components, so one object can hold separate groups for
    /// different TagTypes, each with its own UI tag.
    /// </summary>
    public Dictionary<Tuple<object, TagType>, TagGroup> tagDictionary = new Dictionary<Tuple<object, TagType>, TagGroup>();

    public void Initialise(bool isLoaded)
    {
        sonarTowerManager = SceneReferenceController.SR.sonarTowerManager;
        menuControllerStatusTags = SceneReferenceController.SR.menuController.menuControllerStatusTags;

        //Add event listener for new info on canvas
        sonarTowerManager.scannedResources.CollectionChanged += CheckResourceStatusTags;

        sonarTowerManager.scannedPointsOfInterest.CollectionChanged += CheckPOIScannedObjectStatusTags;

        sonarTowerManager.scannedHabitats.CollectionChanged += CheckHabitatStatusTags;

        sonarTowerManager.scannedTumors.CollectionChanged += CheckTumorStatusTags;

        // Both scannedHabitats and trackedHabitats feed the same handler with the same (habitat,
        // Habitat) key and ID "1", so an item added by the second list finds the tag already
        // present and is skipped, and removal from either list removes the shared tag.
        SceneReferenceController.SR.wildlifeAcquisitionManager.trackedHabitats.CollectionChanged += CheckHabitatStatusTags;

    }

    public void RequestTag(object objectToTag, TagInformation tagInfo)
    {


        // A null object is rejected before any key is built, so no stored key ever has a null
        // object.
        if (objectToTag == null)
        {
            Debug.LogError("Object to Tag is null of TagInformation: " + tagInfo.ToString());
            return;
        }

        Tuple<object, TagType> objectTagPair = new Tuple<object, TagType>(objectToTag, tagInfo.tagType);

        //Check if a tag exists for the current object
        if (tagDictionary.ContainsKey(objectTagPair))
        {
            TagGroup tagGroup = (TagGroup)tagDictionary[objectTagPair];
            //Check if there is already a tag group with the given ID
            bool tagGroupExists = false;

            // IDs are unique within a group: a request whose ID is already listed only refreshes
            // the icon and does not replace the stored entry, so two requests for the same habitat
            // with ID "1" leave one entry.
            for (int i = 0; i < tagGroup.statusTagList.Count; i++)
            {
                if (tagGroup.statusTagList[i].ID == tagInfo.ID)
                {
                    tagGroupExists = true;
                    UpdateTagGroupSprite(tagGroup);
                }
            }

            //If there isn't one create a new TagGroup
            if (!tagGroupExists)
            {
                // A new ID under an existing key joins the same group and shares its single UI
                // tag; the icon then reflects whichever entry ReturnHighestTag picks.
                tagGroup.statusTagList.Add(tagInfo);

                // ObjectTag UI tags keep their own list of IDs alongside statusTagList;
                // RemoveObjectiveTagProcess takes the ID out again on removal.
                if (tagGroup.uiTag is ObjectTag)
                {
                    (tagGroup.uiTag as ObjectTag).associatedEventUID.Add(tagInfo.ID);
                }

                tagDictionary[objectTagPair] = tagGroup;
                UpdateTagGroupSprite(tagGroup);
            }
        }
        //If there isn't we need to create a new status tag
        else
        {
            CreateNewTagGroup(objectToTag, tagInfo);
        }
    }

    //Update the icon to match the highest priority tag
    public void UpdateTagGroupSprite(TagGroup tagGroup)
    {
        //Need to update all UITags here
        if (tagGroup.uiTag.GetComponent<ObjectTag>() != null)
        {
            // The sprite is chosen by casting the highest entry's tagStatus enum to an int index,
            // so objectStatusTagSprites must list sprites in the same order as SubTagTypes.
            tagGroup.uiTag.GetComponent<ObjectTag>().objectTagImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[((int)tagGroup.ReturnHighestTag().tagStatus)];
        }

        if (tagGroup.uiTag.GetComponent<BuildingStatusTag>() != null)
        {
            // Building tags are refreshed by re-running OnCreation with the highest entry instead
            // of swapping a sprite.
            tagGroup.uiTag.GetComponent<BuildingStatusTag>().OnCreation(tagGroup.ReturnHighestTag());
        }
    }

    public void CreateNewTagGroup(object objectToTag, TagInformation tagInfo)
    {
        // The key uses the objectToTag argument, while followObject and its name come from
        // tagInfo.objectToTag; the scan handlers pass the component as the key and its gameObject
        // as the object to follow.
        Tuple<object, TagType> objectTagPair = new Tuple<object, TagType>(objectToTag, tagInfo.tagType);
        TagGroup newTagGroup = new TagGroup();
        //Initialise new TagGroup
        newTagGroup.followObjectName = tagInfo.objectToTag.name;
        newTagGroup.followObject = tagInfo.objectToTag;

        //Add the tagInformation to the TagGroup
        newTagGroup.statusTagList.Add(tagInfo);

        //Add the new TagGroup to the dictionary
        tagDictionary.Add(objectTagPair, newTagGroup);

        // The group is already in the dictionary before its UI tag exists; Dictionary.Add throws
        // on an existing key, so callers must check ContainsKey first as RequestTag does.
        CrewNewTagGameObject(tagInfo, newTagGroup);
        //Initialise tag status here then tell the ui tag to initialise the correct tag
    }

    public void CrewNewTagGameObject(TagInformation tagInformation, TagGroup newTagGroup)
    {
        //Determine what tags we need to create here
        switch (tagInformation.tagType)
        {
            // None still gets an object tag so the group has a UI, but its uiTag.tagType is left
            // as the factory set it and an error is logged.
            case (TagType.None):
                //Create random uiTag with warning
                newTagGroup.uiTag = menuControllerStatusTags.CreateObjectTag(tagInformation);
                Debug.LogError("Tag with no type: " + tagInformation.tagStatus.ToString());
                break;

            case (TagType.Building):
                newTagGroup.uiTag = menuControllerStatusTags.CreateBuildingTag(tagInformation);
                newTagGroup.uiTag.tagType = TagType.Building;
                break;

            case (TagType.PointOfInterest):
                newTagGroup.uiTag = menuControllerStatusTags.CreatePointOfInterestTag(tagInformation);
                newTagGroup.uiTag.tagType = TagType.PointOfInterest;
                break;

            case (TagType.Resource):
                newTagGroup.uiTag = menuControllerStatusTags.CreateResourceTag(tagInformation);
                newTagGroup.uiTag.tagType = TagType.Resource;
                break;

            case (TagType.Habitat):
                newTagGroup.uiTag = menuControllerStatusTags.CreateHabitatTag(tagInformation);
                newTagGroup.uiTag.tagType = TagType.Habitat;
                break;
            // Submarine reuses the habitat tag factory and only differs in the tagType recorded on
            // the UI tag.
            case (TagType.Submarine):
                newTagGroup.uiTag = menuControllerStatusTags.CreateHabitatTag(tagInformation);
                newTagGroup.uiTag.tagType = TagType.Submarine;
                break;

            case (TagType.ObjectTag):
                newTagGroup.uiTag = menuControllerStatusTags.CreateObjectTag(tagInformation);
                newTagGroup.uiTag.tagType = TagType.ObjectTag;
                break;

            case (TagType.IncidentTag):
                newTagGroup.uiTag = menuControllerStatusTags.CreateObjectTag(tagInformation);
                newTagGroup.uiTag.tagType = TagType.IncidentTag;
                break;

            case (TagType.Tumor):
                newTagGroup.uiTag = menuControllerStatusTags.CreateObjectTag(tagInformation);
                newTagGroup.uiTag.tagType = TagType.Tumor;
                break;
            // Biome and any unlisted type create no UI tag, so the group's uiTag stays unassigned.
            case (TagType.Biome):
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Old items are removed before new ones are added, so a Replace event that swaps one resource
    /// for another ends with only the new one tagged; an event carrying neither list, such as a
    /// Reset, changes nothing.
    /// </summary>
    public void CheckResourceStatusTags(object senderTagPair, NotifyCollectionChangedEventArgs args)
    {
        IList oldStuff = args.OldItems;
        IList newStuff = args.NewItems;

        if (oldStuff != null)
        {
            for (int i = 0; i < oldStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(oldStuff[i], TagType.Resource);
                // Removal matches the object and the fixed ID "1" that every scan handler gives
                // its tag, regardless of TagType.
                RemoveTagProcess(newTagPair, "1");
            }
        }

        if (newStuff != null)
        {
            for (int i = 0; i < newStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(newStuff[i], TagType.Resource);
                // An existing group for this pair means the item is already tagged, so a repeated
                // add is ignored.
                if (!tagDictionary.ContainsKey(newTagPair))
                {
                    // The cast throws InvalidCastException if the collection holds anything other
                    // than a Resource.
                    Resource resourceScanned = (Resource)newStuff[i];

                    // A lit resource is tagged only when HideResourceTagOnLit is false; an unlit
                    // one is always tagged.
                    if (!resourceScanned.Lit || !resourceScanned.HideResourceTagOnLit)
                    {
                        TagInformation tagInformation = new TagInformation();
                        //We have this as a preset for any resource since they are pretty much always Raw Material
                        tagInformation.tagType = TagType.Resource;
                        // This ID must match the one passed to RemoveTagProcess above, or leaving
                        // the scan list would not remove the tag.
                        tagInformation.ID = "1";
                        tagInformation.tagPriority = 1f;
                        tagInformation.tagStatus = SubTagTypes.RawMaterial;
                        tagInformation.objectToTag = resourceScanned.gameObject;
                        tagInformation.objectPosition = resourceScanned.transform.position;

                        // Only the Fuel category changes the status; every other category keeps
                        // RawMaterial.
                        if (resourceScanned.resourceCategory == ResourceCategory.Fuel)
                        {
                            tagInformation.tagStatus = SubTagTypes.Fuel;
                        }


                        // The Resource component itself becomes the dictionary key; its gameObject
                        // is what the group follows.
                        RequestTag(newTagPair.Item1, tagInformation);
                    }

                }
            }
        }

    }

    /// <summary>
    /// Same add and remove pattern as resources, but every new point of interest is tagged with
    /// status Unknown and no lit check.
    /// </summary>
    public void CheckPOIScannedObjectStatusTags(object sender, NotifyCollectionChangedEventArgs args)
    {
        IList oldStuff = args.OldItems;
        IList newStuff = args.NewItems;

        if (oldStuff != null)
        {
            for (int i = 0; i < oldStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(oldStuff[i], TagType.PointOfInterest);
                RemoveTagProcess(newTagPair, "1");
            }
        }

        if (newStuff != null)
        {
            for (int i = 0; i < newStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(newStuff[i], TagType.PointOfInterest);
                if (!tagDictionary.ContainsKey(newTagPair))
                {
                    PointOfInterest poiScanned = (PointOfInterest)newStuff[i];

                    TagInformation tagInformation = new TagInformation();
                    tagInformation.tagType = TagType.PointOfInterest;
                    tagInformation.ID = "1";
                    tagInformation.tagPriority = 1f;
                    tagInformation.tagStatus = SubTagTypes.Unknown;
                    tagInformation.objectToTag = poiScanned.gameObject;
                    tagInformation.objectPosition = poiScanned.transform.position;
                    RequestTag(newTagPair.Item1, tagInformation);
                }
            }
        }

    }

    /// <summary>
    /// Biome items are followed through gameObjectReference rather than their own gameObject, and
    /// CrewNewTagGameObject builds no UI tag for the Biome type.
    /// </summary>
    public void CheckBiomeStatusTags(object sender, NotifyCollectionChangedEventArgs args)
    {
        IList oldStuff = args.OldItems;
        IList newStuff = args.NewItems;

        if (oldStuff != null)
        {
            for (int i = 0; i < oldStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(oldStuff[i], TagType.Biome);
                RemoveTagProcess(newTagPair, "1");
            }
        }

        if (newStuff != null)
        {
            for (int i = 0; i < newStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(newStuff[i], TagType.Biome);
                if (!tagDictionary.ContainsKey(newTagPair))
                {
                    Biome biomeScanned = (Biome)newStuff[i];

                    TagInformation tagInformation = new TagInformation();
                    tagInformation.tagType = TagType.Biome;
                    tagInformation.ID = "1";
                    tagInformation.tagPriority = 1f;
                    tagInformation.tagStatus = SubTagTypes.Biome;
                    tagInformation.objectToTag = biomeScanned.gameObjectReference.gameObject;
                    tagInformation.objectPosition = biomeScanned.gameObjectReference.transform.position;
                    RequestTag(newTagPair.Item1, tagInformation);
                }
            }
        }
    }

    public void CheckHabitatStatusTags(object sender, NotifyCollectionChangedEventArgs args)
    {
        IList oldStuff = args.OldItems;
        IList newStuff = args.NewItems;

        if (oldStuff != null)
        {
            for (int i = 0; i < oldStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(oldStuff[i], TagType.Habitat);
                RemoveTagProcess(newTagPair, "1");
            }
        }

        if (newStuff != null)
        {
            for (int i = 0; i < newStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(newStuff[i], TagType.Habitat);
                if (!tagDictionary.ContainsKey(newTagPair))
                {
                    Habitat habitatScanned = (Habitat)newStuff[i];

                    // Lit habitats are never tagged here; there is no per-item override as there
                    // is for resources.
                    if (!habitatScanned.Lit)
                    {
                        TagInformation tagInformation = new TagInformation();
                        tagInformation.tagType = TagType.Habitat;
                        tagInformation.ID = "1";
                        tagInformation.tagPriority = 1f;
                        tagInformation.tagStatus = SubTagTypes.Habitat;
                        tagInformation.objectToTag = habitatScanned.gameObject;
                        tagInformation.objectPosition = habitatScanned.transform.position;
                        tagInformation.primaryText = LocalizationManager.Localize("_Habitat");

                        RequestTag(newTagPair.Item1, tagInformation);
                    }
                }
            }
        }
    }

    public void CheckTumorStatusTags(object sender, NotifyCollectionChangedEventArgs args)
    {
        IList oldStuff = args.OldItems;
        IList newStuff = args.NewItems;

        if (oldStuff != null)
        {
            for (int i = 0; i < oldStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(oldStuff[i], TagType.Tumor);
                RemoveTagProcess(newTagPair, "1");
            }
        }

        if (newStuff != null)
        {
            for (int i = 0; i < newStuff.Count; i++)
            {
                Tuple<object, TagType> newTagPair = new Tuple<object, TagType>(newStuff[i], TagType.Tumor);
                // Tumors are tagged on every add whose key is not yet present, with no lit check.
                if (!tagDictionary.ContainsKey(newTagPair))
                {
                    AnomalyTumor anomalyTumor = (AnomalyTumor)newStuff[i];

                    TagInformation tagInformation = new TagInformation();
                    tagInformation.tagType = TagType.Tumor;
                    tagInformation.ID = "1";
                    tagInformation.tagPriority = 1f;
                    tagInformation.tagStatus = SubTagTypes.AnomalyTumor;
                    tagInformation.objectToTag = anomalyTumor.gameObject;
                    tagInformation.objectPosition = anomalyTumor.transform.position;
                    tagInformation.primaryText = LocalizationManager.Localize("_AnomalyTumor");

                    RequestTag(newTagPair.Item1, tagInformation);
                }
            }
        }
    }

    /// <summary>
    /// Scans every entry because matching uses only the object: the TagType in senderTagPair is
    /// ignored, and == on object compares references, not Equals. If several groups of the same
    /// object hold tagID, only the one the enumeration reaches last is removed per call.
    /// </summary>
    public void RemoveTagProcess(Tuple<object, TagType> senderTagPair, string tagID)
    {
        // Placeholder key with a null object; since no stored key has a null object, RemoveTag
        // finds no group for it and does nothing when nothing matched.
        Tuple<object, TagType> tagPairToRemove = new Tuple<object, TagType>(null, TagType.Biome);
        foreach (var item in tagDictionary)
        {
            if (item.Key.Item1 == senderTagPair.Item1)
            {
                if (item.Value.statusTagList.FirstOrDefault(x => x.ID == tagID) != null)
                {
                    tagPairToRemove = item.Key;
                }
            }
        }
        RemoveTag(tagPairToRemove, tagID);
    }

    /// <summary>
    /// Same search as the tuple overload for callers that hold the bare object; a Tuple argument
    /// binds to the tuple overload instead.
    /// </summary>
    public void RemoveTagProcess(object senderTagPair, string tagID)
    {
        Tuple<object, TagType> tagPairToRemove = new Tuple<object, TagType>(null, TagType.Biome);
        foreach (var item in tagDictionary)
        {
            if (item.Key.Item1 == senderTagPair)
            {
                if (item.Value.statusTagList.FirstOrDefault(x => x.ID == tagID) != null)
                {
                    tagPairToRemove = item.Key;
                }
            }
        }
        RemoveTag(tagPairToRemove, tagID);
    }

    // Might not want to pass just tuples, but I'm thinking it will be used more than the other removal method.
    private void RemoveTag(Tuple<object, TagType> sender, string tagID)
    {
        if (tagDictionary.ContainsKey(sender))
        {
            // A missing ID is logged but the method carries on; List.Remove with the resulting
            // null removes nothing.
            TagInformation tagInformation = tagDictionary[sender].statusTagList.FirstOrDefault(x => x.ID == tagID);
            if (tagInformation == null)
            {
                Debug.LogError("Tried to remove tag that doesn't exist: object = " + sender.ToString());
            }
            // A group whose followObject is null is left untouched, entries included.
            if (tagDictionary[sender].followObject == null)
            {
                return;
            }

            //Remove the tag
            tagDictionary[sender].statusTagList.Remove(tagInformation);

            // Only ObjectTag UI tags track IDs, and RemoveObjectiveTagProcess casts with as, so it
            // must only be called for ObjectTag groups.
            if (tagDictionary[sender].uiTag is ObjectTag)
            {
                RemoveObjectiveTagProcess(tagDictionary[sender], tagID);
            }

            UpdateTagGroupSprite(tagDictionary[sender]);
            //Check if no tags exist we can remove the TagGroup
            if (tagDictionary[sender].statusTagList.Count == 0)
            {
                // Once the last entry is gone the UI tag's GameObject is destroyed and the group
                // dropped; a later request for the same pair builds a fresh group.
                Destroy(tagDictionary[sender].uiTag.gameObject);
                tagDictionary.Remove(sender);
            }
        }
    }

    //Removes a ref from an TagGroup's ObjectiveTagData list.
    public void RemoveObjectiveTagProcess(TagGroup tagGroup, string tagID)
    {
        (tagGroup.uiTag as ObjectTag).associatedEventUID.Remove(tagID);
    }

    //For when you need to remove something like a biome tag
    public void RemoveAllTagsProcess(object sender, object clickableObject)
    {
        // Iterates a ToList snapshot because removing from a Dictionary while enumerating it
        // directly throws. Matching uses Equals on the key object and ignores TagType, so every
        // group of that object is destroyed in one call, whatever its entries.
        foreach (var item in tagDictionary.ToList())
        {
            if (item.Key.Item1.Equals(clickableObject))
            {
                Destroy(tagDictionary[item.Key].uiTag.gameObject);
                tagDictionary.Remove(item.Key);
            }
        }
    }

    /// <summary>
    /// Saves important information about the TagGroup(s).
    /// </summary>
    /// Saving the TagGroups only needs to happen for the first/main tag. In other words whichever scripts call
    /// RequestTag. The UITag is generated from these TagGroups on loading.
    /// 
    /// TagGroups with null followObjects should NOT be created. Check that the TagGroup is valid before saving.
    ///
    [Serializable]
    public struct SavableEntityData
    {
        /// <summary>
        /// One inner list per saved TagGroup, one element per entry; LoadData reads the followed
        /// object's ID from the first element.
        /// </summary>
        public List<List<TagInformation.TagData>> tags;
    }

    public object SaveData()
    {
        List<List<TagInformation.TagData>> outputObject = new List<List<TagInformation.TagData>>(0);

        // The habitat lens is switched off before any tag is read, so saving also changes the live
        // lens state.
        if (SceneReferenceController.SR.lensController.habitatLensActive)
        {
            SceneReferenceController.SR.lensController.ToggleHabitatLens(false);
        }


        foreach (KeyValuePair<Tuple<object, TagType>, TagGroup> item in this.tagDictionary)
        {
            if (item.Value.followObject != null)
            {
                // followObject must carry a SavableEntity component; its uniqueId is what LoadData
                // uses to find the object again.
                string objectToTagID = item.Value.followObject.GetComponent<SavableEntity>().uniqueId;

                outputObject.Add(item.Value.GetSaveData(objectToTagID));
            }
            else
            {
                Debug.LogError("Save Error: Tried to save TagGroup with null followObject" + System.Environment.StackTrace);
            }


        }
        return new SavableEntityData
        {
            tags = outputObject
        };
    }

    public void LoadData(object loadData)
    {

        SavableEntityData savableEntityData = (SavableEntityData)loadData;

        menuControllerStatusTags = SceneReferenceController.SR.menuController.menuControllerStatusTags;

        for (int i = 0; i < savableEntityData.tags.Count; i++)
        {
            // Every inner list must have at least one entry, since the first one's objectToTagID
            // decides which object the whole list belongs to; the value "biome" marks a list that
            // is skipped.
            ClickableObject clickableObject;
            //Loads clickable object only for non biome tags
            if (savableEntityData.tags[i][0].objectToTagID != "biome")
            {
                // Resolves the saved uniqueId back to a live object; a null result skips the whole
                // list.
                clickableObject = SceneReferenceController.SR.prefabManager.GetUniqueClickableObject(savableEntityData.tags[i][0].objectToTagID);
            }
            //OLD BIOME TAGS ARE LOADED/CLEANED HERE
            else
            {
                Debug.LogError("Load Error: Tried to load (old) biome tag, this tag creation has been skipped." + System.Environment.StackTrace);
                continue;
            }

            

            if (clickableObject == null)
            {
                Debug.LogError("Tried to create tag with null clickable object");
                continue;
            }
            // Each entry goes back through RequestTag: the first creates the group and its UI tag,
            // later ones with the same tagType join it, and one whose ID is already present is
            // dropped.
            for (int j = 0; j < savableEntityData.tags[i].Count; j++)
            {
                TagInformation tagInformation = new TagInformation();
                tagInformation.ID = savableEntityData.tags[i][j].ID;
                tagInformation.isSnappedToScreen = savableEntityData.tags[i][j].isSnappedToScreen;
                tagInformation.tagType = savableEntityData.tags[i][j].tagType;
                tagInformation.tagPriority = savableEntityData.tags[i][j].tagPriority;
                tagInformation.tagStatus = savableEntityData.tags[i][j].objectStatus;
                tagInformation.objectToTag = clickableObject.gameObject;
                tagInformation.objectPosition = (Vector3)savableEntityData.tags[i][j].objectPosition;
                tagInformation.primaryText = savableEntityData.tags[i][j].primaryText;
                tagInformation.messsageObjectRef = savableEntityData.tags[i][j].messsageObjectRef;
                tagInformation.eventRef = savableEntityData.tags[i][j].eventRef;
                tagInformation.icon = savableEntityData.tags[i][j].iconOverride;

                // The key object here is the ClickableObject, so a scan handler's later
                // ContainsKey check only finds this group if its scanned item equals that object.
                Tuple<object, TagType> objectTagPair = new Tuple<object, TagType>(clickableObject, tagInformation.tagType);
                RequestTag(objectTagPair.Item1, tagInformation);
            }
        }
    }
}
