using System.Collections.Generic;

/// <summary>The order of the buildings shown under one category of the build menu.</summary>
[System.Serializable]
public class BuildingCategoryOrder
{
    public BuildingCategoryEnum buildingCategoryEnum;
    public List<BuildingTypesEnum> buildingTypesOrder = new List<BuildingTypesEnum>();
}
