/*
 * Plays game sound effects from inspector-assigned AudioSources and runs music that follows a
 * tension score. PlayFirstMusicTrackAfterIntro starts the opening track and a tick that lowers
 * tension. It also subscribes to threat wave and emergency mode events, which raise or lower
 * tension. Each write to TensionScore is clamped to 0–100. Once the score has moved more than 10
 * from its value at the last switch, a track is picked from the low, medium or high list, and the
 * old track fades out through PersistentAudioController.StartFade. Each track schedules the next
 * pick 5 seconds before its clip ends. Update advances the tunnel sound timer and runs the
 * per-frame actions queued by PlayAudioSection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Game;
using PrimeTween;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;

/// <summary>
/// Class <c>GameAudioController</c> is responsible for enacting audio effects instigated throughout the game
/// </summary>
public class GameAudioController : MonoBehaviour
{
    public AudioMixerGroup audioMixerGroup;
    /// <summary>
    /// Starts at 20, below the medium threshold of 30, so the first random pick comes from the
    /// low-tension list unless events push the score up first.
    /// </summary>
    private int tensionScore = 20;
    /// <summary>
    /// Score recorded at the last track switch; CheckIfNewTrackShouldPlay measures drift against
    /// it.
    /// </summary>
    private int previousTrackTensionScore = 20;

    [Header("Audio Sources")]
    [Header("BuildingSelectMenu")]
    public AudioSource buildingSelectMenuAudio;
    
    [Header("Building Placement")]
    public AudioSource placeBuildingAudio;
    public AudioSource placeBuildingOnStackAudio;
    public AudioSource invalidBuildingPlacementAudio;
    
    public AudioSource SelectBuildingForConstructionAudio;
    
    [Header("Building Misc")]
    public AudioSource buildingOnAudio;
    public AudioSource buildingOffAudio;
    public AudioSource destroyBuildingAudio;

    [Header("Power")]
    public AudioSource placePowerLineAudio;
    public AudioSource powerConnectionAudio;

    [Header("Tunnels")]
    public AudioSource tunnelInitialConnectionAudio;
    public AudioSource tunnelConnectionAudio;
    public AudioSource tunnelMoveSectionAudio;
    public AudioClip tunnelMoveSectionAudioClip;
    /// <summary>
    /// Grows by unscaled time in Update and by 0.01 per PlayTunnelMovementAudio call. The clip
    /// plays only after the value passes 0.075, which spaces out rapid repeated calls.
    /// </summary>
    private float timeSinceLastTunnelMoveSectionPlayed = 0f;

    [Header("The Threat")]
    public List<AudioSource> threatVocalSound;
    public AudioSource threatAttackEffect;
    public AudioSource threatActive;
    public AudioSource threatWaveStart;
    public AudioSource activateUVMode;
    public AudioSource attackImpactSound;
    public AudioSource[] attackImpactSounds;

    public AudioSource waveBGMusic;

    [Header("Objectives")] 
    public AudioSource ObjectiveCompleteAudio;
    public AudioSource ObjectiveTaskCompleteAudio;
    public AudioSource ObjectiveRecievedAudio;
    public AudioSource openEventAudioSource;

    [Header("Crew")]
    public AudioSource AddCrewAudio;

    

    [Header("Genetics")] 
    public AudioSource compileSequenceAudio;
    public AudioSource extractGenomeAudio;
    public AudioSource addGenomeToSequenceAudio;
    public AudioSource beginCloningAudio;
    
    [Header("Genetics")] 
    public AudioSource beginExpeditionAudio;
    
    
    [Header("Research")] 
    public AudioSource completeResearchAudio;
    public AudioSource completeResearchTierAudio;

    [Header("Audio Clips")] 
    public AudioSource cameraMovementAudio;
    public AudioSource biomeDiscoveryAudio;

    public AudioSource emergencyModeAudio;
    
    [Header("Emergent Event")]
    public AudioSource emergentEventAudio;

    [Header("Music")] 
    public List<AudioSource> musicAudioSources;
    private bool isTrackCurrentlyPlaying = false;
    public List<AudioSource> mediumTensionAudioSources;
    public List<AudioSource> highTensionAudioSources;

    public AudioSource gameStartMusicAudioSource;
    
    private AudioSource currentMusicAudioSource = null;
    private AudioSource previousMusicAudioSource = null;
    private int audioSourceIndex;
    /// <summary>
    /// Handles kept so PlayRandomTrack can stop the tick, the pending track end and an unfinished
    /// fade before it starts new ones.
    /// </summary>
    private Coroutine tickCoroutine = null;
    private Coroutine trackEndedCoroutine = null;
    private Coroutine fadeCoroutine = null;
    
    [Header("Cinematic")] 
    public AudioSource cinematicBiomeDiscovery;

    /// <summary>
    /// Per-frame callbacks added by PlayAudioSection. Each callback removes itself from the list
    /// when its section ends.
    /// </summary>
    private List<Action> updateActions = new List<Action>();

    [Header("Selection")]
    public AudioSource[] buildingSelectionAudioSources;
    
    [Header("AudioEvent")]
    public AudioSourceWithFinishedCallback audioEventSource;
    public AudioSource audioEventMusicSource;

    [Header("Confirmation")] 
    public AudioSource endGameConfirmationAudioSource;
    public AudioClip confirmationAudioVO;
    private int TensionScore
    {
        get => tensionScore;

        // Every write is clamped and then checked for a track change, so += and -= from events or
        // Tick can switch music at once. Example: 95 + 40 stores 100.
        set
        {
            tensionScore = value;
            if (tensionScore < 0)
            {
                tensionScore = 0;
            }
            
            if (tensionScore > 100)
            {
                tensionScore = 100;
            }
            CheckIfNewTrackShouldPlay();    
        }
    }
    public void PlayFirstMusicTrackAfterIntro()
    {
        // This runs before Tick starts because PlaySpecificTrack calls StopAllCoroutines, which
        // would cancel a tick started earlier.
        PlaySpecificTrack(gameStartMusicAudioSource);
        tickCoroutine = StartCoroutine(Tick());
        // A threat wave event moves tension by +40 or −20, and emergency mode moves it by +20 or
        // −10, depending on the bool passed.
        SceneReferenceController.SR.threatManager.OnThreatWaveAttack += UpdateTensionScoreLarge;
        SceneReferenceController.SR.resourceController.EmergencyModeActivateEventHandler += UpdateTensionScoreMedium;
    }

    private IEnumerator Tick()
    {
        while (true)
        {
            // WaitForSeconds uses scaled time, so tension does not decay while timeScale is 0.
            // From 20 with no events, 11 ticks (165 seconds) bring it to 9, which triggers a
            // switch.
            yield return new WaitForSeconds(15);
            TensionScore -= 1;
        }
    }

    public void UpdateTensionScoreLarge(object sender, bool value)
    {
        if (value)
        {
            TensionScore += 40;    
        }
        else
        {
            TensionScore -= 20;
        }
    }

    public void UpdateTensionScoreMedium(object sender, bool value)
    {
        if (value)
        {
            TensionScore += 20;    
        }
        else
        {
            TensionScore -= 10;
        }
    }
    

    public void UpdateTensionScoreSmall(object sender, bool value)
    {
        if (value)
        {
            TensionScore += 3;    
        }
        else
        {
            TensionScore -= 3;
        }
    }
    
    private void CheckIfNewTrackShouldPlay()
    {
        // With a previous score of 20, the score must reach 31 or drop to 9 to switch. Example:
        // one threat wave takes 20 to 60, records 60 and picks from the high-tension list.
        if (Mathf.Abs(TensionScore - previousTrackTensionScore) > 10)
        {
            previousTrackTensionScore = TensionScore;
            PlayRandomTrack();
        }
    }

    private void PlaySpecificTrack(AudioSource audioSource)
    {
        isTrackCurrentlyPlaying = true;
        // Cancels every coroutine on this component, including any Tick, TrackEnded or earlier
        // fade, before the new fade and track start.
        StopAllCoroutines();

        if (currentMusicAudioSource != null)
        {
            previousMusicAudioSource = currentMusicAudioSource;
            StartCoroutine(SceneReferenceController.SR.persistentAudioController.StartFade(previousMusicAudioSource,5f,0f,0));
        }

        audioSource.Play();
        currentMusicAudioSource = audioSource;
        // Fires 5 seconds before the clip ends so the next pick overlaps this track's 5-second
        // fade-out. For clips shorter than 5 seconds the wait is negative and ends immediately.
        trackEndedCoroutine = StartCoroutine(TrackEnded(audioSource.clip.length - 5));
        
    }

    private void PlayRandomTrack()
    {
        isTrackCurrentlyPlaying = true;
        // Stopping both timers keeps two schedulers from triggering overlapping switches. Tick is
        // restarted at the end, so its 15-second countdown begins again.
        if (tickCoroutine != null) StopCoroutine(tickCoroutine);
        if (trackEndedCoroutine != null) StopCoroutine(trackEndedCoroutine);

        if (currentMusicAudioSource != null)
        {
            // An unfinished fade is cancelled and its source stopped outright, so only one old
            // track fades at a time.
            if (fadeCoroutine != null) { StopCoroutine(fadeCoroutine); previousMusicAudioSource.Stop(); }
            previousMusicAudioSource = currentMusicAudioSource;
            fadeCoroutine = StartCoroutine(SceneReferenceController.SR.persistentAudioController.StartFade(previousMusicAudioSource,5f,0f,0));
        }
        
        // Bands are below 30 for low, 30–49 for medium, and 50 and above for high.
        if (TensionScore < 30)
        {
            // IndexOf returns −1 when the faded track came from a different list, which leaves
            // every index eligible. Otherwise the same track is not chosen twice in a row.
            int newMusicTrackIndex = RandomExcept(0,musicAudioSources.Count,musicAudioSources.IndexOf(previousMusicAudioSource));
            musicAudioSources[newMusicTrackIndex].Play();
            // Volume is set on every pick so the source starts at 0.3 whatever level it was left
            // at.
            musicAudioSources[newMusicTrackIndex].volume = 0.3f;
            
            currentMusicAudioSource = musicAudioSources[newMusicTrackIndex];
            trackEndedCoroutine = StartCoroutine(TrackEnded(musicAudioSources[newMusicTrackIndex].clip.length - 5));
        }
        else if (TensionScore < 50)
        {
            int newMusicTrackIndex = RandomExcept(0,mediumTensionAudioSources.Count,mediumTensionAudioSources.IndexOf(previousMusicAudioSource));
            mediumTensionAudioSources[newMusicTrackIndex].Play();
            mediumTensionAudioSources[newMusicTrackIndex].volume = 0.3f;
            
            currentMusicAudioSource = mediumTensionAudioSources[newMusicTrackIndex];
            trackEndedCoroutine = StartCoroutine(TrackEnded(mediumTensionAudioSources[newMusicTrackIndex].clip.length - 5));
        }
        else
        {
            int newMusicTrackIndex = RandomExcept(0,highTensionAudioSources.Count,highTensionAudioSources.IndexOf(previousMusicAudioSource));
            highTensionAudioSources[newMusicTrackIndex].Play();
            highTensionAudioSources[newMusicTrackIndex].volume = 0.3f;
            
            currentMusicAudioSource = highTensionAudioSources[newMusicTrackIndex];
            trackEndedCoroutine = StartCoroutine(TrackEnded(highTensionAudioSources[newMusicTrackIndex].clip.length - 5));
        }

        tickCoroutine = StartCoroutine(Tick());
    }
    
/// <summary>
/// Rerolls until the result differs from exceptNr. Example: range 0..3 excluding 1 yields 0 or 2.
/// An exceptNr outside the range is accepted on the first roll.
/// </summary>
public int RandomExcept(int fromNr, int exclusiveToNr, int exceptNr)
{
    //Dont want to generate a random number thats the same as the previous track
    int newIndex = exceptNr;
    while (newIndex == exceptNr) 
        newIndex = UnityEngine.Random.Range(fromNr, exclusiveToNr);
    return newIndex;
}

        /// <summary>
        /// Waits in real time, as audio playback is not slowed by timeScale, then chains the next
        /// random pick.
        /// </summary>
        public IEnumerator TrackEnded(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        PlayRandomTrack();
    }
    
    public void PlayTunnelMovementAudio()
    {
        timeSinceLastTunnelMoveSectionPlayed += 0.01f;
        
        // At 60 fps, Update adds about 0.017 per frame on top of 0.01 per call. Calling this every
        // frame therefore plays the clip roughly every third frame, and the first call after a
        // quiet spell plays at once.
        if (timeSinceLastTunnelMoveSectionPlayed > 0.075f)
        {
            timeSinceLastTunnelMoveSectionPlayed = 0;
            tunnelMoveSectionAudio.PlayOneShot(tunnelMoveSectionAudioClip);
        }
    }

    /// <summary>
    /// Plays source from start to end seconds, lowering volume by 1 per scaled second during the
    /// last fadeOutTime seconds. It then stops the source and restores the volume captured here.
    /// The lambda captures its own variable so it can remove itself from updateActions.
    /// </summary>
    public void PlayAudioSection(AudioSource source, float start, float end, float fadeOutTime)
    {
        int index = updateActions.Count;
        float originalVolume = source.volume;

        Action action = null;
        action = () => {
            if (source.time >= end)
            {
                
                source.Stop();
                source.volume = originalVolume;
                updateActions.Remove(action);
            }
            else if (source.time > end - fadeOutTime)
            {
                source.volume -= Time.deltaTime;
            }
        };
            // Time is set before Play so playback begins at the section start.
            source.time = start;
            updateActions.Add(action);
            source.Play();
    }

    public void PlayRandomThreatSound()
    {
        threatVocalSound[UnityEngine.Random.Range(0, threatVocalSound.Count)].Play();
    }
    
    public void PlayMainThreatSound()
    {
        // Uses the second entry, so threatVocalSound needs at least two sources.
        threatVocalSound[1].Play();
    }

    public void PlayRandomBuildingImpact(Vector3 position)
    {
        var randSound = UnityEngine.Random.Range(0, attackImpactSounds.Length);
        // The chosen source is moved to the hit position before playing, so a spatialised source
        // is heard from there.
        attackImpactSounds[randSound].transform.position = position;
        attackImpactSounds[randSound].Play();
    }

    public void PlayRandomAudioSourceFromArray(AudioSource[] audioSources)
    {
        audioSources[UnityEngine.Random.Range(0, audioSources.Length)].Play();
    }

    private void Update()
    {
        timeSinceLastTunnelMoveSectionPlayed += Time.unscaledDeltaTime;
        if (updateActions.Count>0)
        {
            // Iterating backwards lets an action remove itself during the loop without skipping
            // the entry before it.
            for (int i = updateActions.Count-1; i >=0 ; i--)
            {
                updateActions[i]();
            }
        }
    }

    public void KillMusic()
    {
        foreach (AudioSource audioSource in musicAudioSources)
        {
           // Tweens every source in all three lists to 0 over 12 seconds. Only volume changes
           // here; playback and scheduled track changes continue.
           Tween.AudioVolume(audioSource,audioSource.volume,0, 12);
        }
        foreach (AudioSource audioSource in mediumTensionAudioSources)
        {
            Tween.AudioVolume(audioSource,audioSource.volume,0, 12);
        }
        foreach (AudioSource audioSource in highTensionAudioSources)
        {
            Tween.AudioVolume(audioSource,audioSource.volume,0, 12);
        }
    }
    public void DropMusicAudio()
    {
        float sourceVolume = SceneReferenceController.SR.persistantController.settingsManager.settingsConfig.musicVolumeFloat;
        // Converts the linear setting minus 0.4 to decibels for the mixer's exposed MusicVolume,
        // with a floor of 0.0001 that keeps the log finite. A setting of 1.0 gives about −4.4 dB,
        // and 0.4 or less gives −80 dB.
        audioMixerGroup.audioMixer.SetFloat("MusicVolume", Mathf.Log10(Mathf.Max(.0001f, sourceVolume-.4f)) * 20);
    }
    
    public void RestoreMusicAudio()
    {
        float sourceVolume = SceneReferenceController.SR.persistantController.settingsManager.settingsConfig.musicVolumeFloat;
        // Same decibel conversion without the 0.4 drop: a setting of 1 gives 0 dB, and 0.5 gives
        // about −6 dB.
        audioMixerGroup.audioMixer.SetFloat("MusicVolume", Mathf.Log10(sourceVolume) * 20);
    }
}
