/*
 * Component that also runs in edit mode and rebuilds the building manager's cost table from a CSV
 * text asset, one list of integers per BuildingTypesEnum value. A context menu entry opens the
 * cost spreadsheet in a browser.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleLocalization;
using UnityEngine.Networking;
using System;
using Unity.Mathematics;

[ExecuteInEditMode]
public class BuildingResourceCostCSVImporter : MonoBehaviour
{
    public BuildingManager buildingManager;
    public TextAsset buildingResourceCost;
    public string TableId;

    private const string UrlPattern = @"https://docs.google.com/spreadsheets/d/{0}/export?format=csv&gid={1}";

    public Sheet buildingCostSheet;

    public UnityEngine.Object SaveFolder;

    public void GenerateCSVResourceCost()
    {
        buildingManager.buildingCostList = new List<List<int>>();
        buildingManager.buildingCostList.Clear();

        // Rows are split on carriage return, so with CRLF text each later row starts with a
        // newline; that lands in column 0, the row label, which the inner loop skips.
        string[] tempArray = buildingResourceCost.text.Split('\r');
        int numberOfBuildings = Enum.GetNames(typeof(BuildingTypesEnum)).Length;


        // Iterate stuff#
        for (int i = 1; i < numberOfBuildings + 1; i++)
        {
            List<int> tempList = new List<int>();
            try
            {
                string[] tempArray2 = tempArray[i].Split(',');
                for (int j = 1; j < tempArray2.Length; j++)
                {
                    tempList.Add(int.Parse(tempArray2[j]));
                }
            }
            catch
            {
                // A missing row or non-integer cell logs the building and row index; whatever
                // parsed before the error is still added, so the outer list keeps one entry per
                // building.
                Debug.LogError(string.Format("Error Generating Building Resource Costs, data does not exist. {0} Index: ", ((BuildingTypesEnum)(i - 1))) + i);
            }

            buildingManager.buildingCostList.Add(tempList);            
        }

        Debug.Log("<color=green>Building Resource Cost sheet re-generated</color>");
    }

    [ContextMenu("Open Building Cost Spreadsheet")]
    public void OpenSpreadSheet()
    {
        Application.OpenURL("https://docs.google.com/spreadsheets/d/BUILDING_COST_SPREADSHEET_ID/edit#gid=0");
    }
}
