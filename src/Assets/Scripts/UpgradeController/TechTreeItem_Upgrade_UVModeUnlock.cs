/// <summary>
/// Upgrade item type that adds no members to TechTreeUpgradeItem.
/// </summary>
public class UVModeUnlockUpgrade : TechTreeUpgradeItem
{

}
