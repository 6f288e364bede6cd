/*
 * Gives a circular oil field a random radius and a random point of maximum gathering rate when a
 * scene starts fresh, and scales its area-of-effect object to match the field's diameter. A
 * position is measured against that point on the horizontal plane and turned into a percent of the
 * diameter. That percent is sorted into a zone by the three thresholds, and a zone maps to a
 * random daily amount from its range. SaveData and LoadData round-trip the radius, the point and
 * the well flag, and LoadData redoes the scaling because Start skips Initialize on a loaded game.
 */
using UnityEngine;

[System.Serializable ]
public class OilField : MonoBehaviour, ISaveable
{
    /// <summary>
    /// none is returned for positions at or beyond the low threshold, which includes anything
    /// outside the field.
    /// </summary>
    public enum GatheringRateZone
    {
        none,
        low,
        medium,
        high
    }

    /// <summary>
    /// Each range is {min, max} passed to Random.Range with int arguments, which excludes max, so
    /// the default high range yields 11 to 14.
    /// </summary>
    [Header("Crude Oil Gathering Rate")]
    [Tooltip("How much crude all can be gathered per day in a high GR zone.")]
    public int[] highGatheringRateRange = new int[2] { 11, 15 };
    [Tooltip("How much crude all can be gathered per day in a medium GR zone.")]
    public int[] mediumGatheringRateRange = new int[2] { 6, 10 };
    [Tooltip("How much crude all can be gathered per day in a low GR zone.")]
    public int[] lowGatheringRateRange = new int[2] { 1, 5 };

    /// <summary>
    /// Thresholds are compared with a strict less-than in high, medium, low order, so each must be
    /// larger than the one before it for its zone to be reachable.
    /// </summary>
    [Header("Gathering Rate Percent Distance")]
    [Range(1, 100)]
    [Tooltip("Percent distance from 'point of maximum gathering rate' to still be considered a high GR zone.")]
    public int highGatheringRateDistancePercent = 20;
    [Range(1, 100)]
    [Tooltip("Percent distance from 'point of maximum gathering rate' to still be considered a medium GR zone.")]
    public int mediumGatheringRateDistancePercent = 40;
    [Range(1, 100)]
    [Tooltip("Percent distance from 'point of maximum gathering rate' to still be considered a low GR zone.")]
    public int lowGatheringRateDistancePercent = 100;

    [Header("Oil Field Settings")]
    [SerializeField]
    [Range(10, 200)]
    int maxRadius = 200;
    [Range(10, 200)]
    [SerializeField]
    int minRadius = 10;

    [SerializeField]
    Resource resourceObject;
    [SerializeField]
    GameObject areaOfEffectGameObject;

    /// <summary>
    /// Half the scale applied to the area-of-effect object; set by Initialize or LoadData, so the
    /// field's start value of 100 is replaced either way.
    /// </summary>
    [HideInInspector]
    public int radius = 100;
    [HideInInspector]
    public SerializableVector3 maxEfficiencyLocalPosition;
    [HideInInspector]
    public bool oilWellIsPlaced = false;

    private void Start()
    {
        // A loaded game gets its radius and point from LoadData, so randomizing here would
        // overwrite them.
        if (!SceneReferenceController.SR.gameController.loadedFromSaveFile)
        {
            Initialize();
        }
    }
    /// <summary>
    /// Is called when an oil well is hooked up with this field.
    /// </summary>
    public void OnOilWellPlaced()
    {
        if(resourceObject != null)
            resourceObject.CheckResourceStatusTag();
    }

    /// <summary>
    /// Initialize
    /// </summary>
    public void Initialize()
    {

        radius = Random.Range(minRadius, maxRadius);
        areaOfEffectGameObject.transform.localScale = new Vector3(radius * 2, radius * 2, radius * 2);

        // Randomize max efficiency position.
        Vector2 randomPosition = Random.insideUnitCircle * radius;
        maxEfficiencyLocalPosition = new SerializableVector3((int)randomPosition.x, 0, (int)randomPosition.y);
    }
    /// <summary>
    /// Checks if a position is within this oil field
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public bool CheckPositionWithinOilField(Vector3 position)
    {
        // Uses full 3D distance, unlike CheckDistanceFromMaxEfficiency, which ignores height.
        return Vector3.Distance(position, transform.position) < radius;
    }

