/*
 * Drags a chain of tail transforms behind the first one. Init records the rest poses and the
 * spacing between neighbours. UpdateAnimation pulls each later bone toward its predecessor at that
 * spacing and aims it along the link. Disabling the component restores the rest poses. None of
 * this does anything until Init has run.
 */
using UnityEngine;

public class FishTailAnimator : MonoBehaviour
{
    [SerializeField] Transform[] TailTransforms;
    [SerializeField] bool _hasTransforms = false;

    bool init;
    Vector3[] originalPosition;
    Quaternion[] originalRotation;
    Vector3[] lastPosition;
    Vector3[] offset;
    float[] offsetLength;

    public void Init()
    {
        if (!_hasTransforms) return;

        originalPosition = new Vector3[TailTransforms.Length];
        originalRotation = new Quaternion[TailTransforms.Length];
        lastPosition = new Vector3[TailTransforms.Length];
        offset = new Vector3[TailTransforms.Length];
        offsetLength = new float[TailTransforms.Length];

        for (int i = 0; i < TailTransforms.Length; i++)
        {
            originalPosition[i] = TailTransforms[i].localPosition;
            originalRotation[i] = TailTransforms[i].localRotation;
            lastPosition[i] = TailTransforms[i].position;

            if (i != 0)
            {
                // Spacing is measured in world space at Init time; bone 0 has no predecessor, so
                // its offset stays zero.
                offset[i] = lastPosition[i - 1] - lastPosition[i];
                offsetLength[i] = offset[i].magnitude;
            }
        }
        init = true;
    }

    void OnEnable()
    {
        if (!_hasTransforms) return;
        if (!init) return;
        // Starts at 1 because bone 0's last position is refreshed at the start of every
        // UpdateAnimation.
        for (int i = 1; i < TailTransforms.Length; i++)
        {
            lastPosition[i] = TailTransforms[i].position;
        }
    }

    void OnDisable()
    {
        if (!_hasTransforms) return;
        if (!init) return;
        ResetPositions();
    }

    public void UpdateAnimation()
    {
        if (!_hasTransforms) return;
        if (!init) return;
        lastPosition[0] = TailTransforms[0].position;
        for (int i = 1; i < TailTransforms.Length; i++)
        {
            Vector3 direction = lastPosition[i] - lastPosition[i - 1];
            // Keeps the bone exactly offsetLength[i] from its predecessor; a bone 2 units away
            // with a spacing of 0.5 moves to 0.5 along that line.
            Vector3 newPosition = lastPosition[i - 1] + direction.normalized * offsetLength[i];
            TailTransforms[i].SetPositionAndRotation(newPosition, Quaternion.LookRotation(direction));
            lastPosition[i] = newPosition;
        }
    }

    public void ResetPositions()
    {
        for (int i = 0; i < TailTransforms.Length; i++)
            TailTransforms[i].SetLocalPositionAndRotation(originalPosition[i], originalRotation[i]);
    }
}
