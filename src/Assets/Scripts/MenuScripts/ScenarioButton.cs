using UnityEngine;

/// <summary>A scenario listed in the scenario menu: its settings, the file it was read from (custom scenarios) and the manager to select it with.</summary>
public class ScenarioButton : MonoBehaviour
{
    public CustomScenarioSettings customScenarioSettings;
    public ScenarioManager scenarioManager;
    public string path;
}
