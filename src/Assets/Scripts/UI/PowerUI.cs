/*
 * Writes a generator's output and its grid's totals into text fields. The output reads +value only
 * when the building is fully functional, and ??? otherwise.
 */
using System;
using TMPro;
using UnityEngine;

[Serializable]
public class PowerUI
{
    [SerializeField] private TMP_Text powerOutput;
    [SerializeField] private TMP_Text powerGrid;
    [SerializeField] private TMP_Text totalPowerGridOutput;
    [SerializeField] private TMP_Text totalPowerGridDemand;

    public void UpdatePowerUI(PowerGrid pg, PowerGeneratorModule pgm)
    {
        if (pgm.buildingModule.FullyFunctional)
            powerOutput.text = $"+{pgm.PowerOutput}";
        else
            powerOutput.text = "???";
        
        var powerGridIndex = pg.powerGridName;
        // Shows only the last character of the grid name, so the name must be non-empty or
        // Substring throws.
        powerGrid.text = powerGridIndex.Substring(powerGridIndex.Length - 1);

        totalPowerGridOutput.text = $"{pg.totalGridPowerOutput}";
        totalPowerGridDemand.text = $"{pg.totalGridPowerDemand}";
    }
}
