/*
 * Holds two additive research multipliers, both starting at 1, which callers raise or lower by
 * signed amounts.
 */
using UnityEngine;

public class ResearchManager : MonoBehaviour
{
    public float powerMultiplier = 1;

    public float captureRateMultiplier = 1;

    public void AddRemovePowerMultiplier(float amount)
    {
        powerMultiplier += amount;
    }

    public void AddRemoveCaptureRateMultiplier(float amount)
    {
        captureRateMultiplier += amount;
    }
}
