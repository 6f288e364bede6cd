/*
 * Counts down temporary buildings each frame and destroys them once their timer runs out. Each
 * building can have a status tag whose fill image shows the time left. Buildings are added through
 * AddTimedBuilding, and tags are paired through SetStatusTag. The per-frame update advances
 * timers, destroys expired buildings, and then refreshes the fill of the tags that remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TemporaryBuildingsManager : MonoBehaviour
{
    public List<BuildingModule> timedBuildingModules;

    /// <summary>
    /// Maps each timed building to its tag. A building can sit in the list without a tag.
    /// </summary>
    public Dictionary<BuildingModule, ObjectTag> timedStatusTags = new Dictionary<BuildingModule, ObjectTag>();

    /// <summary>
    /// A null module is ignored. Setting a tag for a module that already has one replaces the old
    /// tag.
    /// </summary>
    public void SetStatusTag(BuildingModule buildingModule, ObjectTag tag)
    {
        if (buildingModule == null)
        {
            return;
        }

        if (timedStatusTags.ContainsKey(buildingModule))
        {
            timedStatusTags[buildingModule] = tag;
        }
        else
        {
            timedStatusTags.Add(buildingModule, tag);
        }
    }

    public void AddTimedBuilding(BuildingModule buildingModule)
    {
        timedBuildingModules.Add(buildingModule);
    }

    /// <summary>
    /// Does nothing unless the module is in the timed list. The module's tag entry is removed only
    /// in that case.
    /// </summary>
    public void RemoveBuildingAndStatusTagFromLists(BuildingModule buildingModule)
    {
        if (buildingModule == null)
        { return; }

        if (!timedBuildingModules.Contains(buildingModule))
        { return; }

        var buildingIndex = timedBuildingModules.IndexOf(buildingModule);

        timedBuildingModules.RemoveAt(buildingIndex);

        if (timedStatusTags.ContainsKey(buildingModule))
        {
            timedStatusTags.Remove(buildingModule);
        }
    }

    /// <summary>
    /// Returns the one-based list position of the last module whose GameObject has this instance
    /// ID, so index 2 gives 3. If no module matches, the result is also 1.
    /// </summary>
    public int GetBuildingNumber(int gameObjectInstanceID)
    {
        int result = 0;

        for (int i = 0; i < timedBuildingModules.Count; i++)
        {
            if (gameObjectInstanceID == timedBuildingModules[i].gameObject.GetInstanceID())
            {
                result = i;
            }
        }

        return result + 1;
    }

    private void Update()
    {
        UpdateTimeUntilDestroyed();
    }

    private void UpdateTimeUntilDestroyed()
    {
        // Walks backward so that RemoveAt does not shift entries that are still to be visited.
        for (int i = timedBuildingModules.Count - 1; i >= 0; i--)
        {
            timedBuildingModules[i].timedBuildingModule.currentTime += Time.deltaTime;

            if (timedBuildingModules[i].timedBuildingModule.currentTime >= timedBuildingModules[i].timedBuildingModule.timeToDestroy)
            {
                var buildingModule = timedBuildingModules[i];

                // Removed from the timed list before destruction, so later frames never advance
                // its timer again.
                timedBuildingModules.RemoveAt(i);

                buildingModule.RemoveAllStatusTags();

                SceneReferenceController.SR.buildingManager.DestroyBuilding(buildingModule, false);
            }
        }

        UpdateTimedTags();
    }

    private void UpdateTimedTags()
    {
        for (int i = 0; i < timedBuildingModules.Count; i++)
        {
            // Fill runs from 1 down to 0 as time passes. For example, 15 seconds of a 60-second
            // timer gives 1 - 0.25 = 0.75.
            var fillAmount = 1 - (timedBuildingModules[i].timedBuildingModule.currentTime / timedBuildingModules[i].timedBuildingModule.timeToDestroy);
            // Fill is set only while the tag count is greater than the index, and only for
            // buildings that have a tag entry.
            if (timedStatusTags.Count > i)
            {
                try
                {
                    if (timedStatusTags.ContainsKey(timedBuildingModules[i]))
                    {
                        timedStatusTags[timedBuildingModules[i]].fillImage.fillAmount = fillAmount;

                    }

                }
                catch (Exception)
                {

                }
            }
        }
    }
}
