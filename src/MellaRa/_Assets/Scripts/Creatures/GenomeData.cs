/*
 * Serializable genome values for an animal: specialist type, potency, lifespan, mutation chance,
 * trait and whether a restored lab may use it. It also offers localized name and tooltip lookups
 * for the specialist type. Potency is stored raw, and the upgrade bonus for the specialist type is
 * added each time it is read.
 */
using Assets.SimpleLocalization;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using static GameSettings;

[Serializable]
public struct GenomeData
{

	public CrewSpecialistType genomeSpecialistType;

	public float GenomePotency
	{
		get
		{
			// The sum is cast to int, so 2.5 stored plus a 1.2 upgrade reads as 3.
			return (int)(genomePotency + SceneReferenceController.SR.upgradeController.GetPotencyUpgradeValue(genomeSpecialistType));
		}
		set
		{
			genomePotency = value;
		}
	}
		[SerializeField]
	private float genomePotency;

    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field name "mutation" load into this
    /// field.
    /// </summary>
    [FormerlySerializedAs("mutation")]
    public int lifespan;

    public int Lifespan
    {
        get => lifespan;
    }

    /// <summary>
    /// Loads data saved under the old name "AggressionImpact".
    /// </summary>
    [FormerlySerializedAs("AggressionImpact")]
    public int MutationChance;

	public ECATrait Trait;
				



	public bool CanBeUsedByRestoredLab
	{
		get
		{
			return canBeUsedInRestoredLab;
		}
	}

	[SerializeField]
	private bool canBeUsedInRestoredLab;

    public ECATrait GetTrait()
    {
        //Special case for generalist animal.
        if (Trait == ECATrait.NONE  && MutationChance < 0)
        {
            // The fallback is written into Trait on this instance, so later direct reads of the
            // field see it too.
            Trait = ECATrait.ReduceMutations;
        }

        return Trait;
    }

	//Return genome type in string
	public string GetGenomeTypeKey()
	{
        // Unlisted specialist types fall back to the Generalist key, and the tooltip lookup below
        // does the same.
        string genome = genomeSpecialistType switch
        {
            CrewSpecialistType.Generalist => "_Generalist",
            CrewSpecialistType.Scientist => "_Scientist",
            CrewSpecialistType.Engineer => "_Engineer",
            CrewSpecialistType.Explorer => "_Explorer",
            CrewSpecialistType.Basic => "_Basic",
            CrewSpecialistType.Genius => "_Genius",
            _ => "_Generalist",
        };

        return LocalizationManager.Localize(genome);
	}
	//Return genome type tooltip in string
	public string GetGenomeTypeTooltipDescription()
	{
        string description = genomeSpecialistType switch
        {
            CrewSpecialistType.Generalist => "_GeneralistTooltip",
            CrewSpecialistType.Scientist => "_ScientistTooltip",
            CrewSpecialistType.Engineer => "_EngineerTooltip",
            CrewSpecialistType.Explorer => "_ExplorerTooltip",
            CrewSpecialistType.Basic => "_BasicTooltip",
            CrewSpecialistType.Genius => "_GeniusTooltip",
            _ => "_GeneralistTooltip",
        };

		return LocalizationManager.Localize(description);
	}

}
