/*
 * Pulses an Image's alpha in a coroutine, fading up to maxOpacity and back down to minOpacity.
 * Each fade lasts flashRate seconds, and an optional sound plays at the end of each downward fade.
 * StopFlashing lets the pulse finish its current cycle, while StopFlashingImmediate halts it
 * mid-fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Image))]
public class FlashingImageModule : MonoBehaviour
{
    [SerializeField] private float flashRate = 3;
    private bool direction = true;
    private Image image;
    private bool active = false;
    private Color color;

    public float minOpacity;
    public float maxOpacity;

    public float minFlashRate;
    public float maxFlashRate;

    public AudioSource audioSource;

    private void Awake()
    {
        image = GetComponent<Image>();
        color = new Color(image.color.r, image.color.g, image.color.b, image.color.a);

        if(minFlashRate <= 0)
        {
            // A positive floor keeps SetFlashRate from producing a zero fade duration.
            minFlashRate = 0.1f;
        }
    }

    public void StartFlashing()
    {
        active = true;

        StopAllCoroutines();
        StartCoroutine(FlashImage());
    }

    public void StopFlashing()
    {
        active = false;
    }

    public void StopFlashingImmediate()
    {
        StopAllCoroutines();
    }

    public void SetFlashRate(float value)
    {
        // The input scales maxFlashRate: with a max of 2 and a min of 0.1, an input of 0.5 gives 1
        // second and an input of 0 gives 0.1.
        value *= maxFlashRate;
        flashRate = Mathf.Clamp(value, minFlashRate, maxFlashRate);
    }

    public void SetMuteAudio(bool value)
    {
        if(audioSource != null)
        {
            audioSource.mute = value;
        }
    }

    public void SetImageAlpha(float value)
    {
        // Only alpha changes; the RGB captured in Awake is written back each time.
        color.a = value;
        image.color = color;
    } 

    public IEnumerator FlashImage()
    {
        float elapsedTime = 0f;
        // The first fade starts from the current alpha; after it, fades run between minOpacity and
        // maxOpacity.
        float startValue = image.color.a;
        float endValue = maxOpacity;


        while (true)
        {
            elapsedTime += Time.deltaTime;
            float tValue = Mathf.Lerp(direction ? startValue : endValue, direction ? endValue : startValue, elapsedTime / flashRate);

            SetImageAlpha(tValue);

            if (elapsedTime >= flashRate)
            {
                // A cycle ends only after a downward fade, so stopping waits until alpha is back
                // at minOpacity.
                if(direction == false)
                {
                    if(audioSource != null)
                    {
                        audioSource.Play();
                    }
                    if(active == false)
                    {
                        yield break;
                    }
                }

                elapsedTime = 0f;
                startValue = minOpacity;
                direction = !direction;
            }
            yield return null;
        }
    }
}
