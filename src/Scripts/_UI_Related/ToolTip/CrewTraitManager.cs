/*
 * Maps each ECATrait value to its UI presentation by looking up one TraitUIStyle per trait and
 * returning its localized text or tooltip, its icon and its colours.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary> Singleton Manager that Holds Crew Trait UI Style data and provides utility methods to retreieve information about Traits </summary>
public class CrewTraitManager : MonoBehaviour
{
    /// <summary>
    /// Every getter indexes this array with (int)trait, so the entries must follow the ECATrait
    /// order, and a trait value past the array length throws IndexOutOfRangeException.
    /// </summary>
    public TraitUIStyle[] traitUIStyles;

    public string GetTraitText(ECATrait trait)
    {
        return Assets.SimpleLocalization.LocalizationManager.Localize(traitUIStyles[(int)trait].displayText);
    }

    public bool HasToolTip(ECATrait trait)
    {
        return !string.IsNullOrEmpty(traitUIStyles[(int)trait].tooltip);
    }

    public string GetTraitTooltip(ECATrait trait)
    {
        // A null or empty tooltip key falls back to the localized display text instead.
        if (HasToolTip(trait))
        {
            return Assets.SimpleLocalization.LocalizationManager.Localize(traitUIStyles[(int)trait].tooltip);
        }
        
        return GetTraitText(trait);
    }

    public Sprite GetTraitIcon(ECATrait trait)
    {
        return traitUIStyles[(int)trait].icon;
    }

    public Color GetTraitColour(ECATrait trait)
    {
        return traitUIStyles[(int)trait].colour;
    }

    public Color GetMutedTraitColour(ECATrait trait)
    {
        return traitUIStyles[(int)trait].mutedColour;
    }

    public Color GetTraitCrewIconColour(ECATrait trait)
    {
        return traitUIStyles[(int)trait].crewIconColour;
    }

    public Color GetPassportTextColour(ECATrait trait)
    {
        return traitUIStyles[(int)trait].passportTextColour;
    }
}
