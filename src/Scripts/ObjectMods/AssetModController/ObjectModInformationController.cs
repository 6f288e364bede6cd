/*
 * Shows the function panel at the index the dropdown reports and hides all others.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectModInformationController : MonoBehaviour
{
    public List<GameObject> functionPanels;
    private enum FunctionPanelType
    {
        GeneratePower,
        GenerateOxygen

    }

    public void OnValueChangedFunctionDropDown(int functionIndex)
    {
        for (int i = 0; i < functionPanels.Count; i++)
        {
            if(i != functionIndex)
            {
                functionPanels[i].SetActive(false);
            }
        }
        // An index outside functionPanels throws here, after every panel has already been hidden.
        functionPanels[functionIndex].SetActive(true);
    }
}
