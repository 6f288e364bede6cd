/*
 * Drives the building placement panel while a building is being positioned. Showing the panel
 * starts a coroutine that rebuilds the cost slots, the validity and power-line status, the science
 * estimate, the biome entropy panel and any mining relay or sonar beacon readout, then starts
 * itself again. Hiding the panel stops that loop. Every pass reads
 * SceneReferenceController.SR.objectPlacement and its buildingModule, so both must be set before
 * the panel is shown. Mining relay data is written into the shared resources list, which is
 * rewritten in place, and then loaded into inventoryBase. Sonar beacons get a density label and a
 * meter circle from weighted counts of what they detect.
 */
#pragma warning disable 0168
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Controls the UI for the Building Placement Panel
/// </summary>
public class MenuControllerBuildingPlacement : MonoBehaviour
{
   public MenuController menuController;
   public GameObject buildingPlacementPanel;

   [Header("UI Elements")]
   public GameObject miningRelayInformationPanel;
   [SerializeField] Image buildingPlacementStatusBackgroundImage;
   [SerializeField] TextMeshProUGUI buildingPlacementStatus;
   [SerializeField] Text buildingPowerLineConnectedText;
   [SerializeField] Text buildingPathCompleteConnectedText;
   [SerializeField] GameObject scienceProductionGameObject;
   [SerializeField] Text sciencePointsText;
   [SerializeField] GameObject biomeEntropyPanel;

   [Header("Colours")]
   [SerializeField] Color buildingPlacementClearStatus;
   [SerializeField] Color buildingPlacementInvalidStatus;
   [SerializeField] Color connectedStatus;
   [SerializeField] Color notConnectedStatus;

   /// <summary>
   /// Cost slots, filled by position: the d-th material after reversal goes into slot d, so there
   /// must be at least as many slots as the largest cost list.
   /// </summary>
   public List<BuildingPlacementMaterialItem> buildingPlacementMaterialItems;

   /// <summary>
   /// Inventory Resources to be modified once which ever building is being selected.
   /// </summary>
   [Header("Inventory Resources")]
   public List<ResourceCapacity> resources = new List<ResourceCapacity>(0);

   /// <summary>
   /// Mining Relay inventory class to be set for the "Target Resources".
   /// </summary>
   [Header("Mining Relay")]
   public InventoryBase inventoryBase;


   [Header("Sonar Beacon")]
   public GameObject sonarBeaconPlacementPanel;
   public GameObject detectionMeter;
   public GameObject detectionCircle;

   [SerializeField, Header("Sonar Detection Density Percentage Values")]
   float largeDepositDenstiyValue = 35;
   [SerializeField]
   float smallDepositDensityValue = 18;
   [SerializeField]
   float habitatDensityValue = 20;
   [SerializeField]
   float poiDensityValue = 20;
   [SerializeField]
   float highDensityThreshold = 66;
   [SerializeField]
   float mediumDensityThreshold = 34; //It has to reach atleast one large deport to reach to the meddium signal strenth/DensityValue.
   [SerializeField]
   float lowDensityThreshold = 1;
   [SerializeField] Text beaconSignalStrengthPercentageText;
   [SerializeField] AnimationCurve signalStrengthPulseAnimationCurve;


   public void Start()
   {
      // Hiding the panel at start also calls StopAllCoroutines, so no refresh loop is left
      // running.
      SetBuildingPlacementPanel(false);
   }

   public void SetBuildingPlacementPanel(bool active)
   {
      buildingPlacementPanel.SetActive(active);
      if (active)
      {
         // The loop keeps starting itself until SetBuildingPlacementPanel(false) stops it.
         StartCoroutine(UpdateBuildingPlacementInfo());
      }
      else
      {
         // StopAllCoroutines stops every coroutine on this component. That includes whichever
         // instance of the refresh loop is current, since each pass starts a new one.
         StopAllCoroutines();
      }
   }

