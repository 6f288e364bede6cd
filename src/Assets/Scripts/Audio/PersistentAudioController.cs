/*
 * Holds the menu, interface and heartbeat audio sources. StartFade is a coroutine that other
 * controllers start: it fades a source out, stops it and then restores its volume.
 */
using UnityEngine;
using System.Collections.Generic;
using static Game;
using UnityEngine.UI;

public class PersistentAudioController : MonoBehaviour
{
    public PersistantController persistantController;
    public AudioSource introAudioSource;

    public AudioSource uiHightlightSoundEffect;
    public AudioClip uiHightlightSoundEffectClip;
    public AudioSource uiSelectSoundEffect;
    public Text audioTrackText;

    public AudioSource heartBeatSound;

    public AudioSource mainMenuIntroAudio;
    public AudioSource mainMenuAudio;

    public void Start()
    {
        audioTrackText.text = "";
    }

    public void PlayMainMenuAudio()
    {
        if (persistantController.gameStarted )
        {
            mainMenuAudio.Play();
        }
        else
        {
            mainMenuIntroAudio.Play();
        }
    }
    
    public void GameMusicStart()
    {
    }
    

    void SetHeartBeat()
    {
        if (Time.realtimeSinceStartup < 60)
        {
            heartBeatSound.volume =  UnityEngine.Random.Range(0f, 0.3f);
        }
        else
        {
            heartBeatSound.volume =  UnityEngine.Random.Range(0f, 1f);
        }
        // Passes itself to Invoker.InvokeDelayed with an integer delay of 10 to 29 (the int
        // overload of Random.Range excludes the maximum). After the first real-time minute, the
        // volume cap rises from 0.3 to 1.
        Invoker.InvokeDelayed(SetHeartBeat,UnityEngine.Random.Range(10,30));
    }

    public void PlayUIHighlightSoundEffect()
    {
        uiHightlightSoundEffect.PlayOneShot(uiHightlightSoundEffectClip);
    }

    public void PlaySelectSoundEffect()
    {
        uiSelectSoundEffect.Play();
    }
    
    public System.Collections.IEnumerator StartFade(AudioSource audioSource, float duration, float targetVolume, float waitForSeconds=0)
    {
        float startVolume = audioSource.volume;

        yield return new WaitForSecondsRealtime(waitForSeconds);
        while (audioSource.volume > targetVolume)
        {
            // The fade runs on unscaled time, so it keeps going at the same pace when timeScale is
            // 0. Example: start 0.3 and duration 5 remove 0.06 per second, which reaches 0 after 5
            // seconds.
            audioSource.volume -= startVolume * Time.unscaledDeltaTime / duration;

            yield return null;
        }
        audioSource.Stop();
        audioSource.volume = startVolume;
    }
}
