/// <summary>
/// The definition of one crew vital (health, hunger, oxygen, sanity): its ID in Crew.vitalValues, its name, its starting
/// amount and how fast it falls. A crew member's own values are VitalInstances.
/// </summary>
public abstract class Vital
{
    public int id;
    public string name;
    public float defaultAmount = 100f;
    public float decreaseMultiplyer = 1f;

    public virtual void VitalBeforeUpdate(VitalInstance vital) { }

    /// <summary>One update of a crew member's vital: by default it falls by its decrease rate.</summary>
    public virtual void VitalUpdate(Crew crew, VitalInstance vital) => vital.currentValue -= vital.decreaseMultiplier;

    public virtual void VitalAfterUpdate(VitalInstance vital)
    {
        if (vital.currentValue > vital.maxValue) vital.currentValue = vital.maxValue;
        if (vital.currentValue < 0f) vital.currentValue = 0f;
    }
}

/// <summary>Health only changes through injuries, sickness, food and treatment, which the crew manager applies.</summary>
public class HealthVital : Vital
{
    public HealthVital() { id = CrewManager.HEALTH; name = "Health"; }
    public override void VitalUpdate(Crew crew, VitalInstance vital) { }
}

public class HungerVital : Vital
{
    public HungerVital() { id = CrewManager.HUNGER; name = "Hunger"; }
}

/// <summary>Oxygen follows the building the crew member is in, which the crew manager applies.</summary>
public class OxygenVital : Vital
{
    public OxygenVital() { id = CrewManager.OXYGEN; name = "Oxygen"; }
    public override void VitalUpdate(Crew crew, VitalInstance vital) { }
}

public class SanityVital : Vital
{
    public SanityVital() { id = CrewManager.SANITY; name = "Sanity"; }
}