   public void SetBuildingPlacementPanelType(BuildingModule buildingModule)
   {
      // Sonar buildings show the beacon panel and meter only when the parent tower can take
      // another beacon. If it can't, the placement itself is cancelled when objectPlacement
      // exists.
      if (buildingModule.sonarModule)
      {
         if (buildingModule.sonarModule.parentSonarTowerModule.CanPlaceBeacon())
         {
            sonarBeaconPlacementPanel.SetActive(true);
            detectionMeter.gameObject.SetActive(true);
         }
         else
         {
            sonarBeaconPlacementPanel.SetActive(false);
            detectionMeter.gameObject.SetActive(false);

            if (SceneReferenceController.SR.objectPlacement != null)
            {
               SceneReferenceController.SR.objectPlacement.CancelBuildingPlacement();
            }
         }
      }
      else
      {
         sonarBeaconPlacementPanel.SetActive(false);
         detectionMeter.gameObject.SetActive(false);
      }
   }


   /// <summary>
   /// Runs one full refresh of the panel per pass. All slots are hidden first, so slots used by a
   /// previously selected building with more materials don't stay visible.
   /// </summary>
   public IEnumerator UpdateBuildingPlacementInfo()
   {
      // Disable all material ui elements first
      for (int d = 0; d < buildingPlacementMaterialItems.Count; d++)
      {
         buildingPlacementMaterialItems[d].gameObject.SetActive(false);
      }

      // Reverse Placement Materials So They Will Appear In Technology Menu Left To Right
      List<ResourceCapacity> placementMaterials = SceneReferenceController.SR.buildingManager.GetBuildingCostList(SceneReferenceController.SR.objectPlacement.buildingModule.buildingType);
      // After Reverse, a cost list [A, B, C] shows C in slot 0, B in slot 1 and A in slot 2.
      placementMaterials.Reverse();

      // Set Up Placement Materials Ui
      for (int d = 0; d < placementMaterials.Count; d++)
      {
         int resourceIndex = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(placementMaterials[d].resourceType, false);
         // A resource whose index is not below the prefab count gets no slot update. Its slot d
         // stays hidden while later slots may still show.
         if (resourceIndex < SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs.Count)
         {
            // When there are more materials than slots, the extra ones are logged as errors and
            // not shown.
            if (d >= buildingPlacementMaterialItems.Count)
            {
               Debug.LogError(String.Format("No buildingPlacementMaterialItems for {0}", placementMaterials[d].resourceType));
            }
            else
            {
               // Set Active UI
               buildingPlacementMaterialItems[d].gameObject.SetActive(true);
               buildingPlacementMaterialItems[d].resourceIcon.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[resourceIndex].resourceSprite;
               buildingPlacementMaterialItems[d].resourceAmountText.text = placementMaterials[d].amount.ToString();

               //Compare Available Resources With Required Resources
               if (SceneReferenceController.SR.resourceController.allResources[(int)placementMaterials[d].resourceType] < placementMaterials[d].amount)
               {
                  // Stock is looked up by the resource type's integer value. With 40 in stock
                  // against a cost of 50, the slot turns to the shortage colours; exactly 50
                  // counts as enough.
                  buildingPlacementMaterialItems[d].backgroundImage.color = buildingPlacementMaterialItems[d].notEnoughResourcesBackgroundColor;
                  buildingPlacementMaterialItems[d].resourceIcon.color = buildingPlacementMaterialItems[d].notEnoughResourcesColor;
                  buildingPlacementMaterialItems[d].resourceAmountText.color = buildingPlacementMaterialItems[d].notEnoughResourcesColor;
               }
               else
               {
                  buildingPlacementMaterialItems[d].backgroundImage.color = buildingPlacementMaterialItems[d].defaultColor;
                  buildingPlacementMaterialItems[d].resourceIcon.color = buildingPlacementMaterialItems[d].defaultIconColor;
                  buildingPlacementMaterialItems[d].resourceAmountText.color = buildingPlacementMaterialItems[d].defaultResourceAmountColor;
               }
            }
         }
      }

      // Check Placement Validity
      if (SceneReferenceController.SR.objectPlacement.isBuildingPlacementValid)
      {
         // The validity flag is owned by objectPlacement and is re-read on every pass, so the
         // label follows the building as it moves.
         buildingPlacementStatusBackgroundImage.color = buildingPlacementClearStatus;
         buildingPlacementStatus.text = LocalizationManager.Localize("_ValidPlacementText");
      }
      else
      {
         buildingPlacementStatusBackgroundImage.color = buildingPlacementInvalidStatus;
         buildingPlacementStatus.text = LocalizationManager.Localize("_InvalidPlacementText");
      }

      // Check Building is Connected to power line
      if (SceneReferenceController.SR.objectPlacement.CheckBuildingInRangeOfPowerLine(SceneReferenceController.SR.objectPlacement.buildingModule))
      {
         buildingPowerLineConnectedText.text = LocalizationManager.Localize("_ConnectedText");
         buildingPowerLineConnectedText.color = connectedStatus;
      }
      else
      {
         buildingPowerLineConnectedText.text = LocalizationManager.Localize("_NotConnectedText");
         buildingPowerLineConnectedText.color = notConnectedStatus;
      }

      // estimated science production
      if (SceneReferenceController.SR.objectPlacement.buildingModule.researchModule)
      {
         scienceProductionGameObject.SetActive(true);
         // BaseSciencePerDay is passed as the format argument of the localized science text.
         sciencePointsText.text = LocalizationManager.Localize("_ScienceProductionValueText", SceneReferenceController.SR.objectPlacement.buildingModule.researchModule.BaseSciencePerDay);
      }
      else
      {
         scienceProductionGameObject.SetActive(false);
      }

      //Mining relay /  Scan detail info
      if (SceneReferenceController.SR.objectPlacement.buildingModule.miningRelayModule != null)
      {
         // The relay inventory is cleared and rebuilt on every pass from the module's current
         // in-range totals.
         UpdateMiningRelayPrePlacementInformationUI();
      }

      if (SceneReferenceController.SR.objectPlacement.buildingModule.sonarModule != null)
      {
         UpdateSonarBeaconPrePlacementInformationUI();
      }

      // Biome Entropy
      if (SceneReferenceController.SR.objectPlacement.GetCurrentBiomeType())
      {
         // The entropy panel follows the result of GetCurrentBiomeType, which is re-checked on
         // every pass.
         ToggleBiomeEntropyPanel(true);
      }
      else
      {
         ToggleBiomeEntropyPanel(false);
      }

      // The coroutine yields and then ends by starting a fresh copy of itself. No single handle
      // lasts across passes, so the loop can only be stopped with StopAllCoroutines.
      yield return new WaitForSeconds(0f);
      StartCoroutine(UpdateBuildingPlacementInfo());
   }




