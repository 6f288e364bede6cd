/*
 * Stores a crew count from an event-style callback and asks the lens menu to refresh its crew
 * texts.
 */
using UnityEngine;
using TMPro;

public class CrewLensInfo : MonoBehaviour
{
	[SerializeField] public TextMeshProUGUI crewCategory;
	public int amount = 0;

    public void UpdateAmount(object sender, int count)
    {
        amount = count;
        SceneReferenceController.SR.menuController.menuControllerLenses.SetCrewLensTexts();
    }
}
