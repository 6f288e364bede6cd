using System.Collections.Generic;
using UnityEngine;

/// <summary>An entry of the prefab manager's building list: the prefab, its module and what the build menu shows for it.</summary>
[System.Serializable]
public class BuildingPrefab
{
    public GameObject gameObject;
    public BuildingModule buildingModule;
    public Sprite buildingSelectionSprite;
    public bool excludeFromBuildingList;
    public TechTreeItem techTreeItem;
    public List<BuildingFunctionItem> buildingFunctionItems = new List<BuildingFunctionItem>();

    public Sprite buildingIcon => buildingSelectionSprite;
}
