/// <summary>What a vehicle's button in the vehicle factory menu shows.</summary>
public enum VehicleSelectionUIState
{
    Locked,
    Unlocked,
    Selected
}
