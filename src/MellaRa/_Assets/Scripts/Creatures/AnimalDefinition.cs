/*
 * Asset that defines one animal species: its names, genome, rarity, spawn distribution and capture
 * settings. It also exposes the per-species progress record kept by the scene's WildlifeManager.
 * That record is a FaunaDataEntry struct fetched by animalID on every read of DatabaseEntry. Each
 * setter compares against the stored value, rebuilds the whole entry with one field changed and
 * writes it back. The display getters hide details until the species is discovered, and
 * GetPopulationState turns the hunter count and stabilising flag into a population state.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using static SpecialistCrewData;

[CreateAssetMenu(fileName = "Animal Definition", menuName = "ScriptableObjects/Animal Definition", order = 1)]
public class AnimalDefinition : ScriptableObject
{
    //field for storing wildlife manager when accessed.
    private WildlifeManager wlm;

    //Optimising the memory allocation required for wildlife manager on each acces. 
    private WildlifeManager WildlifeManager
    {
        get
        {
            // The manager is taken from SceneReferenceController.SR on first use and reused while
            // the stored reference is non-null.
            if (wlm == null)
            {
                wlm = SceneReferenceController.SR.wildlifeManager;
                return wlm;
            }

            return wlm;
        }
    }

    #region Definition Data
    [HeaderAttribute("Animal Details")]
    public int animalID;
    public string animalNameLocalisationKey;
    public string animalNameLatin;
    public string animalDescriptionLocalisationKey;
    [HeaderAttribute("Genome Details")]
    public GenomeData genomeData;
    public AnimalRarity animalRarity;

    public int maxAnimalSpeed = 5;

    public ObjectPoolableType objectPoolableType;
    public BiomeTypes preferredBiome;
    public WildlifeState currentState;
    public IAnimalDoCurrentState currentStateInterface;
    public bool hasArtAsset;
    public Sprite animalSprite;
    [HeaderAttribute("Habitat distribution")]
    public int populationMin;
    public int populationMax;
    public int weightedDistribution;

    [HeaderAttribute("Hunting & Gathering")]
    public int baseCaptureTime = 10;
    public int captureTimeReductionPerAttribute = 100;
    public int maxReductionsAvailable = 2;
    public int runtimeDistributionCounter; //used by wildlife manager to count spawn distribution

    public float captureTime; //time to catch the animal using the net
    #endregion

    #region Genome Data
    //check the next used rarity.
    public AnimalRarity GetRequiredBaitRarity()
    {
        // Each rarity maps to the tier below it, so Rare needs Uncommon bait; Abundant and any
        // unlisted value need Bait.
        switch(animalRarity)
        {
            case AnimalRarity.Abundant: return AnimalRarity.Bait;
            case AnimalRarity.Common: return AnimalRarity.Abundant;
            case AnimalRarity.Uncommon: return AnimalRarity.Common;
            case AnimalRarity.Rare: return AnimalRarity.Uncommon;
            default: return AnimalRarity.Bait;
        }
    }

    [System.Serializable]
    public struct FaunaDataEntry
    {
        /// <summary>
        /// This is a value struct, so changing one field means writing a whole new entry through
        /// the manager.
        /// </summary>
        public int animalID;
        public bool isDiscovered;
        public bool hasBeenCaptured;
        public int noOfGenomeHunters;
        public bool isStabilising; //see PopulationState enumeration + GetPopulationState
    }

    public FaunaDataEntry DatabaseEntry
    {
        get
        {
            // The manager is queried on every access, so each read reflects the latest stored
            // entry; the setters below read it several times while building one new entry.
            databaseEntry = WildlifeManager.GetFaunaEntry(animalID);
            return databaseEntry.Value;
        }
    }

    private FaunaDataEntry? databaseEntry = null;

    /// <summary>
    /// Starting record for an undiscovered, uncaptured species with no hunters.
    /// </summary>
    public FaunaDataEntry DefaultData()
    {
        return new FaunaDataEntry()
        {
            animalID = this.animalID,
            isDiscovered = false,
            hasBeenCaptured = false,
            noOfGenomeHunters = 0,
            isStabilising = false
        };
    }

    public bool IsAnomaly()
    {
        // Returns true only for the three animal IDs listed.
        return animalID switch
        {
            37 or 38 or 39 => true,
            _ => false,
        };
    }

    public void SetDiscovered(bool isDiscovered)
    {
        // The write is skipped when the value would not change.
        if (DatabaseEntry.isDiscovered == isDiscovered)
            return;

        // Every other field is copied from the current entry so only isDiscovered changes; the
        // setters below follow the same pattern for their own field.
        var data = new FaunaDataEntry()
        {
            animalID = this.animalID,
            isDiscovered = isDiscovered,
            hasBeenCaptured = this.DatabaseEntry.hasBeenCaptured,
            noOfGenomeHunters = this.DatabaseEntry.noOfGenomeHunters,
            isStabilising = this.DatabaseEntry.isStabilising
        };

        WildlifeManager.SetFaunaEntry(animalID, data);
    }

    public void SetHasBeenCaptured(bool hasBeenCaptured)
    {
        if (DatabaseEntry.hasBeenCaptured == hasBeenCaptured)
            return;

        var data = new FaunaDataEntry()
        {
            animalID = this.animalID,
            isDiscovered = this.DatabaseEntry.isDiscovered,
            hasBeenCaptured = hasBeenCaptured,
            noOfGenomeHunters = this.DatabaseEntry.noOfGenomeHunters,
            isStabilising = this.DatabaseEntry.isStabilising
        };

        WildlifeManager.SetFaunaEntry(animalID, data);
    }

    public void SetTargeted(int value)
    {
        // The unchanged check runs before clamping, so -1 against a stored 0 still writes an
        // entry, holding 0.
        if (DatabaseEntry.noOfGenomeHunters == value)
            return;

        value = value < 0 ? 0 : value; //min of zero


        var data = new FaunaDataEntry()
        {
            animalID = this.animalID,
            isDiscovered = this.DatabaseEntry.isDiscovered,
            hasBeenCaptured = this.DatabaseEntry.hasBeenCaptured,
            noOfGenomeHunters = value, //we need to filter value to always be above 0, so we get no overflows
            isStabilising = this.DatabaseEntry.isStabilising
        };

        WildlifeManager.SetFaunaEntry(animalID, data);
    }

    public void SetStabilising(bool value)
    {
        if (DatabaseEntry.isStabilising == value)
            return;

        var data = new FaunaDataEntry()
        {
            animalID = this.animalID,
            isDiscovered = this.DatabaseEntry.isDiscovered,
            hasBeenCaptured = this.DatabaseEntry.hasBeenCaptured,
            noOfGenomeHunters = this.DatabaseEntry.noOfGenomeHunters,
            isStabilising = value
        };

        WildlifeManager.SetFaunaEntry(animalID, data);
    }

    public PopulationState GetPopulationState()
    {
        // With hunters and no stabilising flag, or with two or more hunters while stabilising, the
        // result is Declining. Exactly one hunter while stabilising gives Stable, no hunters while
        // stabilising gives Stabilising, and no hunters without the flag gives Stable. For
        // example, 2 hunters while stabilising gives Declining.
        if (DatabaseEntry.noOfGenomeHunters > 0)
        {
            if(DatabaseEntry.isStabilising == false)
            {
                return PopulationState.Declining;
            }

            if (DatabaseEntry.isStabilising == true && DatabaseEntry.noOfGenomeHunters == 1)
            {
                return PopulationState.Stable;
            }

            if (DatabaseEntry.isStabilising == true && DatabaseEntry.noOfGenomeHunters > 1)
            {
                return PopulationState.Declining;
            }
        }
        else
        {
            if(DatabaseEntry.isStabilising == true)
            {
                return PopulationState.Stabilising;
            }
        }
        return PopulationState.Stable;
    }

    public string GetPopulationStateString()
    {
        // Declining, Stable and Stabilising map to the depleted, idle and stabilized localization
        // keys.
        switch (GetPopulationState())
        {
            case PopulationState.Declining: return LocalizationManager.Localize("_PopulationStatusDepleted");
            case PopulationState.Stable: return LocalizationManager.Localize("_PopulationStatusIdle");
            case PopulationState.Stabilising: return LocalizationManager.Localize("_PopulationStatusStabilized");
        }

        return "";
    }

    public string GetNameLocalisationKey()
    {
        // Undiscovered species show the localized "_Unknown" text instead of their name.
        if (DatabaseEntry.isDiscovered == false)
        {
            return LocalizationManager.Localize("_Unknown");
        }
        else
        {
            return LocalizationManager.Localize(animalNameLocalisationKey);
        }

    }

    public string GetLatinNameKey()
    {
        if (DatabaseEntry.isDiscovered == false)
        {
            return LocalizationManager.Localize("_Unknown");
        }
        else
        {
            return LocalizationManager.Localize(animalNameLatin);
        }
    }

    public string GetDescriptionKey()
    {
        if (DatabaseEntry.isDiscovered == false)
        {
            // Returns a localization key, not localized text, unlike the name getters above.
            return "_Unknown";
        }
        else
        {
            return animalDescriptionLocalisationKey;
        }
    }

    public Sprite GetAnimalImage()
    {
        if (DatabaseEntry.isDiscovered == false)
        {
            // Undiscovered species use the manager's unknownIcon.
            return WildlifeManager.unknownIcon;
        }
        else
        {
            return animalSprite;
        }
    }
    public string GetAnimalRarityString()
    {
        // The label is one tier above the enum name: Abundant reads "Common" and Rare reads "Very
        // Rare", and any other value reads "Basic".
        string rarityString = animalRarity switch
        {
            AnimalRarity.Abundant => "Common",
            AnimalRarity.Common => "Uncommon",
            AnimalRarity.Uncommon => "Rare",
            AnimalRarity.Rare => "Very Rare",
            _ => "Basic",
        };

        // Undiscovered species return the raw "_Unknown" key rather than localized text.
        if (DatabaseEntry.isDiscovered == false)
        {
            return "_Unknown";
        }
        else
        {
            return rarityString;
        }
    }


    public string GetAnimalRarityString(AnimalRarity rarity)
    {
        // Gives the same labels for any rarity passed in, with no discovery check.
        string rarityString = rarity switch
        {
            AnimalRarity.Abundant => "Common",
            AnimalRarity.Common => "Uncommon",
            AnimalRarity.Uncommon => "Rare",
            AnimalRarity.Rare => "Very Rare",
            _ => "Basic",
        };

        return rarityString;

    }

    #endregion
}
