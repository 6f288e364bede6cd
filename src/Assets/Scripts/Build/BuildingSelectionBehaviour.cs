/*
 * Drives one button of the build menu. A click runs SetSpawnBuilding, which checks the tech tree
 * and compares the building's cost list with current resources. For trench extractors it also
 * applies a one-only limit. It then asks the scene's object placement to spawn the building, or it
 * shows an alert. Buttons without objectToSpawn are checked and spawned by buildingType, and
 * buttons with a prefab by that prefab. Hovering toggles a highlight and the cost or information
 * panel, the other methods switch the locked, trench and tutorial overlays, and pointer enter and
 * exit are forwarded to two events.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using BTBUnityEvents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingSelectionBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Building Name")] public string buildingSelectionName;
    [Header("Building Name Text Object")] public Text buildingSelectionNameText;
    [Header("Tutorial Highlight Image")] public Image tutorialHighlightImage;
    public Image buildingImage;
    public LocalizedText localizedText;
    [HideInInspector] public MenuController menuhandler;
    public BuildingTypesEnum buildingType;
    /// <summary>
    /// When null the button is type-driven and spawns by buildingType; when set, unlocking and
    /// spawning use this prefab, while the cost still comes from buildingType.
    /// </summary>
    public GameObject objectToSpawn;
    public MenuControllerBuilding menuControllerBuilding;
    
    [Header("Building Highlight Objects")] public GameObject buildingHighlightImageBackground;

    [Header("Locked / Unlock")] public Image lockedOverlayImage;
    /// <summary>
    /// Overwritten from the building manager on every click and every CheckBuildingResources call,
    /// so an inspector value is replaced before it is read.
    /// </summary>
    public List<ResourceCapacity> requiredBuildingResources = new(0);

    public BuildingSelectionUIState buildingSelectionUIState;

    public Image trenchOverlayImage;
    
    /// <summary>
    /// Raised by OnPointerEnter and OnPointerExit; the null-conditional call means an unassigned
    /// event does nothing.
    /// </summary>
    public BTBUnityEvent<PointerEventData> PointerEnter; 
    public BTBUnityEvent<PointerEventData> PointerExit; 

    public void SetSpawnBuilding()
    {
        if (objectToSpawn == null)
        {
            if (SceneReferenceController.SR.techTreeController.isBuildingUnlocked(buildingType))
            {
                // The cost list is fetched fresh on each click, so the affordability result
                // reflects resources at that moment.
                requiredBuildingResources =
                    SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingType);
                bool result = SceneReferenceController.SR.resourceController.HasRequiredResources(requiredBuildingResources);

                if (buildingType == BuildingTypesEnum.TrenchExtractor)
                {
                    // A null anywhere in the point-of-interest lookup is caught, shown as an alert
                    // and rethrown as a new NullReferenceException with the old stack trace
                    // appended, so the spawn below is not reached.
                    try
                    {
                        // Only the first lit trench point of interest is checked. If it already
                        // holds a snapped building, placement stops with the one-only alert; if no
                        // trench is lit, the limit is skipped.
                        if (SceneReferenceController.SR.pointOfInterestController.GetAllLitPointsOfInterest().Where(x => x.pointOfInterestType == PointOfInterestTypes.Trench).Any())
                        {
                            if (SceneReferenceController.SR.pointOfInterestController.GetAllLitPointsOfInterest().Where(x => x.pointOfInterestType == PointOfInterestTypes.Trench).FirstOrDefault().hasSnappedBuilding)
                            {
                                //alert that player can only have one of this type of extractor
                                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("You can only have one of this building type.", OutcomePanels.Invalid);
                                return;
                            }
                        }
                    }
                    catch (System.NullReferenceException nre)
                    {
                        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("No Point of Interest for Trench.", OutcomePanels.Invalid);
                        throw new System.NullReferenceException("No Point of interests for the trench extractor, therefore it's null" + nre.StackTrace);
                    }
                }

                // The trench limit is checked before this, so an extractor that is already placed
                // is refused even when resources suffice.
                if (result)
                {
                    SceneReferenceController.SR.objectPlacement.SpawnGameObject(buildingType);
                    SceneReferenceController.SR.gameAudioController.buildingSelectMenuAudio.Play();
                }
                else
                {
                    // Not affording the building hides this whole button object and shows the
                    // locked overlay; ActivateUnLocked reverses both.
                    ActivateLocked();
                }
            }
            else
            {
                string alertMessage = LocalizationManager.Localize("_LockedItemText");
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(alertMessage, OutcomePanels.Invalid);
            }
        }
        else //standard button
        {
            if (SceneReferenceController.SR.techTreeController.isBuildingUnlocked(objectToSpawn))
            {
                requiredBuildingResources =
                    SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingType);
                bool result = SceneReferenceController.SR.resourceController.HasRequiredResources(requiredBuildingResources);

                if (result)
                {
                    if(buildingType == BuildingTypesEnum.PowerLine)
                    {
                        // The power lens is switched on before a power line is spawned, so the
                        // grid is visible while placing it.
                        SceneReferenceController.SR.menuController.menuControllerLenses.TogglePowerLens(true);
                    }
                    
                    SceneReferenceController.SR.objectPlacement.SpawnGameObject(objectToSpawn);
                    SceneReferenceController.SR.gameAudioController.buildingSelectMenuAudio.Play();
                }
                else
                {
                    // Only power lines and connecting tunnels alert about missing resources; other
                    // prefab buttons that cannot be afforded do nothing.
                    if (buildingType == BuildingTypesEnum.PowerLine || buildingType == BuildingTypesEnum.ConnectingTunnel)
                    {
                       
                        // For example, PowerLine builds the key "_PowerLineNameText", and that
                        // localized name is injected into the not-enough-resources message.
                        string buildingName = LocalizationManager.Localize($"_{buildingType}NameText");
                        string alertMessage = LocalizationManager.Localize("_AlertNotEnoughResourcesForBuildingText", buildingName);
                        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(alertMessage, OutcomePanels.Invalid);
                    }
                }
            }
            else
            {
                // Here a locked trench extractor that is already placed gets the one-only alert
                // and returns, instead of the generic locked text below.
                if(buildingType == BuildingTypesEnum.TrenchExtractor)
                {
                   bool isTrenchBuildingPlaced = SceneReferenceController.SR.menuController.menuControllerBuilding.CheckTrenchExtractorPlaced(buildingType);

                    if (isTrenchBuildingPlaced)
                    {
                        //let player know that they can only place one of these buildings
                        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("You can only have one of this building type.", OutcomePanels.Invalid);
                        return;
                    }
                }

                string alertMessage = LocalizationManager.Localize("_LockedItemText");
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(alertMessage, OutcomePanels.Invalid);
            }
        }
    }

    /// <summary>
    /// Shows the tutorial highlight when active is true and hides it otherwise.
    /// </summary>
    public void ActivateAdvisorImage(bool active)
    {
        if (active)
        tutorialHighlightImage.gameObject.SetActive(true);
        else
        tutorialHighlightImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same lookup as the click path, without spawning; it also refreshes requiredBuildingResources
    /// as a side effect.
    /// </summary>
    public bool CheckBuildingResources()
    {
        requiredBuildingResources =
            SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingType);
        bool result = SceneReferenceController.SR.resourceController.HasRequiredResources(requiredBuildingResources);

        return result;
    }

    public void HoverFunctionality(bool highlight)
    {

        // With a prefab the cost panel is shown, otherwise the information panel for buildingType;
        // the return keeps the hide branch from running.
        if (highlight == true)
        {
            buildingHighlightImageBackground.SetActive(true);
           
            if(objectToSpawn != null)
             menuControllerBuilding.ShowBuildingCost(objectToSpawn, buildingSelectionName);
            else
              menuControllerBuilding.ShowBuildingInformationPanel(buildingType, buildingSelectionName);

            return;
        }
        if (highlight == false)
        {
            buildingHighlightImageBackground.SetActive(false);

            menuControllerBuilding.HideBuildingCost();
        }


    }

    /// <summary>
    /// Unlike ActivateLockedOverlay, this also hides the button object itself.
    /// </summary>
    public void ActivateLocked()
    {
        gameObject.SetActive(false);
        lockedOverlayImage.gameObject.SetActive(true);
    }

    public void ActivateLockedOverlay()
    {
        lockedOverlayImage.gameObject.SetActive(true);
    }

    public void DeactivateLockedOverlay()
    {
        lockedOverlayImage.gameObject.SetActive(false);
    }

    public void LockedBuildingAlert()
    {
        string alertMessage = LocalizationManager.Localize("_LockedItemText");
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(alertMessage, OutcomePanels.Invalid);
    }

    public void TrenchPlaced(bool active)
    {
        trenchOverlayImage.gameObject.SetActive(active);
    }

    public void TrenchAlreadyPlacedAlert()
    {
        //inform the player that they can only place one of this building type
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("You can only have one of this building type.", OutcomePanels.Invalid);
    }

    public void ActivateUnLocked()
    {
        gameObject.SetActive(true);
        lockedOverlayImage.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        PointerEnter?.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        PointerExit?.Invoke(eventData);
    }
}
