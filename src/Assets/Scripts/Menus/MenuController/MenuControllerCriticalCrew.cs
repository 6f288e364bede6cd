/*
 * Refreshes a row of alert icons from counts and flags held by the scene's critical crew
 * controller and other managers, and moves the camera to the object behind an icon when the player
 * clicks it. UpdateCriticalDisplay reads each value, shows or hides the matching
 * CriticalCrewUIItem and writes its localized amount text. OnClickCriticalTagCrew takes the
 * integer value of a CriticalTagType and rebuilds the matching buildings, crew or units from
 * managers reached through SceneReferenceController.SR. It then focuses the camera on one entry
 * and selects it through the click controller. A per-tag cursor array, used only by the click
 * handler, persists between clicks, so repeated clicks on one tag step through its list.
 */
using Assets.SimpleLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using static Habitat;
using UnityEngine;
using Random = UnityEngine.Random;
using static CrewManager;
using static GaugeMaster;
using static MenuControllerV2;

/// <summary>
/// Holds no game data of its own. Every count and list is read again from the shared scene
/// references on each call, so the icons and click targets follow the managers' state at the moment
/// of the call.
/// </summary>
public class MenuControllerCriticalCrew : MonoBehaviour
{
    /// <summary>
    /// The click handler compares its int argument with these members cast to int, so declaration
    /// order fixes each tag's number: HungryCrew is 0, DamagedBuildings 10, IdleMiningSub 16,
    /// FaunaDepleting 22 and UnusedSample 23. Inserting or reordering members changes those numbers
    /// for every caller that passes a raw int.
    /// </summary>
    public enum CriticalTagType
    {
        HungryCrew, StarvingCrew, LowOxygenCrew, HomelessCrew, UnemployedCrew,
        InjuredCrew, MalnourishedCrew, RespiratoryProblemsCrew, InDarknessCrew, InsomniaCrew, DamagedBuildings, DestroyedBuildings,
        UnpoweredBuildings, OldCrew, DangerousAirQualityBuildings, UnsafeAirQualityBuildings, IdleMiningSub, RecreationCrew,
        GeneratorsNotOnGrid, AggressiveCrew, Sickness, NotCloning, FaunaDepleting, UnusedSample
    }
    /// <summary>
    /// Alert icons. The ones used below are shown or hidden through their gameObject and get their
    /// label through amountText.
    /// </summary>
    public CriticalCrewUIItem hungryCrewUIItem, starvingCrewUIItem, lowOxygenUIItem, homelessCrewUIItem, unemployedCrewUIItem, injuredCrewUIItem, sickCrewUIItem, aggressiveCrewUIItem, malnourishedCrewUIItem, respiratoryProblemsCrewUIItem,
    inDarknessCrewUIItem, insomniaCrewUIItem, damagedBuildingsUIItem, destroyedBuildingsUIItem,
    unpoweredBuilding, oldCrewUIItem, dangerousAirQualityBuildingUIItem, unsafeAirQualityBuildingUIItem, idleMiningSubUIItem, recreationCrewUIItem, generatorsNotOnGridUIItem, notCloningUIItem, faunaDepletingUIITem, unusedAnomalousSample;
    /// <summary>
    /// Holds one cursor per tag, indexed by the tag's int value. A click reads the cursor, resets
    /// it to 0 if it has run past the end of the freshly built list, uses it, then increments it.
    /// Example: with three damaged modules, clicks land on 0, 1 and 2, and the fourth click sees 3
    /// &gt;= 3 and resets to 0. The list is rebuilt on every click, so the cursor is only a
    /// position; if entries appear or vanish between clicks, the next stop can be a different
    /// object.
    /// </summary>
    private int[] indexInCriticalTagsList = new int[23];
    /// <summary>
    /// Each block follows one pattern: a positive count activates the icon and writes its text, and
    /// zero or less deactivates it. There are no early returns, so every icon handled here is set
    /// on each call. The one exception is the recreation icon, which is touched only while the
    /// threat is revealed.
    /// </summary>
    public void UpdateCriticalDisplay()
    {
        // A count of exactly 1 picks the singular key and anything higher picks the plural key. In
        // both cases the count itself is passed to Localize, so 3 hungry crew give the plural key
        // with 3.
        if (SceneReferenceController.SR.criticalCrewController.NumberOfHungryCrew > 0)
        {
            hungryCrewUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.NumberOfHungryCrew == 1) // Crew count displayed on the alert icons
            {
                hungryCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleCrewHungryText", SceneReferenceController.SR.criticalCrewController.NumberOfHungryCrew);
            }
            else
            {
                hungryCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleCrewHungryText", SceneReferenceController.SR.criticalCrewController.NumberOfHungryCrew);
            }
        }
        else
        {
            hungryCrewUIItem.gameObject.SetActive(false);
        }

