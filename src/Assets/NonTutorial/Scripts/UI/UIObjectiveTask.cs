/*
 * Marks one objective step done by setting its flag, turning its text green and showing the
 * completion image; nothing here reverts it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIObjectiveTask : MonoBehaviour
{
    public Image isCompletedImage;
    public bool isCompleted;
    public TextMeshProUGUI stepText;

    public void CompleteTask()
    {
        isCompleted = true;
        stepText.color = Color.green;
        isCompletedImage.gameObject.SetActive(true);
    }
}
