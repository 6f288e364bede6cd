using UnityEngine;

/// <summary>How a crew trait is shown: its name and tooltip (localisation keys), icon and colours.</summary>
[System.Serializable]
public class TraitUIStyle
{
    public string displayText;
    public string tooltip;
    public Sprite icon;
    public Color colour = Color.white;
    public Color mutedColour = Color.grey;
    public Color crewIconColour = Color.white;
    public Color passportTextColour = Color.white;
}