   #region Mining Relay Ui Information

   /// <summary>
   /// Activate the Mining Relation Panel for information in the Event System's First Selected Object
   /// </summary>
   public void ActiveMiningRelationInformationPanel()
   {
      miningRelayInformationPanel.gameObject.SetActive(true);
   }


   /// <summary>
   /// Deactivate the Mining Relation Panel for information in the Event System's First Selected Object
   /// </summary>
   public void DeactiveMiningRelationInformationPanel()
   {
      miningRelayInformationPanel.gameObject.SetActive(false);
   }

   /// <summary>
   /// Resets and takes the most recent calculations on the Building's Module.
   /// </summary>
   public void UpdateMiningRelayPrePlacementInformationUI()
   {
      // Clearing first keeps entries from the last rebuild from piling up. The list passed in is
      // the shared resources field, after PopulateResourceCapacities has rewritten it.
      inventoryBase.ClearInventory();
      inventoryBase.CreateInventory<ResourceCapacity>(PopulateResourceCapacities(SceneReferenceController.SR.objectPlacement.buildingModule.miningRelayModule.totalInRangeResources));
   }

   /// <summary>
   /// Resets and takes the most recent calculations on the Building that was placed.
   /// </summary>
   public void UpdateMiningRelayPlacedInformationUI()
   {
      inventoryBase.ClearInventory();
      // Same rebuild, but for the building currently selected through the clickable-object menu
      // controller rather than the one being placed.
      inventoryBase.CreateInventory<ResourceCapacity>(PopulateResourceCapacities(SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.miningRelayModule.totalInRangeResources));
   }

