/*
 * Component that also runs in edit mode and rebuilds the controllable unit manager's submarine
 * cost table from a CSV text asset, one nested list of rows per SubmarineType. A context menu
 * entry opens the cost spreadsheet in a browser.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleLocalization;
using UnityEngine.Networking;
using System;
using Unity.Mathematics;

[ExecuteInEditMode]
public class SubmarineResourceCostCSVImporter : MonoBehaviour
{
    public ControllableUnitManager controllableUnitManager;
    public TextAsset submarineResourceCost;
    public string TableId;

    public int currentNumberOfLevels = 1;

    private const string UrlPattern = @"https://docs.google.com/spreadsheets/d/{0}/export?format=csv&gid={1}";

    public Sheet submarineCostSheet;

    public UnityEngine.Object SaveFolder;

    public void GenerateCSVResourceCost()
    {
        controllableUnitManager.submarineResourceCostList = new List<List<List<int>>>();
        controllableUnitManager.submarineResourceCostList.Clear();

        string[] tempArray = submarineResourceCost.text.Split('\r');


        int numberOfSubmarines = Enum.GetNames(typeof(SubmarineType)).Length;
        int tempStart =  1;
        int tempEnd;

        // Iterate stuff#
        for (int i = 0; i < numberOfSubmarines; i++)
        {
            List<List<int>> tempListList = new List<List<int>>();
            // tempEnd is always tempStart plus one, so each submarine reads exactly one row:
            // submarine 0 reads row 1 after the header, submarine 1 row 2, and the middle list
            // holds a single list.
            tempStart = i + 1;
            tempEnd = tempStart + 1;

            for (int k = tempStart; k < tempEnd; k++)
            {
                // No exception is caught here, so a missing row or non-integer cell stops the
                // rebuild, leaving the manager with only the submarines finished so far.
                string[] tempArray2 = tempArray[k].Split(',');
                List<int> tempList = new List<int>();
                
                // Column 0 holds the row label and is skipped; every later cell must parse as an
                // integer.
                for (int j = 1; j < tempArray2.Length; j++)
                {
                    tempList.Add(int.Parse(tempArray2[j]));
                }
                tempListList.Add(tempList);
            }

            controllableUnitManager.submarineResourceCostList.Add(tempListList);
        }

        Debug.Log("<color=green>Submarine Resource Cost sheet re-generated</color>");
    }

    [ContextMenu("Open Building Cost Spreadsheet")]
    public void OpenSpreadSheet()
    {
        Application.OpenURL("https://docs.google.com/spreadsheets/d/SUBMARINE_COST_SPREADSHEET_ID/edit#gid=0");
    }
}
