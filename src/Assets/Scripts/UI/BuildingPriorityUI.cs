/*
 * Shows a building's crew priority as one highlighted indicator plus a three-entry dropdown, with
 * the dropdown order reversed from the priority value. Start fills the localized options.
 * SetPriority does nothing unless SetCrewDisplay(true) has been called first.
 */
using System;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class BuildingPriorityUI : MonoBehaviour
{
    public GameObject[] priorityDisplay;
    public GameObject noCrew;
    public TMP_Dropdown dropdown;

    public Action<int> OnPriorityChanged;

    private bool _showCrew;

    private void Start()
    {
        dropdown.options = new List<TMP_Dropdown.OptionData>
        {
            new() { text = LocalizationManager.Localize("_HighPriority") },
            new() { text = LocalizationManager.Localize("_MediumPriority") },
            new() { text = LocalizationManager.Localize("_LowPriority") }
        };
        
        dropdown.onValueChanged.AddListener(OnPrioritySet);
    }

    public void SetCrewDisplay(bool showCrew)
    {
        _showCrew = showCrew;
        noCrew.SetActive(!_showCrew);
        if (_showCrew) return;
        foreach (var obj in priorityDisplay) obj.SetActive(false);
    }

    public void SetPriority(int priority)
    {
        if (!_showCrew) return;
        priority = Mathf.Clamp(priority, 0, 2);

        for (var i = 0; i < priorityDisplay.Length; i++) 
            priorityDisplay[i].SetActive(i == priority);

        // Priority maps to dropdown index 2 - priority, so priority 2 selects High (index 0).
        // SetValueWithoutNotify keeps this from firing OnPrioritySet back.
        var opposite = 2 - priority;
        dropdown.SetValueWithoutNotify(opposite);
    }
    
    private void OnPrioritySet(int index)
    {
        // Reverses the index the same way; for example, picking index 0 (High) reports priority 2.
        var opposite = 2 - index;
        opposite = Mathf.Clamp(opposite, 0, 2);
        OnPriorityChanged?.Invoke(opposite);
    }
}
