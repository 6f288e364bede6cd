using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The anomaly's creeping tentacles: they rise on a ring around a target building and creep in to it. An attack stays
/// on the target once centred (OnTentecleCentered); an ambient creep draws back after reaching it, then ends (OnComplete).
/// </summary>
public class Anomaly_Creep_Controller : MonoBehaviour
{
    public event Action OnComplete;
    public event Action OnTentecleCentered;

    [SerializeField] private GameObject tentaclePrefab;

    private BuildingModule target;
    private readonly List<Transform> tentacles = new List<Transform>();
    private readonly List<Vector3> startPositions = new List<Vector3>();
    private float creepSeconds;
    private float progress;
    private bool isAmbient, retracting, centred, running;

    /// <param name="threatLevel">Strength of the creep (1-10): the tentacles' size.</param>
    /// <param name="numberOfPoints">How many tentacles rise.</param>
    /// <param name="spawnRadius">Distance from the target at which they rise.</param>
    /// <param name="creepSeconds">Seconds they take to creep in to the target.</param>
    /// <param name="ambient">An ambient creep draws back after reaching the target.</param>
    public void Init(BuildingModule targetBuilding, int threatLevel, int numberOfPoints, int spawnRadius, int creepSeconds, bool ambient)
    {
        target = targetBuilding;
        this.creepSeconds = Mathf.Max(1f, creepSeconds);
        isAmbient = ambient;
        Vector3 centre = target != null ? target.transform.position : transform.position;
        transform.position = centre;
        for (int i = 0; i < numberOfPoints; i++)
        {
            float angle = (i + Random.Range(0f, 0.5f)) * Mathf.PI * 2f / numberOfPoints;
            Vector3 start = centre + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * spawnRadius;
            Transform tentacle = tentaclePrefab != null ? Instantiate(tentaclePrefab, start, Quaternion.identity, transform).transform : new GameObject("Tentacle " + i).transform;
            tentacle.SetParent(transform);
            tentacle.position = start;
            tentacle.localScale = Vector3.one * (0.5f + threatLevel * 0.1f);
            tentacles.Add(tentacle);
            startPositions.Add(start);
        }
        progress = 0f;
        retracting = centred = false;
        running = true;
    }

    private void Update()
    {
        if (!running) return;
        Vector3 centre = target != null ? target.transform.position : transform.position;
        progress = Mathf.Clamp01(progress + (retracting ? -1f : 1f) * Time.deltaTime / creepSeconds);
        for (int i = 0; i < tentacles.Count; i++)
            if (tentacles[i] != null) tentacles[i].position = Vector3.Lerp(startPositions[i], centre, progress);

        if (!retracting && !centred && progress >= 1f)
        {
            centred = true;
            OnTentecleCentered?.Invoke();
            if (isAmbient) retracting = true;
        }
        else if (retracting && progress <= 0f)
        {
            running = false;
            OnComplete?.Invoke();
            Destroy(gameObject);
        }
    }
}
