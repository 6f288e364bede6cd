using Assets.SimpleLocalization;

public static class LocalizationHelper
{
    /// <summary>Localises a key (the game's keys start with '_'); any other text is shown as it is.</summary>
    public static string TryToLocalize(string text) =>
        string.IsNullOrEmpty(text) || !text.StartsWith("_") ? text ?? "" : LocalizationManager.Localize(text);
}
