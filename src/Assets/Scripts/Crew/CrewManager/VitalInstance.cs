/// <summary>A crew member's value of one vital, kept in Crew.vitalValues under the vital's ID.</summary>
[System.Serializable]
public class VitalInstance
{
    public int id;
    public float currentValue;
    public float maxValue;
    public float decreaseMultiplier;

    public VitalInstance(int id, float currentValue, float maxValue, float decreaseMultiplier)
    {
        this.id = id;
        this.currentValue = currentValue;
        this.maxValue = maxValue;
        this.decreaseMultiplier = decreaseMultiplier;
    }
}
