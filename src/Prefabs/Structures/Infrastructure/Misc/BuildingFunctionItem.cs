/// <summary>
/// Serializable description of one building function, with its resource amount held as text.
/// </summary>
[System.Serializable]
public class BuildingFunctionItem
{
    public BuildingFunctionType buildingFunctionType;
    public string description;
    public ResourceType resourceType;
    public string amount;
    public bool isPercentage;
}
