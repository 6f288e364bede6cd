/*
 * Plays queued audio events one at a time through a single AudioSource. Play starts a task at once
 * when nothing is paused, playing or waiting, and otherwise queues it; a loop started in Start
 * retries the queue once per second. Each playback ducks the game music, shows the message UI and
 * plays the event clip plus any music. A watcher coroutine then calls FinishPlayback, which raises
 * OnPlaybackFinished with the task's id, restores the music and hides the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioSourceWithFinishedCallback : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioSource messageReceived;
    public Action<string> OnPlaybackFinished;

    private const float FadeTime = 0.3f;
    
    private Queue<AudioEventTask> audioTaskQueue = new Queue<AudioEventTask>();
    private AudioEventTask currentAudioTask;
    private bool _paused;
    /// <summary>
    /// Handles kept so the watcher can be cancelled before FinishPlayback is called directly, and
    /// the fade before it stops a newly started clip.
    /// </summary>
    private IEnumerator _waitForPlaybackFinished;
    private IEnumerator _fadeOut;

    private float _lastOneOffPlayTime = 0;
    private const float OneOffReplayCooldown = 15f;

    private WaitForSeconds processQueueDelay = new WaitForSeconds(1f);

    public bool IsPlaying => audioSource.isPlaying;

    private void Update()
    {
        // A change is detected against the menu's gamePaused flag, but the cached value is copied
        // from the time controller's paused flag.
        if (_paused != SceneReferenceController.SR.menuControllerGameStart.gamePaused)
        {
	        _paused = SceneReferenceController.SR.timeController.paused;
	        if (_paused)
	        {
	            audioSource.Pause();
	            SceneReferenceController.SR.gameAudioController.audioEventMusicSource.Pause();
	        }
	        else
	        {
	            audioSource.UnPause();
	            SceneReferenceController.SR.gameAudioController.audioEventMusicSource.UnPause();
	        }   
        }
    }

    private IEnumerator Start()
    {
        // Runs for the component's lifetime; an exception from TryPlayNext is swallowed, so
        // polling continues every second.
        while (true)
        {
            try
            {
                TryPlayNext();
            }
            catch (Exception ex)
            {
            }
            yield return processQueueDelay;
        }
    }

    public void Play(AudioEventTask audioEventTask)
    {
        // Queueing whenever anything already waits keeps first-in first-out order, so a new task
        // never overtakes queued ones.
        if (_paused || audioSource.isPlaying || audioTaskQueue.Count > 0)
        {
            audioTaskQueue.Enqueue(audioEventTask);
        }
        else
        {
            StartPlayback(audioEventTask);
        }
    }

    public void PlayOneOff(AudioClip audioClip)
    {
        if (audioSource.isPlaying || audioTaskQueue.Count > 0)
        {
	        return;
        }

        // The timer starts at 0, so one-offs in the first 15 seconds are ignored; after one at
        // t=100, calls before t=115 do nothing. One-offs set no current task and raise no
        // callback.
        if (Time.time < _lastOneOffPlayTime + OneOffReplayCooldown)
        {
	        return;
        }

        _lastOneOffPlayTime = Time.time;
        audioSource.PlayOneShot(audioClip);
        messageReceived.Play();
    }

    public void FadeOutAndStop()
    {
        if (audioSource.isPlaying)
        {
            // Cancelling the watcher keeps FinishPlayback from running twice; the finished
            // callback fires now, before the 0.3 s fade.
            if (_waitForPlaybackFinished != null) StopCoroutine(_waitForPlaybackFinished);
            FinishPlayback();

            _fadeOut = FadeOut();
            StartCoroutine(_fadeOut);
        }
    }

    public void StopInstantly()
    {
        if (audioSource.isPlaying)
        {
            if (_waitForPlaybackFinished != null) StopCoroutine(_waitForPlaybackFinished);
            FinishPlayback();
        }

        audioSource.Stop();
        currentAudioTask = null;
    }

    private void TryPlayNext()
    {
        if (_paused)
        {
            return;
        }
        
        if (!audioSource.isPlaying && audioTaskQueue.Count > 0)
        {
            StartPlayback(audioTaskQueue.Dequeue());
        }
    }

    private void StartPlayback(AudioEventTask audioEventTask)
    {
        currentAudioTask = audioEventTask;
        SceneReferenceController.SR.gameAudioController.DropMusicAudio();

        SceneReferenceController.SR.menuController.MenuControllerAudioMessage.ShowAudioEvent(audioEventTask);

        // A fade left running would lower this new clip's volume and then stop it, so it is
        // cancelled and the volume is reset.
        if (_fadeOut != null) StopCoroutine(_fadeOut);
        audioSource.volume = 1f;
        audioSource.PlayOneShot(audioEventTask.audio);
        if (audioEventTask.music != null)
        {
            SceneReferenceController.SR.gameAudioController.audioEventMusicSource.PlayOneShot(audioEventTask.music);
        }
        messageReceived.Play();
        _waitForPlaybackFinished = CheckForPlaybackFinished();
        StartCoroutine(_waitForPlaybackFinished);
    }

    private IEnumerator CheckForPlaybackFinished()
    {
        // Waiting through a pause keeps a paused clip from being taken as finished.
        while (_paused || audioSource.isPlaying)
        {
            yield return null;
        }
        
        FinishPlayback();
    }

    private void FinishPlayback()
    {
        if (currentAudioTask != null) OnPlaybackFinished?.Invoke(currentAudioTask.uniqueId);
        SceneReferenceController.SR.gameAudioController.RestoreMusicAudio();
        SceneReferenceController.SR.menuController.MenuControllerAudioMessage.Hide();
        currentAudioTask = null;
    }

    private IEnumerator FadeOut()
    {
        float time = 0f;
        float volume = audioSource.volume;

        while (time < FadeTime)
        {
            time += Time.deltaTime;
            // Falls linearly from the starting volume to 0: starting from 1, the volume is 0.5
            // after 0.15 s.
            audioSource.volume = Mathf.Lerp(volume, 0, Mathf.Clamp01(time / FadeTime));
            yield return null;
        }

        audioSource.Stop();
        audioSource.volume = 1f;
    }
}