   /// <summary>
   /// "Re-orders" the resource capacitys able to be shown in the UI.
   /// </summary>
   /// <param name="temp"></param>
   /// <returns>resources - "re-ordered" resource capacity list</returns>
   private List<ResourceCapacity> PopulateResourceCapacities(List<ResourceCapacity> temp)
   {
      // ResourceCapacity must be a class, since its amount is set through a list indexer and a
      // foreach variable. This copy therefore holds the same objects as resources, and zeroing it
      // zeroes those entries. The result is the shared resources list: same order and length,
      // types found in temp carry temp's values, and every other type has amount 0. For example,
      // resources [Iron, Ice, Gold] with temp [Ice 12] gives [Iron 0, Ice 12, Gold 0].
      List<ResourceCapacity> resetValueList = new List<ResourceCapacity>(resources);
      // With nothing in range, every entry is zeroed and the list is returned without any lookups.
      if (!temp.Any())
      {
         foreach (ResourceCapacity item in resources)
            item.amount = 0;
         return resources;
      }
      for (int i = 0; i < temp.Count; i++)
      {
         // Every type in temp must exist in resources; otherwise FindIndex returns -1 and the
         // indexer throws ArgumentOutOfRangeException.
         int index = resources.FindIndex(x => x.resourceType == temp[i].resourceType);
         resources[index] = new ResourceCapacity { resourceType = temp[i].resourceType, resourceCategory = temp[i].resourceCategory, amount = temp[i].amount, maxAmount = temp[i].maxAmount };
      }
      for (int i = 0; i < temp.Count; i++)
      {
         // Each type may appear only once in temp. A repeat is already gone from the copy, so
         // RemoveAt(-1) throws.
         int index = resetValueList.FindIndex(x => x.resourceType == temp[i].resourceType);
         resetValueList.RemoveAt(index);
      }
      // What is left in the copy is every type not in range; these are zeroed and written back at
      // their own index.
      for (int i = 0; i < resetValueList.Count; i++)
         resetValueList[i].amount = 0;
      for (int i = 0; i < resetValueList.Count; i++)
      {
         int index = resources.FindIndex(x => x.resourceType == resetValueList[i].resourceType);
         resources[index] = resetValueList[i];
      }
      return resources;
   }
   #endregion

   #region Habitat Detection Density Values
   
   /// <summary>
   /// The parameters share names with the fields and hide them; callers pass the fields. With the
   /// defaults, 35 gives MEDIUM, 18 gives LOW and 70 gives HIGH. A score above 0 but below the low
   /// bound, such as 0.5, matches no branch and leaves the label blank. Zero or negative gives
   /// NONE.
   /// </summary>
   string CalculateDensity(float totalResourceDensity, float highDensityThreshold, float mediumDensityThreshold, float lowDensityThreshold)
   {
      string density = "";
      if (totalResourceDensity >= highDensityThreshold)
      {
         density = "HIGH";
      }
      else if(totalResourceDensity < highDensityThreshold && totalResourceDensity >= mediumDensityThreshold)
      {
         density = "MEDIUM";
      }
      else if(totalResourceDensity < mediumDensityThreshold && totalResourceDensity >= lowDensityThreshold)
      {
         density =  "LOW";
      }
      else if(totalResourceDensity <= 0)
      {
         density =  "NONE";
      }
      return density;
   }
   #endregion

