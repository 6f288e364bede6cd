/*
 * Gathers the status tags attached to one followed object, together with the UI tag that displays
 * them. ReturnHighestTag picks the TagInformation to display by priority, and GetSaveData
 * snapshots every entry for saving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TagGroup
{
    public UITag uiTag;
    public string followObjectName;
    public GameObject followObject;
    public List<TagInformation> statusTagList = new List<TagInformation>();
    public bool onScreen = true;

    private TagInformation defaultTagInformation = new TagInformation();

    /// <summary>
    /// Returns the first entry with the greatest tagPriority, because only a strictly greater value
    /// replaces the current pick; priorities 2, 5, 5 return index 1. An empty list returns the same
    /// default instance on every call.
    /// </summary>
    public TagInformation ReturnHighestTag()
    {
        if (statusTagList.Count < 1)
        {
            return defaultTagInformation;
        }

        TagInformation tempInformation = statusTagList[0];

        for (int i = 0; i < statusTagList.Count; i++)
        {
            if (i == 0)
            {
                tempInformation = statusTagList[i];
            }
            else if (statusTagList[i].tagPriority > tempInformation.tagPriority)
            {
                tempInformation = statusTagList[i];
            }
        }

        return tempInformation;
    }

    public List<TagInformation.TagData> GetSaveData(string ID)
    {
        // Every snapshot receives the same ID as its objectToTagID.
        List<TagInformation.TagData> saveData = new List<TagInformation.TagData>(statusTagList.Count);

        for (int i = 0; i < statusTagList.Count; i++)
        {
            saveData.Add(statusTagList[i].GetTagData(ID));
        }

        return saveData;
    }
}
