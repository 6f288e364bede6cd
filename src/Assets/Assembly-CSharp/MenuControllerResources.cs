using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

/// <summary>
/// Contains all related resource functions which manage UI (HUD and Menu) text displays
/// </summary>
public class MenuControllerResources : MonoBehaviour
{
    public MenuController menuController;

    #region Resource Changed Popup
    [Header("Resources Spent Popup")]
    public GameObject resourcesSpentPopup;
    public Image resourcesSpentPopupResourceImage;
    public Text resourcesSpentPopupText;
    public Animator resourcesSpentPopupAnim;
    #endregion

    public GameObject resourceMenu;
    public List<GameObject> resourceAndCrewMenus;
    public List<GameObject> resourceAndCrewButtons;
    private bool resourceMenuOpen = false;

    public MenuGenerator menuGenerator;
    public List<GameObject> resourceCategories;

    [EnumListLookupAttribute(typeof(ResourceType))]
    public List<GameObject> resourceHUDStatItem;

    [Header("Emergency Mode")]
    public GameObject emergencyModePopup;

    /// <summary>
    /// Updates the resource inectory list to the respecive values of the resource
    /// manager global resource values.
    /// </summary>
    public void UpdateResources()
    {
        // Listing i shows allResources[i], so there must be no more listings than resources. The
        // int cast truncates, so 12.9 shows as "12".
        List<ResourceListingBehaviour> resourceListingBehaviourList = menuGenerator.generatedResoureMenuListingBehaviourList;

        for (int i = 0; i < resourceListingBehaviourList.Count; i++)
        {        
            resourceListingBehaviourList[i].resourceAmountText.text = ((int)SceneReferenceController.SR.resourceController.allResources[i]).ToString();
        }
    }

    /// <summary>
    /// Functions to open and close resource inventory menus.
    /// </summary>
    /// <param name="category">The respective category index to open to show the starting resource menu</param>
    public void OpenCloseResourceMenu(int category)
    {
        // Acts as a toggle; the category argument is not used.
        if (resourceMenuOpen == true)
        {
            resourceMenu.SetActive(false);
            resourceMenuOpen = false;
            return;
        }

        if (resourceMenuOpen == false)
        {
            resourceMenu.SetActive(true);
            resourceMenuOpen = true;
        }
    }

    /// <summary>
    /// Displays a popup of cost of operating task based on task   
    /// The costs of doing the task, and the popup is displayed above the mouse position
    /// for a specified time before fading.
    /// </summary>
    /// <param name="costs">Resource cost of task in format [amount,thousandths]</param>
    /// <param name="resourceIndexes">Resource types in index form max 2, [amount,thousandths]</param>
    public void DisplayResourceSpentPopup(int[] costs, int[] resourceIndexes)
    {
        // Only the first cost and the first resource index are shown. An empty costs array shows
        // nothing, and resourceIndexes must not be empty when costs has entries.
        if (costs.Length > 0)
        {
            resourcesSpentPopup.SetActive(true);
            // The popup sits 85 units above the cursor position.
            Vector3 positionOfPopup = new Vector3(Input.mousePosition.x, Input.mousePosition.y + 85, Input.mousePosition.z);
            resourcesSpentPopup.transform.position = positionOfPopup;
            resourcesSpentPopupText.text = costs[0].ToString();
            resourcesSpentPopupResourceImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[resourceIndexes[0]].resourceSprite;
            resourcesSpentPopupAnim.PlayAnim("ResourcesSpentPlay");
            // Invoke runs on scaled time, so the hide is delayed while Time.timeScale is 0.
            Invoke("HideResourcesSpentPopup", 0.9f);
        }
    }

    public void DisplayEmergencyModePopup(ResourceController.EmergencyModeFlags reason)
    {
        // FuelLow takes precedence: when both flags are set only the fuel alert shows, and with no
        // flags nothing shows.
        if (reason.HasFlag(ResourceController.EmergencyModeFlags.FuelLow))
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("", OutcomePanels.EmergencyLowFuel);
        }
        else if (reason.HasFlag(ResourceController.EmergencyModeFlags.CrewSuffocating))
        {            
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("", OutcomePanels.EmergencyCrewSuffocating);
        }
    }
    #region Debug Functions
    /// <summary>
    /// Provides infinite resources for debug testing.
    /// </summary>
    public void InfiniteResources()
    {
        for (int i = 0; i < SceneReferenceController.SR.resourceController.allResources.Count; i++)
        {
            // Adds 9999 of every resource type by index.
            SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(9999, i);
        }
    }
    #endregion

    /// <summary>
    /// Switches the active canvas to the selected resource category.
    /// </summary>
    /// <param name="num">The index of the resource category to change to</param>
    public void SwitchResourceCategory(int num) 
    {
        for (int i = 0; i < resourceCategories.Count; i++)
        {
            resourceCategories[i].SetActive(false);
        }
        // num must be a valid index into resourceCategories; the other categories are hidden
        // first.
        resourceCategories[num].SetActive(true);
    }

    /// <summary>
    /// Discovers a resource from an int value index
    /// </summary>
    /// <param name="resourceIndex">Resource index from enumerator ResourceType</param>
    public void DiscoverResource(int resourceIndex)
    {
        // resourceHUDStatItem is ordered by ResourceType, so the index must fall inside that list.
        // Null entries are skipped, but an index out of range throws.
        Debug.Log("Discover: " + (ResourceType)resourceIndex);
        if (resourceHUDStatItem[resourceIndex] != null)
        {
            resourceHUDStatItem[resourceIndex].SetActive(true);
        }
    }
}
