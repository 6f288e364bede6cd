/*
 * Shows or hides a TextMeshPro timer label and fills it with a time given in seconds, written as
 * hours and minutes.
 */
using UnityEngine;
using TMPro;

public class MenuControllerScenarioUI : MonoBehaviour
{
    public TMP_Text timeAttackText;
    [Header("Timer")]
    private System.TimeSpan timeSpan;

    public void ActivateTimeAttackText()
    {
        timeAttackText.gameObject.SetActive(true);
    }

    public void DeactivateTimeAttackText()
    {
        timeAttackText.gameObject.SetActive(false);
    }

    public void UpdateTimeAttackText(float t)
    {
        timeSpan = System.TimeSpan.FromSeconds(t);
        // For example, 5400 seconds gives 01:30. Any whole days in the span are left out.
        timeAttackText.text = "Time Remainin: " + timeSpan.ToString("hh':'mm");
    }
}