   /// <summary>
   /// Update the potential Sonar Beacon's signal that being generated. 
   /// </summary>
   public void UpdateSonarBeaconPrePlacementInformationUI()
   {
      // All density weights are read from the serialized fields, so any values set in the
      // inspector replace the defaults used in these examples.
      if (SceneReferenceController.SR.objectPlacement.isBuildingPlacementValid)
      {
         SonarModule sonarModule = SceneReferenceController.SR.objectPlacement.buildingModule.sonarModule;
         int totalDetectedCount = 0; //Used for detection meter
         if (sonarModule.sonarScanType == SonarScanType.Fuel)
         {
            totalDetectedCount = sonarModule.inRangeResources.Count; //Determines Size of meter.
            // Deposits flagged isLargeResourceDeposit are counted as large and the rest as small.
            // One large and one small give 35 + 18 = 53, which is MEDIUM.
            int totalLargeResourcesDetected = sonarModule.inRangeResources.Count(x => x.isLargeResourceDeposit);
            int totalSmallResourcesDetected = totalDetectedCount - totalLargeResourcesDetected;
            float totalLargeResourceDensityValue = (totalLargeResourcesDetected * largeDepositDenstiyValue);
            float totalSmallResourceDensityValue = (totalSmallResourcesDetected * smallDepositDensityValue);
            float totalFuelDensity = totalLargeResourceDensityValue + totalSmallResourceDensityValue;
            beaconSignalStrengthPercentageText.text = CalculateDensity(totalFuelDensity, highDensityThreshold, mediumDensityThreshold,lowDensityThreshold);
         }
         else if(sonarModule.sonarScanType == SonarScanType.Ore)
         {
            totalDetectedCount = sonarModule.inRangeResources.Count;//Determines Size of meter.
            int totalLargeResourcesDetected = sonarModule.inRangeResources.Count(x => x.isLargeResourceDeposit);
            int totalSmallResourcesDetected = totalDetectedCount - totalLargeResourcesDetected;
            float totalLargeResourceDensityValue = (totalLargeResourcesDetected * largeDepositDenstiyValue);
            float totalSmallResourceDensityValue = (totalSmallResourcesDetected * smallDepositDensityValue);
            float totalOreDensity = totalLargeResourceDensityValue + totalSmallResourceDensityValue;
            beaconSignalStrengthPercentageText.text = CalculateDensity(totalOreDensity, highDensityThreshold, mediumDensityThreshold,lowDensityThreshold);
         }
         else if(sonarModule.sonarScanType == SonarScanType.Habitat)
         {
            // Habitats weigh 20 each, so one gives LOW, two give 40 (MEDIUM) and four give 80
            // (HIGH).
            totalDetectedCount = sonarModule.inRangeHabitats.Count; //Determines Size of meter.
            float totalHabitatDensity = totalDetectedCount * habitatDensityValue;
            beaconSignalStrengthPercentageText.text = CalculateDensity(totalHabitatDensity, highDensityThreshold, mediumDensityThreshold,lowDensityThreshold);
         }
         else if(sonarModule.sonarScanType == SonarScanType.PointOfInterest)
         {
            totalDetectedCount = sonarModule.inRangePOIs.Count;//Determines Size of meter.
            float totalPOIDensity = totalDetectedCount * poiDensityValue;
            beaconSignalStrengthPercentageText.text = CalculateDensity(totalPOIDensity, highDensityThreshold, mediumDensityThreshold,lowDensityThreshold);
         }
         else if(sonarModule.sonarScanType == SonarScanType.CreepTumor)
         {
            // Tumors are weighted with habitatDensityValue, so they fall into the same bands as
            // habitats.
            totalDetectedCount = sonarModule.InRangeTumors.Count; //Determines Size of meter.
            float totalTumorDensity = totalDetectedCount * habitatDensityValue;
            beaconSignalStrengthPercentageText.text = CalculateDensity(totalTumorDensity, highDensityThreshold,
                mediumDensityThreshold,lowDensityThreshold);
         }

         // Any detected tower in range is necessary, just to make it seem "active" or "necessary"
         float circleSize = 0f;
         // The size is 0.3 plus 0.14 per detection, capped at 1. One detection gives 0.44 and
         // three give 0.72. Five or more reach 1, which is then clamped to 0.98. With no
         // detections the circle scale is 0, unlike the 0.3 used for an invalid placement.
         if (totalDetectedCount > 0)
         {
            // Used to not make it seem like it "grows" proportionately with the amount of detections. 
            circleSize = Mathf.Min(0.3f + (totalDetectedCount * 0.14f), 1f);
         }
         
         // If there is to many detected, it encapsulates the whole meter, just making things unclear.
         if (circleSize > 0.98f)
         {
            circleSize = 0.98f;
         }

         // Update the circle from the the meter.
         detectionCircle.transform.localScale = new Vector3(circleSize, circleSize, circleSize); 
      }

      // A default way for it when the placement is not valid, which is the smallest or the minimum signal generated.
      else
      {
         // No detection data is read here; the meter shows a fixed minimum size and the NONE
         // label.
         detectionCircle.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
         beaconSignalStrengthPercentageText.text = "NONE";
      }
   }

   public void ToggleBiomeEntropyPanel(bool active)
   {
      biomeEntropyPanel.SetActive(active);
   }
}
