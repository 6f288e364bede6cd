using UnityEngine;

// Some files import this namespace; the helpers themselves are global, as every other caller uses them without it.
namespace Assets.Scripts.Unity_Utilities.MathsUtility { }

public static class MathUtilities
{
    /// <summary>A random point on the horizontal ring between two radii around a centre (spread evenly over its area).</summary>
    public static Vector3 RandomPointInAnnulus(Vector3 centre, float minRadius, float maxRadius)
    {
        float angle = Random.Range(0f, Mathf.PI * 2f);
        float radius = Mathf.Sqrt(Random.Range(minRadius * minRadius, maxRadius * maxRadius));
        return centre + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
    }

    /// <summary>The curve's value at a time; a missing curve leaves the value unscaled (1).</summary>
    public static float GetCurveValue(AnimationCurve curve, float time) => curve == null ? 1f : curve.Evaluate(time);

    /// <summary>
    /// Progress of a timed job (e.g. a production cycle) that needs `baseTimeRequirment` seconds at a rate of 1: each
    /// UpdateTime adds a frame's game time times the current rate, until the job is complete.
    /// </summary>
    [System.Serializable]
    public class EstimatedTime
    {
        public float baseTimeRequirment;
        public float currentTimeMultiplier = 1f;
        public float elapsedTime;
        public float estimatedTime;
        public float calculatedTimeRemaining;
        public float percentageProgress;
        public bool isComplete;

        public void UpdateTime()
        {
            elapsedTime += Time.deltaTime * Mathf.Max(0f, currentTimeMultiplier);
            estimatedTime = currentTimeMultiplier > 0f ? baseTimeRequirment / currentTimeMultiplier : 0f;
            calculatedTimeRemaining = currentTimeMultiplier > 0f ? Mathf.Max(0f, baseTimeRequirment - elapsedTime) / currentTimeMultiplier : 0f;
            percentageProgress = baseTimeRequirment > 0f ? Mathf.Clamp01(elapsedTime / baseTimeRequirment) : 1f;
            isComplete = elapsedTime >= baseTimeRequirment;
        }

        public void Reset()
        {
            elapsedTime = calculatedTimeRemaining = percentageProgress = 0f;
            isComplete = false;
        }
    }
}
