/*
 * A ScriptableObject describing one tech tree entry: its unlock state, ID, cost, grid position,
 * display text, prerequisite items and the TechTreeUnlock effects it triggers. The cost property
 * halves the stored cost while breakthroughApplied is set. Setting HiddenInTechTree also refreshes
 * the linked UI object when one is assigned. SaveData and LoadData carry only the state, ID,
 * hidden flag and breakthrough flag, so cost, layout and text stay as authored in the asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TechTree Item", menuName = "ScriptableObjects/TechTree Item", order = 1)]
public class TechTreeItem : ScriptableObject, ISaveable
{
    [Header("Unlock Settings")]
    public ItemState itemState;
    /// <summary>
    /// TechTreeSCManager sets this to the item's index in its list, and UpgradeController looks
    /// upgrade items up by it.
    /// </summary>
    public int itemID;

    public float sciencePointCostToUnlock;
    /// <summary>
    /// The stored cost is never changed by the breakthrough, only the value read back: a stored 300
    /// reads as 150 while the flag is set, and 300 again once it is cleared.
    /// </summary>
    public float SciencePointCostToUnlock 
    { 
        get 
        { 
            if(breakthroughApplied)
            {
                // Float division, so an odd cost such as 25 reads as 12.5.
                return sciencePointCostToUnlock / 2;
            }
            else
            {
                return sciencePointCostToUnlock;
            }
        } 
        set 
        { 
            sciencePointCostToUnlock = value; 
        } 
    }
    public bool unlockRequiredForAchievement; //this is used to check tech tree milestones, the rewards for which should depend on items that do not have a required effect for achievements, in cases where balance changes.

    [HideInInspector]
    public bool breakthroughApplied;

    [SerializeField]
    [Header("Bool allowing items to be Shown/Hidden in Tech Tree")]
    private bool hiddenInTechTree;
    public bool HiddenInTechTree
    {
        get
        {
            return hiddenInTechTree;
        }
        set
        {
            // The field is written before the UI refresh; LoadData writes the backing field
            // directly and so triggers no refresh.
            hiddenInTechTree = value;
            if (techTreeUIObjectRef)
            {
                techTreeUIObjectRef.ShowHideItem();
            }
        }
    }

    /// <summary>
    /// These Range limits only bound inspector input; code can write other values, and
    /// TechTreeSCManager pulls rows above 6 back to 6.
    /// </summary>
    [Range(0, 6)]public int techTreeRowNumber = 1;
    [Range(0, 2)] public int techTreeColumnNumber = 1;
    [Header("Item Position")][Range(0, 2)] public int techTreeTierNum;

    [Header("Item Information")]
    public string itemName;
    public string itemShortDescription;
    public string itemDetailedDescription;
    public string itemMultiplierValue;
    public TechTreeItemType techTreeItemType;
    public TechTreeCategory techTreeCategory;


    [Header("Related Buildings IDs")]
    public List<TechTreeItem> prerequisiteTechTreeItems;

    [Header("UI Object Reference")]
    public TechTreeUIObject techTreeUIObjectRef;

    [Header("Unlock Functionality")]
    public TechTreeUnlock[] techTreeUnlock;

    [System.Serializable]
    public struct SavableEntityData
    {
        public ItemState itemState;
        public int itemID;

        public int prefabReferenceID;

        public bool hiddenInTechTree;

        public bool breakthroughApplied;
    }

    public void LoadData(object loadData)
    {
        // The cast throws InvalidCastException unless loadData is a boxed SavableEntityData.
        var data = (SavableEntityData)loadData;
        itemState = data.itemState;
        itemID = data.itemID;
        hiddenInTechTree = data.hiddenInTechTree;
        breakthroughApplied = data.breakthroughApplied;
    }

    public object SaveData()
    {
        var data = new SavableEntityData
        {
            itemState = itemState,
            itemID = itemID,
            hiddenInTechTree = hiddenInTechTree,
            breakthroughApplied = breakthroughApplied
        };

        return data;
    }
}
