/*
 * Tracks the live anomaly tumors and marks the terrain grid squares inside each tumor's range as
 * anomalous. Registering a tumor turns its squares on at once. Unregistering turns its squares
 * off, then queues every remaining tumor whose range circle overlaps the removed one, and
 * LateUpdate turns those tumors' squares back on so shared cells stay anomalous. Unregistering
 * also raises OnTumorDestroyed and, when a threat manager exists, moves threat to the endgame tier
 * and starts a wave.
 */
using System.Collections.Generic;
using PrimeTween;
using UnityEngine;

public class AnomalyTumorManager : MonoBehaviour
{
    public List<AnomalyTumor> allTumors = new List<AnomalyTumor>();
    public GameObject destroyEffect;
    /// <summary>
    /// A set, so a tumor that overlaps several tumors removed in the same frame is reapplied only
    /// once.
    /// </summary>
    private HashSet<AnomalyTumor> tumorsToReapply = new HashSet<AnomalyTumor>();
    private bool reapplyGridSquares;

    public System.Action OnTumorDestroyed;

    public void Register(AnomalyTumor tumor)
    {
        allTumors.Add(tumor);
        ApplyTumorGridSquares(tumor, true);
    }
    
    public void Unregister(AnomalyTumor tumor)
    {
        allTumors.Remove(tumor);
        // Dropping it from the queue stops LateUpdate from turning a removed tumor's squares back
        // on if it was queued by an earlier removal.
        tumorsToReapply.Remove(tumor);

        // Always turn off grid squares for the destroyed tumor
        ApplyTumorGridSquares(tumor, false);

        // Mark tumors that *share* grid squares with this one.
        Vector3 destroyedPos = tumor.transform.position;
        float destroyedRange = tumor.GetRange();
        for (int i = allTumors.Count - 1; i >= 0; i--)
        {
            AnomalyTumor other = allTumors[i];
            float distance = Vector3.Distance(destroyedPos, other.transform.position);

            // If the other tumor's circle overlaps with the destroyed one's circle
            if (distance <= destroyedRange + other.GetRange())
            {
                tumorsToReapply.Add(other);
                reapplyGridSquares = true;
            }
        }

        if (OnTumorDestroyed != null)
        {
            OnTumorDestroyed();
        }
                
        // When a tumor is destroyed, manage the threat for the endgame spawns
        if (SceneReferenceController.SR.threatManager != null)
        {
            SceneReferenceController.SR.threatManager.SetThreatTierToEndgame();
            SceneReferenceController.SR.threatManager.StartThreatWave(5f);
        }
    }
    
    public void SpawnDestroyEffect(AnomalyTumor tumor)
    {
        GameObject effect = Instantiate(destroyEffect, tumor.transform.position + new Vector3(0, 7f, 0), Quaternion.identity);
        Tween.Delay(8, () =>
        {
            Destroy(effect);
        });
    }
    
    private void LateUpdate()
    {
        // Reapplying after the frame's removals ensures that squares switched off by any removal
        // end up on again wherever a surviving tumor still covers them.
        if (reapplyGridSquares)
        {
            reapplyGridSquares = false;
            foreach (var tumor in tumorsToReapply)
            {
                ApplyTumorGridSquares(tumor, true);
            }
            tumorsToReapply.Clear();
        }
    }
    
    private void ApplyTumorGridSquares(AnomalyTumor tumor, bool on)
    {
        float range = tumor.GetRange();
        
        try
        {
            // The third argument is derived from the range, for example range 40 gives 5.
            SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresAnomalous(tumor.transform.position, range, range/8f, on);
        }
        catch (System.Exception)
        {
        }
    }
}
