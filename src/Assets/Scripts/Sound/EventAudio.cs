/*
 * Clears the glitch effect's colour intensity and sets the mixer's exposed "AmbientVolume"
 * parameter to 0 dB.
 */
using Pathfinding;
using UnityEngine;
using UnityEngine.Audio;

public class EventAudio : MonoBehaviour
{
    public GlitchEffect glitchEffect;
    public AudioMixer audioMixer;
    
    void Start()
    {
        
    }

    public void ResetGlitch()
    {
        glitchEffect.colorIntensity = 0;
        audioMixer.SetFloat("AmbientVolume", 0);
    }
}
