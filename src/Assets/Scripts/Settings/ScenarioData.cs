using System;
using UnityEngine.Rendering;

/// <summary>
/// Pairs a CustomScenarioSettings object with an integer index, both read and written through plain
/// properties.
/// </summary>
[Serializable]
public class SelectedElement
{
    private CustomScenarioSettings _settings;
    private int _index;
    public CustomScenarioSettings settings
    {
        get { return _settings; }
        set { _settings = value; }
    }
    public int index
    {
        get { return _index; }
        set { _index = value; }
    }
    /// <summary>
    /// Keeps the given settings reference as passed; a null is not rejected.
    /// </summary>
    public SelectedElement(CustomScenarioSettings settings, int index)
    {
        _settings = settings;
        _index = index;
    }
    /// <summary>
    /// Starts with a new settings object at index zero, so settings is non-null until set
    /// otherwise.
    /// </summary>
    public SelectedElement()
    {
        _settings = new();
        _index = 0;
    }
}
