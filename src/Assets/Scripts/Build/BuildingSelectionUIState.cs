/// <summary>What a building's button in the build menu shows.</summary>
public enum BuildingSelectionUIState
{
    /// <summary>
    /// An enum holds a single value, so Selected replaces Unlocked rather than adding to it.
    /// </summary>
    Locked,
    Unlocked,
    Selected
}
