using UnityEngine;

/// <summary>A scenario made by the developers: its settings as a data asset.</summary>
[CreateAssetMenu(fileName = "Scenario", menuName = "ScriptableObjects/Scenario", order = 1)]
public class ScenarioScriptableObject : ScriptableObject
{
    public CustomScenarioSettings customScenarioSettings;
}
