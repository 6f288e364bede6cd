/*
 * Shows or hides the biomass sub-panel, and refreshes its fauna readout from the building module's
 * snapped habitat and its power readout from the module's grid and generator.
 */
using UnityEngine;

public class BiomassGeneratorUI : MonoBehaviour
{
    public GameObject biomassSubPanel;
    
    public PowerUI biomassPowerUI;
    public FaunaInfoPrefab biomassFaunaInfo;

    public void ToggleBiomassPanel(bool active)
    {
        biomassSubPanel.SetActive(active);
    }

    public void UpdateBiomassUI(BuildingModule bm)
    {
        biomassFaunaInfo.UpdateUI(bm.snappedHabitat);
        biomassPowerUI.UpdatePowerUI(bm.powerGridRef, bm.powerGeneratorModule);
    }
}