    /// <summary>
    /// Checks which gathering rate zone a point is within.
    /// </summary>
    /// <param name="positionToCheck"></param>
    /// <returns></returns>
    public GatheringRateZone GetGatheringRateZone(Vector3 positionToCheck)
    {
        // Check the distance of the position from the highest GR point.
        int distanceFromMaxGR = CheckDistanceFromMaxEfficiency(positionToCheck);

        // Example with radius 100: a point 30 units from the maximum gives 15, below 20, so high;
        // 50 units gives 25, which is medium.
        if (distanceFromMaxGR < highGatheringRateDistancePercent)
        {
            return GatheringRateZone.high;
        }else if (distanceFromMaxGR < mediumGatheringRateDistancePercent)
        {
            return GatheringRateZone.medium;
        }else if (distanceFromMaxGR < lowGatheringRateDistancePercent)
        {
            return GatheringRateZone.low;
        }

        return GatheringRateZone.none;
    }

    /// <summary>
    /// Returns a gathering rate randomized between the given zone.
    /// </summary>
    /// <param name="zone"></param>
    /// <returns></returns>
    public int GetGatheringRateValue(GatheringRateZone zone)
    {
        switch (zone)
        {
            case GatheringRateZone.high:
                return Random.Range(highGatheringRateRange[0], highGatheringRateRange[1]);
            case GatheringRateZone.medium:
                return Random.Range(mediumGatheringRateRange[0], mediumGatheringRateRange[1]);
            case GatheringRateZone.low:
                return Random.Range(lowGatheringRateRange[0], lowGatheringRateRange[1]);
            case GatheringRateZone.none:
                // Any other enum value also ends at the final return of 0.
                return 0;
        }

        return 0;
    }

    /// <summary>
    /// Checks the distance of a position from the position with maximum efficency within this oil field.
    /// </summary>
    /// <param name="positionToCheck"></param>
    /// <returns></returns>
    public int CheckDistanceFromMaxEfficiency(Vector3 positionToCheck)
    {
        Vector3 targetPosition = transform.TransformPoint(maxEfficiencyLocalPosition);
     
        // The Vector3 arguments convert to Vector2 by keeping x and y, so x and z are placed there
        // to measure on the horizontal plane.
        float distanceFromMaxEfficiency = Vector2.Distance(new Vector3(positionToCheck.x, positionToCheck.z), new Vector3(targetPosition.x, targetPosition.z));
      
        // If the position is outside the whole Field. return 100%
        if (Vector2.Distance(new Vector3(positionToCheck.x, positionToCheck.z), new Vector3(transform.position.x, transform.position.z)) > radius)
        {
            // 100 is not below the default low threshold of 100, so outside positions fall through
            // to none.
            return 100;
        }

        // Dividing by the diameter keeps any point inside the field at or below 100, since two
        // points in the circle are at most 2*radius apart; the cast truncates toward zero.
        return (int)((distanceFromMaxEfficiency / (radius*2)) * 100);
    }

    public void ToggleOilBoundriesVisuals(bool toggle)
    {
        areaOfEffectGameObject.SetActive(toggle);
    }

    [System.Serializable]
    public struct SavableEntityData
    {
        public int radius;
        public SerializableVector3 maxEfficiencyLocalPosition;
        public bool oilWellIsPlaced;
    }

    public object SaveData()
    {
        var savedata = new SavableEntityData()
        {
            radius = this.radius,
            maxEfficiencyLocalPosition = this.maxEfficiencyLocalPosition,
            oilWellIsPlaced = this.oilWellIsPlaced,

        };
    

        return savedata;
    }

    public void LoadData(object loadData)
    {
        // Throws InvalidCastException if the object is not a SavableEntityData.
        var data = (SavableEntityData)loadData;

        this.radius = data.radius;
        this.maxEfficiencyLocalPosition = data.maxEfficiencyLocalPosition;
        this.oilWellIsPlaced = data.oilWellIsPlaced;

        // Needed here because Initialize, which normally sets this scale, does not run on a loaded
        // game.
        areaOfEffectGameObject.transform.localScale = new Vector3(radius * 2, radius * 2, radius * 2);
    }
}