        // Starving follows the same singular and plural split as hungry, with its own keys.
        if (SceneReferenceController.SR.criticalCrewController.NumberOfStarvingCrew > 0)
        {
            starvingCrewUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.NumberOfStarvingCrew == 1) // Crew count displayed on the alert icons
            {
                starvingCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleCrewStarvingText", SceneReferenceController.SR.criticalCrewController.NumberOfStarvingCrew);
            }
            else
            {
                starvingCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleCrewStarvingText", SceneReferenceController.SR.criticalCrewController.NumberOfStarvingCrew);
            }
        }
        else
        {
            starvingCrewUIItem.gameObject.SetActive(false);
        }

        // The icon reads NumberOfLowOxygenCrew, but the LowOxygenCrew click list is built from the
        // workplaces of crew flagged IsSuffocating. The icon's number and the number of click
        // stops therefore need not match.
        if (SceneReferenceController.SR.criticalCrewController.NumberOfLowOxygenCrew > 0)
        {
            lowOxygenUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.NumberOfLowOxygenCrew == 1) // Crew count displayed on the alert icons
            {
                lowOxygenUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleCrewSuffocatingText", SceneReferenceController.SR.criticalCrewController.NumberOfLowOxygenCrew);
            }
            else
            {
                lowOxygenUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleCrewSuffocatingText", SceneReferenceController.SR.criticalCrewController.NumberOfLowOxygenCrew);
            }
        }
        else
        {
            lowOxygenUIItem.gameObject.SetActive(false);
        }

        // The icon uses the controller's count. The HomelessCrew click list makes its own test,
        // crew with no residential role.
        if (SceneReferenceController.SR.criticalCrewController.NumberOfHomelessCrew > 0)
        {
            homelessCrewUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.NumberOfHomelessCrew == 1) // Crew count displayed on the alert icons
            {
                homelessCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleCrewUnhousedText", SceneReferenceController.SR.criticalCrewController.NumberOfHomelessCrew);
            }
            else
            {
                homelessCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleCrewUnhousedText", SceneReferenceController.SR.criticalCrewController.NumberOfHomelessCrew);
            }
        }
        else
        {
            homelessCrewUIItem.gameObject.SetActive(false);
        }

        // The click list for this tag filters crew with neither a workplace nor a submarine role
        // who are not incapacitated.
        if (SceneReferenceController.SR.criticalCrewController.numberOfUnemployedCrew > 0)
        {
            unemployedCrewUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.numberOfUnemployedCrew == 1) // Crew count displayed on the alert icons
            {
                unemployedCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleCrewUnemployedText", SceneReferenceController.SR.criticalCrewController.numberOfUnemployedCrew);
            }
            else
            {
                unemployedCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleCrewUnemployedText", SceneReferenceController.SR.criticalCrewController.numberOfUnemployedCrew);
            }
        }
        else
        {
            unemployedCrewUIItem.gameObject.SetActive(false);
        }

        // The recreation icon is driven by a percentage from the crew manager, not a count, and
        // only while threatRevealed is true. When it is false this block does nothing, so the icon
        // keeps whatever state the last call left it in.
        if (SceneReferenceController.SR.threatManager.threatRevealed)
        {
            int percentRecCrew = SceneReferenceController.SR.crewManager.GetPercentageRecreationCrew();
            // Below 25 percent the text gets "25", from 25 up to 49 it gets "50", and 50 or more
            // hides the icon. For example, 30 percent shows the icon with "50" and 10 percent
            // shows it with "25".
            if (percentRecCrew < 25)
            {
                recreationCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalCrewRecreationAccessIconText", "25");
                recreationCrewUIItem.gameObject.SetActive(true);
            }
            else if (percentRecCrew < 50)
            {
                recreationCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalCrewRecreationAccessIconText", "50");
                recreationCrewUIItem.gameObject.SetActive(true);
            }
            else
            {
                recreationCrewUIItem.gameObject.SetActive(false);
            }

        }

        // The injured, sick and aggressive icons build their text with string.Format as the count,
        // a space and a localized label, with no singular or plural keys. Two injured crew give
        // "2" followed by the label.
        if (SceneReferenceController.SR.criticalCrewController.numberOfInjuredCrew > 0) //injured crew icon
        {
            injuredCrewUIItem.gameObject.SetActive(true);
            injuredCrewUIItem.amountText.text = string.Format("{0} {1}", SceneReferenceController.SR.criticalCrewController.numberOfInjuredCrew.ToString(), LocalizationManager.Localize("_CriticalCrewInjuredCrew"));
        }
        else
        {
            injuredCrewUIItem.gameObject.SetActive(false);
        }

        if (SceneReferenceController.SR.criticalCrewController.numberOfSickCrew > 0) //sickcrewicon
        {
            sickCrewUIItem.gameObject.SetActive(true);
            sickCrewUIItem.amountText.text = string.Format("{0} {1}", SceneReferenceController.SR.criticalCrewController.numberOfSickCrew.ToString(), LocalizationManager.Localize("_CriticalCrewSickCrew"));
        }
        else
        {
            sickCrewUIItem.gameObject.SetActive(false);
        }
        if (SceneReferenceController.SR.criticalCrewController.numberOfAggressiveCrew > 0) //aggressivecrewicon
        {
            aggressiveCrewUIItem.gameObject.SetActive(true);
            aggressiveCrewUIItem.amountText.text = string.Format("{0} {1}", SceneReferenceController.SR.criticalCrewController.numberOfAggressiveCrew.ToString(), LocalizationManager.Localize("_CriticalCrewAggressiveCrew"));
        }
        else
        {
            aggressiveCrewUIItem.gameObject.SetActive(false);
        }


        // Singular key for exactly one malnourished crew member, plural key otherwise.
        if (SceneReferenceController.SR.criticalCrewController.numberOfMalnourishedCrew > 0) // Crew count displayed on the alert icons
        {
            malnourishedCrewUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.numberOfMalnourishedCrew == 1)
            {
                malnourishedCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleMalnourishedCrew", SceneReferenceController.SR.criticalCrewController.NumberOfMalnourishedCrew);
            }
            else
            {
                malnourishedCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleMalnourishedCrew", SceneReferenceController.SR.criticalCrewController.NumberOfMalnourishedCrew);
            }
        }
        else
        {
            malnourishedCrewUIItem.gameObject.SetActive(false);
        }

        // This icon is driven by numberOfLowHealthCrew and uses the LowHealth keys, so it tracks
        // the low-health count.
        if (SceneReferenceController.SR.criticalCrewController.numberOfLowHealthCrew > 0)
        {
            respiratoryProblemsCrewUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.numberOfLowHealthCrew == 1) // Crew count displayed on the alert icons
            {
                respiratoryProblemsCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleLowHealthCrew", SceneReferenceController.SR.criticalCrewController.numberOfLowHealthCrew);
            }
            else
            {
                respiratoryProblemsCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleLowHealthCrew", SceneReferenceController.SR.criticalCrewController.numberOfLowHealthCrew);
            }
        }
        else
        {
            respiratoryProblemsCrewUIItem.gameObject.SetActive(false);
        }

        // The matching click branch always picks the first crew member in darkness, so repeated
        // clicks on this icon do not cycle.
        if (SceneReferenceController.SR.criticalCrewController.NumberOfInDarknessCrew > 0)
        {
            inDarknessCrewUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.NumberOfInDarknessCrew == 1) // Crew count displayed on the alert icons
            {
                inDarknessCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleCrewInDarknessText", SceneReferenceController.SR.criticalCrewController.NumberOfInDarknessCrew);
            }
            else
            {
                inDarknessCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleCrewInDarknessText", SceneReferenceController.SR.criticalCrewController.NumberOfInDarknessCrew);
            }
        }
        else
        {
            inDarknessCrewUIItem.gameObject.SetActive(false);
        }

        if (SceneReferenceController.SR.criticalCrewController.numberOfInsomniaCrew > 0) // Crew count displayed on the alert icons
        {
            insomniaCrewUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.numberOfInsomniaCrew == 1)
            {
                insomniaCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleInsomniaCrew", SceneReferenceController.SR.criticalCrewController.NumberOfInsomniaCrew);
            }
            else
            {
                insomniaCrewUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleInsomniaCrew", SceneReferenceController.SR.criticalCrewController.NumberOfInsomniaCrew);
            }
        }
        else
        {
            insomniaCrewUIItem.gameObject.SetActive(false);
        }

        // The IdleMiningSub click list takes units with a mining module that have no target relay
        // or cannot mine their target.
        if (SceneReferenceController.SR.criticalCrewController.numberOfIdleMiningSubs > 0)
        {
            idleMiningSubUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.numberOfIdleMiningSubs == 1)
            {
                idleMiningSubUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleMiningSubIdleText", SceneReferenceController.SR.criticalCrewController.numberOfIdleMiningSubs);
            }
            else
            {
                idleMiningSubUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleMiningSubsIdleText", SceneReferenceController.SR.criticalCrewController.numberOfIdleMiningSubs);
            }
        }
        else
        {
            idleMiningSubUIItem.gameObject.SetActive(false);
        }

        // Dangerous and unsafe air quality are counted separately, each from its own controller
        // field, and drive separate icons.
        if (SceneReferenceController.SR.criticalCrewController.numberOfDangerousAirQualityBuildings > 0)
        {
            dangerousAirQualityBuildingUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.numberOfDangerousAirQualityBuildings == 1) // Numbers of unsafe and dangerous air quality buildings shown on alert icons
            {
                dangerousAirQualityBuildingUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleBuildingDangerousAirQualityText", SceneReferenceController.SR.criticalCrewController.numberOfDangerousAirQualityBuildings);
            }
            else
            {
                dangerousAirQualityBuildingUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleBuildingDangerousAirQualityText", SceneReferenceController.SR.criticalCrewController.numberOfDangerousAirQualityBuildings);
            }
        }
        else
        {
            dangerousAirQualityBuildingUIItem.gameObject.SetActive(false);
        }

        if (SceneReferenceController.SR.criticalCrewController.numberOfUnsafeAirQualityBuildings > 0)
        {
            unsafeAirQualityBuildingUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.numberOfUnsafeAirQualityBuildings == 1) // Numbers of unsafe and dangerous air quality buildings shown on alert icons
            {
                unsafeAirQualityBuildingUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleBuildingUnsafeAirQualityText", SceneReferenceController.SR.criticalCrewController.numberOfUnsafeAirQualityBuildings);
            }
            else
            {
                unsafeAirQualityBuildingUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleBuildingUnsafeAirQualityText", SceneReferenceController.SR.criticalCrewController.numberOfUnsafeAirQualityBuildings);
            }
        }
        else
        {
            unsafeAirQualityBuildingUIItem.gameObject.SetActive(false);
        }

        // The destroyed and damaged icons are independent. Because the damaged click list uses
        // integrity below 100, a destroyed module at 0 is also a stop for the damaged icon.
        if (SceneReferenceController.SR.criticalCrewController.NumberOfDestroyedBuildings > 0)
        {
            destroyedBuildingsUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.NumberOfDestroyedBuildings == 1) // Numbers of damaged and destroyed buildings shown on alert icons
            {
                destroyedBuildingsUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleBuildingDestroyedText", SceneReferenceController.SR.criticalCrewController.NumberOfDestroyedBuildings);
            }
            else
            {
                destroyedBuildingsUIItem.amountText.text = LocalizationManager.Localize("_CriticalMulitpleBuildingDestroyedText", SceneReferenceController.SR.criticalCrewController.NumberOfDestroyedBuildings);
            }
        }
        else
        {
            destroyedBuildingsUIItem.gameObject.SetActive(false);
        }

        if (SceneReferenceController.SR.criticalCrewController.numberOfDamagedBuildings > 0)
        {
            damagedBuildingsUIItem.gameObject.SetActive(true);
            if (SceneReferenceController.SR.criticalCrewController.numberOfDamagedBuildings == 1) // Numbers of damaged and destroyed buildings shown on alert icons
            {
                damagedBuildingsUIItem.amountText.text = LocalizationManager.Localize("_CriticalSingleBuildingDamagedText", SceneReferenceController.SR.criticalCrewController.numberOfDamagedBuildings);
            }
            else
            {
                damagedBuildingsUIItem.amountText.text = LocalizationManager.Localize("_CriticalMultipleBuildingsDamagedText", SceneReferenceController.SR.criticalCrewController.numberOfDamagedBuildings);
            }
        }
        else
        {
            damagedBuildingsUIItem.gameObject.SetActive(false);
        }

        // This text concatenates the count with a fixed string instead of going through
        // LocalizationManager, so it does not change with the selected language.
        if (SceneReferenceController.SR.criticalCrewController.NumberOfGeneratorsNotOnGrid > 0)
        {
            generatorsNotOnGridUIItem.gameObject.SetActive(true);
            generatorsNotOnGridUIItem.amountText.text = SceneReferenceController.SR.criticalCrewController.NumberOfGeneratorsNotOnGrid.ToString() + " Generator without powerlines";
        }
        else
        {
            generatorsNotOnGridUIItem.gameObject.SetActive(false);
        }

        // The not-cloning icon is driven by a boolean from the cloning manager rather than a
        // count, and shows a fixed localized text.
        if (SceneReferenceController.SR.cloningManager.GetShouldShowCriticalAlert())
        {
            notCloningUIItem.gameObject.SetActive(true);
            notCloningUIItem.amountText.text = LocalizationManager.Localize("_CriticalNotCloning");
        }
        else
        {
            notCloningUIItem.gameObject.SetActive(false);
        }

        // The fauna and unused-sample icons show fixed localized text with no number; their counts
        // only decide visibility.
        if (SceneReferenceController.SR.criticalCrewController.NumberOfFaunaDepleting > 0)
        {
            faunaDepletingUIITem.gameObject.SetActive(true);
            faunaDepletingUIITem.amountText.text = LocalizationManager.Localize("_CriticalFaunaDepletingIconText");
        }
        else
        {
            faunaDepletingUIITem.gameObject.SetActive(false);
        }

        if (SceneReferenceController.SR.criticalCrewController.NumberOfUnusedAnomalousSamples > 0)
        {
            unusedAnomalousSample.gameObject.SetActive(true);
            unusedAnomalousSample.amountText.text = LocalizationManager.Localize("_CriticalUnusedSampleIconText");
        }
        else
        {
            unusedAnomalousSample.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Called with a CriticalTagType cast to int. Each branch rebuilds a list of candidates from
    /// live manager data, picks one, moves the camera there and selects it through the click
    /// controller. The outer try swallows every exception, and the cursor increment at the end sits
    /// inside it, so a branch that throws leaves its cursor unchanged. Tags with no branch here,
    /// such as HungryCrew, only advance the cursor.
    /// </summary>
    public void OnClickCriticalTagCrew(int criticalTagEnumIndex)
    {
        try
        {
            if (criticalTagEnumIndex == (int)CriticalTagType.DamagedBuildings) // Damaged
            {
                // Integrity below 100 includes destroyed modules at 0 or less, so they appear in
                // this list as well.
                List<BuildingModule> listOfUnityEvents = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.BuildingIntegrity < 100).ToList();
                // On an empty list the cursor resets to 0, the indexer on the next line throws
                // ArgumentOutOfRangeException, and the outer catch swallows it without advancing
                // the cursor.
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= listOfUnityEvents.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                if (listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]] != null)
                {
                    SceneReferenceController.SR.cameraController.SendCameraToPosition(listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].transform);
                    // In every branch the click controller's raycast fields are assigned before
                    // LeftClickClickableObject is called with the same object.
                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]];
                    SceneReferenceController.SR.clickController.LeftClickClickableObject(listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]]);
                }

            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.DestroyedBuildings) // Destroyed
            {
                // Only modules at integrity 0 or below; the cursor wraps the same way as for
                // damaged buildings.
                List<BuildingModule> listOfUnityEvents = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.BuildingIntegrity <= 0).ToList();
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= listOfUnityEvents.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                if (listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]] != null)
                {
                    SceneReferenceController.SR.cameraController.SendCameraToPosition(listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].transform);
                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]];
                    SceneReferenceController.SR.clickController.LeftClickClickableObject(listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]]);
                }

            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.InDarknessCrew) // In darkness
            {
                // Crew inside the central hub are excluded even when it is unlit. This branch
                // never reads the cursor: it always focuses the first match, so repeated clicks
                // return to the same crew member while the cursor still advances. The camera goes
                // to the crew's own transform, but the selected object is the module they are in.
                List<Crew> listOfUnityEvents = SceneReferenceController.SR.crewManager.allCrew.Where(x => x.currentBuildingModule.buildingType != BuildingTypesEnum.CentralHub && !x.currentBuildingModule.Lit).ToList();
                if (listOfUnityEvents.Count > 0)
                {
                    SceneReferenceController.SR.cameraController.SendCameraToPosition(listOfUnityEvents[0].crewObject.transform);
                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = listOfUnityEvents[0].currentBuildingModule;
                    SceneReferenceController.SR.clickController.LeftClickClickableObject(listOfUnityEvents[0].currentBuildingModule);
                }
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.UnemployedCrew) // Idle
            {
                // Idle here means no workplace role, no submarine role and not incapacitated. The
                // camera follows the crew object, and the selection is the module that crew member
                // currently occupies.
                List<Crew> listOfUnityEvents = SceneReferenceController.SR.crewManager.allCrew.Where(x => x.crewWorkplaceRole == null && x.crewSubmarineRole == null && x.IsCrewMemberIncapacitated == false).ToList();
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= listOfUnityEvents.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                // A crew member with no current module is passed over for this click. The cursor
                // still advances, so the next click moves on to the next idle crew member.
                if (listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].currentBuildingModule != null)
                {
                    SceneReferenceController.SR.cameraController.SendCameraToPosition(listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].crewObject.transform);
                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].currentBuildingModule;
                    SceneReferenceController.SR.clickController.LeftClickClickableObject(listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].currentBuildingModule);
                }
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.HomelessCrew) // Homeless
            {
                // Homeless means no residential role. Unlike the idle list, incapacitated crew are
                // not filtered out.
                List<Crew> listOfUnityEvents = SceneReferenceController.SR.crewManager.allCrew.Where(x => x.crewResidentialRole == null).ToList();
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= listOfUnityEvents.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                if (listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].currentBuildingModule != null)
                {
                    SceneReferenceController.SR.cameraController.SendCameraToPosition(listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].crewObject.transform);
                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].currentBuildingModule;
                    SceneReferenceController.SR.clickController.LeftClickClickableObject(listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]].currentBuildingModule);
                }
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.LowOxygenCrew) // Suffocating
            {
                // Collects the distinct workplaces of suffocating crew rather than the crew
                // themselves. Several suffocating workers at one site make a single stop, and crew
                // without a workplace contribute nothing.
                List<BuildingModule> listOfWorkplaces = new List<BuildingModule>();
                for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
                {
                    if (SceneReferenceController.SR.crewManager.allCrew[i].IsSuffocating)
                    {
                        if (SceneReferenceController.SR.crewManager.allCrew[i] != null)
                        {
                            BuildingModule suffocatingCrewWorkplace = SceneReferenceController.SR.crewManager.allCrew[i].workplaceBuildingModule;
                            if (suffocatingCrewWorkplace != null && !listOfWorkplaces.Contains(suffocatingCrewWorkplace))
                            {
                                listOfWorkplaces.Add(suffocatingCrewWorkplace);
                            }
                        }
                    }
                }
                // If no suffocating crew has a workplace, the list is empty, the read below
                // throws, and the cursor is not advanced.
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= listOfWorkplaces.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                if (listOfWorkplaces[indexInCriticalTagsList[criticalTagEnumIndex]] != null)
                {
                    SceneReferenceController.SR.cameraController.SendCameraToPosition(listOfWorkplaces[indexInCriticalTagsList[criticalTagEnumIndex]].transform);
                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = listOfWorkplaces[indexInCriticalTagsList[criticalTagEnumIndex]];
                    SceneReferenceController.SR.clickController.LeftClickClickableObject(listOfWorkplaces[indexInCriticalTagsList[criticalTagEnumIndex]]);
                }
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.IdleMiningSub)
            {
                // A unit counts as idle when it has a mining submarine module and either no target
                // relay or ableToMineTargetResource is false. Units without a mining module are
                // filtered out first, so the second test never reads a null module.
                List<ControllableUnit> idleMiningSubs = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).Where(x => x.miningSubmarineModule.targetMiningRelayModule == null || !x.miningSubmarineModule.ableToMineTargetResource).ToList();
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= idleMiningSubs.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                SceneReferenceController.SR.cameraController.SendCameraToPosition(idleMiningSubs[indexInCriticalTagsList[criticalTagEnumIndex]].transform);
                // The building target is cleared before the unit target is set, so no module from
                // an earlier building click is left alongside this unit.
                SceneReferenceController.SR.clickController.raycastHitBuildingModule = null;
                SceneReferenceController.SR.clickController.raycastHitControllableUnit = idleMiningSubs[indexInCriticalTagsList[criticalTagEnumIndex]];
                SceneReferenceController.SR.clickController.LeftClickClickableObject(idleMiningSubs[indexInCriticalTagsList[criticalTagEnumIndex]]);
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.UnsafeAirQualityBuildings) // Unsafe
            {
                // Air quality is classified by the oxygen manager's threshold function, and only
                // modules attached to an oxygen grid are kept.
                List<BuildingModule> unsafeAirQualityBuildings = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => SceneReferenceController.SR.oxygenManager.CalculateAirQualityThreshold(x.CurrentAirQuality) == OxygenManager.AirQualityThresholds.Unsafe && x.oxygenGridRef != null).ToList();
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= unsafeAirQualityBuildings.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                SceneReferenceController.SR.cameraController.SendCameraToPosition(unsafeAirQualityBuildings[indexInCriticalTagsList[criticalTagEnumIndex]].transform);
                // Mirrors the mining-sub branch in reverse: the unit target is cleared so only the
                // building target is set for this click.
                SceneReferenceController.SR.clickController.raycastHitControllableUnit = null;
                SceneReferenceController.SR.clickController.raycastHitBuildingModule = unsafeAirQualityBuildings[indexInCriticalTagsList[criticalTagEnumIndex]];
                SceneReferenceController.SR.clickController.LeftClickClickableObject(unsafeAirQualityBuildings[indexInCriticalTagsList[criticalTagEnumIndex]]);
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.DangerousAirQualityBuildings) // Dangerous
            {
                // Same idea as the unsafe list but for the Dangerous band, and tunnel modules are
                // excluded. The oxygen grid test comes first in the condition, so the threshold is
                // computed only for grid-attached modules.
                List<BuildingModule> dangerousAirQualityBuildings = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.oxygenGridRef != null && x.tunnelModule == null && SceneReferenceController.SR.oxygenManager.CalculateAirQualityThreshold(x.CurrentAirQuality) == OxygenManager.AirQualityThresholds.Dangerous).ToList();
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= dangerousAirQualityBuildings.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                SceneReferenceController.SR.cameraController.SendCameraToPosition(dangerousAirQualityBuildings[indexInCriticalTagsList[criticalTagEnumIndex]].transform);
                SceneReferenceController.SR.clickController.raycastHitBuildingModule = dangerousAirQualityBuildings[indexInCriticalTagsList[criticalTagEnumIndex]];
                SceneReferenceController.SR.clickController.LeftClickClickableObject(dangerousAirQualityBuildings[indexInCriticalTagsList[criticalTagEnumIndex]]);
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.GeneratorsNotOnGrid)
            {
                // Finished generators with no powerlines at all. Modules still under construction
                // are left out even if unconnected.
                List<BuildingModule> generatorsNotOnGridList = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete && x.powerGeneratorModule != null && x.allPowerlines.Count == 0).ToList();
                if (indexInCriticalTagsList[criticalTagEnumIndex] >= generatorsNotOnGridList.Count)
                {
                    indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                }
                SceneReferenceController.SR.cameraController.SendCameraToPosition(generatorsNotOnGridList[indexInCriticalTagsList[criticalTagEnumIndex]].transform);
                SceneReferenceController.SR.clickController.raycastHitBuildingModule = generatorsNotOnGridList[indexInCriticalTagsList[criticalTagEnumIndex]];
                SceneReferenceController.SR.clickController.LeftClickClickableObject(generatorsNotOnGridList[indexInCriticalTagsList[criticalTagEnumIndex]]);
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.AggressiveCrew)
            {
                // Aggressive crew who already hold a prison role are left out. The pick is random
                // rather than cursor-driven; the int overload of Random.Range excludes its upper
                // bound, so the index stays between 0 and Count minus 1.
                List<Crew> listOfUnityEvents = SceneReferenceController.SR.crewManager.allCrew.Where(x => x.IsCrewAggressive && x.crewPrisonRole == null).ToList();
                if (listOfUnityEvents.Count > 0)
                {
                    int randomCrewIndex = UnityEngine.Random.Range(0, listOfUnityEvents.Count);
                    SceneReferenceController.SR.cameraController.SendCameraToPosition(listOfUnityEvents[randomCrewIndex].crewObject.transform);
                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = listOfUnityEvents[randomCrewIndex].currentBuildingModule;
                    SceneReferenceController.SR.clickController.LeftClickClickableObject(listOfUnityEvents[randomCrewIndex].currentBuildingModule);
                }
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.NotCloning)
            {
                // The inner try keeps a failure here from skipping the cursor increment, though
                // this branch does not read the cursor. It selects the first lab that is not
                // flagged destroyed, has a cloning module and is not creating a clone.
                try
                {
                    foreach (BuildingModule buildingModule in SceneReferenceController.SR.cloningManager.cloningLabModules)
                    {
                        // destroyedLab is cast to bool, and a lab with a true value is passed
                        // over.
                        if (!(bool)buildingModule.destroyedLab)
                        {
                            CloningLabModule clm = buildingModule.cloningLabModule;
                            if (clm != null)
                            {
                                if (!clm.creatingClone)
                                {
                                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = buildingModule;
                                    SceneReferenceController.SR.clickController.LeftClickClickableObject(buildingModule);
                                    // Here the selection comes before the camera move, the reverse
                                    // of most branches. The break stops at the first idle lab, so
                                    // repeated clicks reach the same lab until it starts cloning.
                                    SceneReferenceController.SR.cameraController.SendCameraToPosition(buildingModule.transform);
                                    break;
                                }
                            }
                        }

                    }
                }
                catch (Exception)
                {
                }
            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.FaunaDepleting)
            {
                try
                {
                    // Hunting modules are added first and biomass generators after, so the cursor
                    // walks every depleting hunting site before any generator.
                    List<BuildingModule> listOfUnityEvents = new List<BuildingModule>();
                    foreach (GenomeHuntingModule g in SceneReferenceController.SR.wildlifeAcquisitionManager.genomeHuntingModules)
                    {
                        // A hunting module is listed when the habitant of its target habitat
                        // reports a Depleting population status.
                        if (g.targetHabitat.habitant.CurrentPopulationStatus == Habitant.PopulationStatus.Depleting)
                        {
                            listOfUnityEvents.Add(g.buildingModule);
                        }
                    }
                    foreach (PowerGeneratorModule p in SceneReferenceController.SR.powerManager.allPowerGenerators)
                    {
                        // Only generators whose building type is BiomassGenerator are checked, and
                        // their habitat comes from snappedHabitat rather than a hunting target.
                        BuildingModule biomassGenerator = p.buildingModule;
                        if (biomassGenerator != null)
                        {
                            if (biomassGenerator.buildingType == BuildingTypesEnum.BiomassGenerator && biomassGenerator.snappedHabitat.habitant.CurrentPopulationStatus == Habitant.PopulationStatus.Depleting)
                            {
                                listOfUnityEvents.Add(biomassGenerator);
                            }
                        }
                    }
                    if (indexInCriticalTagsList[criticalTagEnumIndex] >= listOfUnityEvents.Count)
                    {
                        indexInCriticalTagsList[criticalTagEnumIndex] = 0;
                    }
                    // This inner try catches the out-of-range read on an empty list, so unlike
                    // most branches the cursor still advances. The next click resets it to 0
                    // again, because any value is at least a count of zero.
                    try
                    {
                        BuildingModule buildingModuleToFocusOn = listOfUnityEvents[indexInCriticalTagsList[criticalTagEnumIndex]];
                        SceneReferenceController.SR.clickController.raycastHitBuildingModule = buildingModuleToFocusOn;
                        SceneReferenceController.SR.clickController.LeftClickClickableObject(buildingModuleToFocusOn);
                        SceneReferenceController.SR.cameraController.SendCameraToPosition(buildingModuleToFocusOn.transform);
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                catch (Exception)
                {
                }

            }
            else if (criticalTagEnumIndex == (int)CriticalTagType.UnusedSample)
            {
                // No list or cursor here: the single module held in the building manager's
                // destroyedLab field is focused and selected whenever it is set.
                BuildingModule buildingModule = SceneReferenceController.SR.buildingManager.destroyedLab;

                if (buildingModule != null)
                {
                    SceneReferenceController.SR.cameraController.SendCameraToPosition(buildingModule.transform);
                    SceneReferenceController.SR.clickController.raycastHitBuildingModule = buildingModule;
                    SceneReferenceController.SR.clickController.LeftClickClickableObject(buildingModule);
                }
            }
            // Advances this tag's cursor for the next click. It runs only if the branch above did
            // not throw past its own catch.
            indexInCriticalTagsList[criticalTagEnumIndex]++;
        }
        catch (Exception)
        {
        }
    }
}
