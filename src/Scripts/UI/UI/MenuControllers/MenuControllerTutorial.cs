/*
 * Highlights tutorial UI by swapping each target Image or Text between a default and a highlight
 * material. Start turns each TutorialTask's building types, common buttons and tech tree items
 * into concrete Image references and appends them to that task's highlightImages.
 * SetActiveTaskTutorial then switches a task's highlights on or off as its event subtask starts or
 * ends, and currentTasks tracks which tasks are still lit. Update passes unscaled time to shaders
 * each frame as the global UnscaledTime value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class MenuControllerTutorial : MonoBehaviour
{
    /// <summary>
    /// TutorialTask reads both materials through SceneReferenceController, so this must be the
    /// instance registered there.
    /// </summary>
    public Material defaultMaterial;
    public Material highlightMaterial;

    [Header("Common Buttons")]
    public Image buildingMenu;              // background
    public Image tunnelIcon;                // Icon
    public Image powerlineIcon;             // Icon
    public Image techTreeButton;            // Icon
    public Image crewPriorityButton;        // Icon

    [Header("Building Categories")]
    public Image resourcesCategory;
    public Image powerCategory;
    public Image lifeSupportCategory;
    public Image populationCategory;
    public Image explorationCategory;
    public Image researchCategory;
    public Image geneticsCategory;
    public Image infrastructureCategory;

    [Header("Tech Tree Categories")]
    public Image techResourcesCategory;
    public Image techPowerCategory;
    public Image techLifeSupportCategory;
    public Image techPopulationCategory;
    public Image techExplorationCategory;
    public Image techResearchCategory;

    public Image tutorialButtonImage;

    [Tooltip("A list of TutorialTasks. Each object has a reference to the event subtask in which you want UI highlights to appear. Set up the highlights in the TutorialTask")]
    public List<TutorialTask> tutorialTasks = new List<TutorialTask>();
    /// <summary>
    /// Tasks added by SetActiveTaskTutorial and not yet removed; Add does no duplicate check, so
    /// activating the same task twice lists it twice.
    /// </summary>
    public List<TutorialTask> currentTasks = new List<TutorialTask>();


    // Start is called before the first frame update
    void Start()
    {
        // Relies on the menu generator having filled its building selection list before this Start
        // runs; an empty list yields no building highlights.
        for (int i = 0; i < tutorialTasks.Count; i++)
        {
            // buildings
            if (tutorialTasks[i].buildings != null)
            {
                for (int i2 = 0; i2 < tutorialTasks[i].buildings.Length; i2++)
                {
                    List<BuildingSelectionBehaviour> buildingSelectionBehaviours = SceneReferenceController.SR.menuController.menuGenerator.generatedBuildingSelectionBehaviourList;

                    for (int i3 = 0; i3 < buildingSelectionBehaviours.Count; i3++)
                    {
                        // Every selection behaviour with the matching building type adds its
                        // highlight image, so one type can add several images.
                        if (buildingSelectionBehaviours[i3].buildingType == tutorialTasks[i].buildings[i2])
                        {
                            tutorialTasks[i].highlightImages.Add(buildingSelectionBehaviours[i3].tutorialHighlightImage);
                        }
                    }
                }
            }
            // commonButtons
            if (tutorialTasks[i].commonButtons != null)
            {
                for (int i2 = 0; i2 < tutorialTasks[i].commonButtons.Length; i2++)
                {
                    // Each enum value maps to one serialized Image; unlisted values fall to
                    // default and add nothing, and an unassigned field is added as null and later
                    // pruned by OnActivate or OnDeactivate.
                    switch (tutorialTasks[i].commonButtons[i2])
                    {
                        case CommonButton.Building: tutorialTasks[i].highlightImages.Add(buildingMenu); break;
                        case CommonButton.Tunnel: tutorialTasks[i].highlightImages.Add(tunnelIcon); break;
                        case CommonButton.Power: tutorialTasks[i].highlightImages.Add(powerlineIcon); break;
                        case CommonButton.Tech: tutorialTasks[i].highlightImages.Add(techTreeButton); break;

                        case CommonButton.ResourceCat: tutorialTasks[i].highlightImages.Add(resourcesCategory); break;
                        case CommonButton.PowerCat: tutorialTasks[i].highlightImages.Add(powerCategory); break;
                        case CommonButton.LifeCat: tutorialTasks[i].highlightImages.Add(lifeSupportCategory); break;
                        case CommonButton.PopCat: tutorialTasks[i].highlightImages.Add(populationCategory); break;
                        case CommonButton.ExpCat: tutorialTasks[i].highlightImages.Add(explorationCategory); break;
                        case CommonButton.ResearchCat: tutorialTasks[i].highlightImages.Add(researchCategory); break;
                        case CommonButton.GeneCat: tutorialTasks[i].highlightImages.Add(geneticsCategory); break;
                        case CommonButton.InfraCat: tutorialTasks[i].highlightImages.Add(infrastructureCategory); break;

                        case CommonButton.TechResourceCat: tutorialTasks[i].highlightImages.Add(techResourcesCategory); break;
                        case CommonButton.TechPowerCat: tutorialTasks[i].highlightImages.Add(techPowerCategory); break;
                        case CommonButton.TechLifeCat: tutorialTasks[i].highlightImages.Add(techLifeSupportCategory); break;
                        case CommonButton.TechPopCat: tutorialTasks[i].highlightImages.Add(techPopulationCategory); break;
                        case CommonButton.TechExpCat: tutorialTasks[i].highlightImages.Add(techExplorationCategory); break;
                        case CommonButton.TechResearchCat: tutorialTasks[i].highlightImages.Add(techResearchCategory); break;

                        case CommonButton.CrewPriority: tutorialTasks[i].highlightImages.Add(crewPriorityButton); break;

                        default: break;
                    }
                }
            }
        }
        SetupTechTreeHighlights();
    }


    /// <summary>
    /// Matches each task's tech tree items by itemID against all tech tree UI objects and appends
    /// their highlight images; a second call appends the same images again.
    /// </summary>
    public void SetupTechTreeHighlights()
    {
        for (int i = 0; i < tutorialTasks.Count; i++)
        {
            if (tutorialTasks[i].techTreeItems != null)
            {
                for (int j = 0; j < tutorialTasks[i].techTreeItems.Length; j++)
                {
                  List<TechTreeUIObject> techTreeButtons = SceneReferenceController.SR.menuController.menuControllerTechTree.allTechTreeUIObjects;
                    for (int k = 0; k < techTreeButtons.Count; k++)
                    {
                        if (techTreeButtons[k].itemID == tutorialTasks[i].techTreeItems[j].itemID)
                        {
                            tutorialTasks[i].highlightImages.Add(techTreeButtons[k].tutorialHighlightImage);
                            // A task that is already active is re-activated right away, so the
                            // image just added gets the highlight material too.
                            if (tutorialTasks[i].isActive)
                            {
                                tutorialTasks[i].OnActivate();
                            }
                        }
                    }
                }
            }
        }
    }

    public void ToggleTutorialButtonHighLight(bool toggle)
    {
        tutorialButtonImage.material = toggle ? highlightMaterial : defaultMaterial;
    }

    /// <summary>
    /// Does nothing when introduction objectives are off or no task has the given event's uniqueId.
    /// </summary>
    public void SetActiveTaskTutorial(EventTaskBase eventTaskBase, bool activate)
    {
        // If the tutorial setting is not activated, return.
        if (!Game.current.scenarioSettings.isIntroductionObjectivesActive)
            return;

        // Only the first task with a matching uniqueId is used.
        TutorialTask task = tutorialTasks.FirstOrDefault(x => x.eventTaskBase.uniqueId == eventTaskBase.uniqueId);
        if (task == null) return;

        if (activate)
        {
            task.OnActivate();
            currentTasks.Add(task);
        }
        else
        {
            task.OnDeactivate();
            currentTasks.Remove(task);

            // Deactivating a task resets all of its images, including any it shares with other
            // tasks; re-activating the remaining tasks restores those. For example, if tasks A and
            // B both highlight buildingMenu, ending A turns it default and this loop turns it back
            // on for B.
            for (int i = 0; i < currentTasks.Count; i++)
            {
                currentTasks[i].OnActivate();
            }
        }
    }

    void Update()
    {
        Shader.SetGlobalFloat("UnscaledTime", Time.unscaledTime);
    }
}


/// <summary>
/// Inspector setup for one tutorial step, plus the highlight lists and active flag it keeps at
/// runtime.
/// </summary>
[Serializable]
public class TutorialTask
{
    public EventTaskBase eventTaskBase;
    public List<Image> highlightImages;
    public List<Text> highlightTexts;
    public CommonButton[] commonButtons;
    public BuildingTypesEnum[] buildings;
    public TechTreeItem[] techTreeItems;
    [HideInInspector] public bool isActive;

    public void OnActivate()
    {
        isActive = true;

        // Unity's overloaded == treats destroyed objects as null, so UI that has been destroyed is
        // pruned from the list here.
        for (int i = highlightImages.Count - 1; i >= 0; i--) // backwards to allow for removal
        {
            if (highlightImages[i] != null)
            {
                highlightImages[i].material = SceneReferenceController.SR.menuController.menuControllerTutorial.highlightMaterial;
            }
            else
            {
                highlightImages.RemoveAt(i);
            }
        }

        for (int i = highlightTexts.Count - 1; i >= 0; i--) // backwards to allow for removal
        {
            if (highlightTexts[i] != null)
            {
                highlightTexts[i].material = SceneReferenceController.SR.menuController.menuControllerTutorial.highlightMaterial;
            }
            else
            {
                highlightTexts.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Mirror of OnActivate: puts the default material back and prunes null or destroyed entries in
    /// the same way.
    /// </summary>
    public void OnDeactivate()
    {
        isActive = false;

        for (int i = highlightImages.Count - 1; i >= 0; i--)
        {
            if (highlightImages[i] != null)
            {
                highlightImages[i].material = SceneReferenceController.SR.menuController.menuControllerTutorial.defaultMaterial;
            }
            else
            {
                highlightImages.RemoveAt(i);
            }
        }

        for (int i = highlightTexts.Count - 1; i >= 0; i--)
        {
            if (highlightTexts[i] != null)
            {
                highlightTexts[i].material = SceneReferenceController.SR.menuController.menuControllerTutorial.defaultMaterial;
            }
            else
            {
                highlightTexts.RemoveAt(i);
            }
        }
    }
}
