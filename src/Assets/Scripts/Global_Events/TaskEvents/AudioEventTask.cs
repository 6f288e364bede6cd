/*
 * Plays the task's audio clip through the game's audio event source and completes when that source
 * reports playback finished for this task's uniqueId. With no clip set, it completes immediately.
 * While the clip plays, the task sits in the event manager's audioEventsPlaying list, and
 * TaskComplete removes it from that list before base completion.
 */
using UnityEngine;


public class AudioEventTask : EventTaskBase
{
    #region Audio
    public AudioClip audio;

    public AudioClip music;
    #endregion Audio

    public override void TaskEnter()
    {
        if (audio == null)
        {
            TaskComplete();
            return;
        }
        SceneReferenceController.SR.gameAudioController.audioEventSource.OnPlaybackFinished += OnPlaybackFinished;
        SceneReferenceController.SR.gameAudioController.audioEventSource.Play(this);

        SceneReferenceController.SR.eventManager.audioEventsPlaying.Add(this);
    }

    private void OnPlaybackFinished(string taskId)
    {
        // Finish notifications for other tasks are ignored and the subscription is kept.
        if (taskId != uniqueId)
        {
            return;
        }

        SceneReferenceController.SR.gameAudioController.audioEventSource.OnPlaybackFinished -= OnPlaybackFinished;
        this.TaskComplete();
    }
    public override void TaskComplete()
    {
        SceneReferenceController.SR.eventManager.audioEventsPlaying.Remove(this);
        base.TaskComplete();
    }
}
