/*
 * Shows a message panel for an audio event, taking the localised header from the task's parent
 * objective and the body from the task's own text key.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using TMPro;


public class MenuControllerAudioMessage : MonoBehaviour
{
    public GameObject panel;
    public TMP_Text messageHeader;
    public TMP_Text messageText;

    public void ShowAudioEvent(AudioEventTask eventTask)
    {
        messageHeader.text = LocalizationManager.Localize(eventTask.parentObjective.eventActivateMessage.messageHeaderTextKey);
        messageText.text = LocalizationManager.Localize(eventTask.audioTextKey);
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    /// <summary>
    /// Fades out the shared audio-event source without hiding the panel, which stays up until Hide.
    /// </summary>
    public void OnCancel()
    {
        SceneReferenceController.SR.gameAudioController.audioEventSource.FadeOutAndStop();
    }

}
