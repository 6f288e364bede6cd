/*
 * Drives one sample entry in a lab list: each Set method shows exactly one of four state objects
 * and hides the other three, and SetAnimal and SetProgress fill the name and percentage labels.
 */
using TMPro;
using UnityEngine;

public class DestroyedLabSampleItem : MonoBehaviour
{
    public GameObject activeObj;
    public GameObject availableObj;
    public GameObject inProgressObj;
    public GameObject unAvailableObj;
    public TMP_Text nameText;
    public TMP_Text progressText;

    /// <summary>
    /// Any one of the four state calls fully sets the state, so no earlier call needs undoing
    /// first.
    /// </summary>
    public void SetActive()
    {
        activeObj.SetActive(true);
        availableObj.SetActive(false);
        unAvailableObj.SetActive(false);
        inProgressObj.SetActive(false);
    }

    public void SetAvailable()
    {
        activeObj.SetActive(false);
        availableObj.SetActive(true);
        unAvailableObj.SetActive(false);
        inProgressObj.SetActive(false);
    }

    public void SetDisabledInProgress()
    {
        activeObj.SetActive(false);
        availableObj.SetActive(false);
        unAvailableObj.SetActive(false);
        inProgressObj.SetActive(true);
    }
    
    public void SetDisabledNoSamples()
    {
        activeObj.SetActive(false);
        availableObj.SetActive(false);
        unAvailableObj.SetActive(true);
        inProgressObj.SetActive(false);
    }

    public void SetAnimal(string animalName)
    {
        nameText.text = animalName;
    }

    public void SetProgress(float progress)
    {
        // Expects a fraction, not a percentage: 0.456 becomes 45.6, which rounds to 46 and shows
        // "46%".
        progressText.text = $"{Mathf.RoundToInt(progress * 100)}%";
    }
}
