/*
 * Places a MicroSplat decal on a terrain and later fades it away. Setup binds the decal to the
 * terrain's decal receiver, marks it non-dynamic and resets it half a second later. Destroy marks
 * it dynamic again and, after 0.3 seconds, fades it out.
 */
using System.Collections;
using System.Collections.Generic;
using JBooth.MicroSplat;
using UnityEngine;

public class AnomalousDecal : MonoBehaviour
{
    [SerializeField] MicroSplatDecal decal;

    const int DecalVariations = 1;
    const float FadeTime = 3f;

    public void Setup(Terrain terrain)
    {
        decal.targetObject = terrain.GetComponent<MicroSplatDecalReceiver>();
        // Random.Range with ints excludes the upper bound, so with DecalVariations at 1 the index
        // is always 0.
        decal.textureIndex = Random.Range(0, DecalVariations);
        decal.heightBlend = 1;
        decal.dynamic = false;
        StartCoroutine(ResetAfterDelay());
    }

    WaitForSeconds resetDelay = new WaitForSeconds(0.5f);
    IEnumerator ResetAfterDelay()
    {
        yield return resetDelay;
        decal.Reset();
    }

    public void Destroy()
    {
        decal.dynamic = true;
        StartCoroutine(FadeOut());
    }

    WaitForSeconds delayTime = new WaitForSeconds(0.3f);
    IEnumerator FadeOut()
    {
        yield return delayTime;
        var time = 0f;
        while (time < FadeTime)
        {
            time += Time.deltaTime;
            // The value falls linearly from 1 to 0 and drives every opacity and the height blend;
            // at 1.5 of 3 seconds it is 0.5.
            var val = Mathf.Lerp(1, 0, Mathf.Clamp01(time / FadeTime));
            decal.albedoOpacity = val;
            decal.normalOpacity = val;
            decal.smoothnessOpacity = val;
            decal.splatOpacity = val;
            decal.heightBlend = val;
            yield return null;
        }
        Destroy(this);
    }
}
