/*
 * Renders a genome card for a captured animal: the specialist colour, potency, lifespan, mutation
 * chance, trait icon and rarity, plus badges for how the animal is being used. The SetGenome
 * overloads form a chain. A type listing picks an AnimalInstance, an instance delegates to its
 * AnimalDefinition, and the definition overload does the colouring through SetGenomeColour. The
 * listing and InventoryInfo overloads write the "x" count only after the inner call returns. The
 * instance overload adds population-stability labels from the habitat the animal was hunted from,
 * and sets usage badges only while the cloning manager has a lab module selected. Most references
 * are null-checked, so one prefab can omit parts of the card.
 */
using System.Collections.Generic;
using System.Globalization;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using static FaunaTrapInventory;

public class FaunaInventoryItem : MonoBehaviour
{
    public List<Image> GenomeColours;
    public List<Image> MutedGenomeColours;
    public Image CrewTypeIcon;
    public TMP_Text CrewTypeText;
    public TMP_Text GenomeNameText;
    public List<Image> MutationColour;
    public List<Image> MutedMutationColour;
    public List<Image> LifespanColour;
    public List<Image> MutedLifespanColour;
    public List<Image> RarityColour;
    public Image MutationIcon;
    public Image MutationBG;
    public Image LifespanIcon;
    public List<TMP_Text> GenomeColourText;
    public List<TMP_Text> PotencyText;
    public List<Image> PotencyColors;
    public List<Image> RarityColors;
    public List<Image> RarityMutedColors;
    public TMP_Text MutationText;
    public TMP_Text LifespanText;
    public TMP_Text RarityText;
    public TMP_Text RarityTextColour;
    public Image RarityBG;
    public Image RarityIcon;
    public ToolTipModule RarityTooltip;
    public List<Image> StabilizedColours;
    public TMP_Text StabilizedText;
    public ToolTipModule StabilizedTooltip;
    public TMP_Text animalCount;
    public Image animalCountBG;
    public GameObject inUseInfo;
    public GameObject usedAsBaitInfo;
    public GameObject usedForCloningInfo;
    public GameObject usedForResearch;
    public GameObject sequenceFullInfo;
    public GameObject inSequenceInfo;

    /// <summary>
    /// Passes !isAvailable to GetAnimal, then shows the listing's total animal count, for example
    /// "x4" for four animals, whatever the availability.
    /// </summary>
    public void SetGenome(AnimalTypeListing animalTypeListing)
    {
        SetGenome(animalTypeListing.GetAnimal(!animalTypeListing.isAvailable));
        animalCount.text = $"x{animalTypeListing.animals.Count}";
    }

    /// <summary>
    /// Shows availableAnimals rather than a total. For example, 2 available gives "x2".
    /// </summary>
    public void SetGenome(InventoryInfo faunaInfo)
    {
        SetGenome(faunaInfo.def);
        animalCount.text = $"x{faunaInfo.availableAnimals}";
    }

    /// <summary>
    /// A null instance greys out the genome and clears potency, and it skips the stability labels
    /// and usage badges, so those keep whatever state they had before.
    /// </summary>
    public void SetGenome(AnimalInstance animalInstance)
    {
        if (animalInstance == null)
        {
            SetGenomeColour(UIStyle.Instance.GetColour(UIColours.Grey), UIStyle.Instance.GetColour(UIColours.Grey));
            foreach (TMP_Text text in PotencyText)
            {
                text.text = string.Empty;
                text.color = UIStyle.Instance.GetColour(UIColours.Grey);
            }
            foreach (Image PotencyColor in PotencyColors)
            {
                PotencyColor.color = UIStyle.Instance.GetColour(UIColours.Grey);
            }
            return;
        }
        // The definition-level visuals come first, and the instance-specific stability and usage
        // parts are layered on top of them.
        SetGenome(animalInstance.animalDefinition);

        // The stability block runs only on prefabs that have StabilizedText assigned.
        if (StabilizedText != null)
        {
            try
            {
                // status starts as Stabilized, so the infinite-population branch colours
                // StabilizedColours as Stabilized.
                var status = Habitat.Habitant.PopulationStatus.Stabilized;
                // An animal with no capture source, or whose source has a genomeProductionModule,
                // which is tested through Unity's object-to-bool conversion, counts as an
                // unlimited supply.
                if(animalInstance.capturedFrom == null || animalInstance.capturedFrom.genomeProductionModule)
                {
                    StabilizedText.text = LocalizationManager.Localize("_PopulationInfinite");
                    StabilizedText.color = UIStyle.Instance.GetHabitatStatusColour(Habitat.Habitant.PopulationStatus.Stabilized, false);
                    if (StabilizedTooltip != null)
                    {
                        StabilizedTooltip.tooltipHeader = "_GenomeStabilizedTooltip";
                    }
                }
                else
                {
                    // This chain can throw if the hunting module or its target habitat is missing.
                    // The catch below then falls back to the depleting labels.
                    Habitat habitat = animalInstance.capturedFrom.genomeHuntingModule.targetHabitat;
                    status = habitat.habitant.CurrentPopulationStatus;

                    // Only a stabilized habitat shows its own status text. Every other status,
                    // including Idle, is shown as "will deplete".
                    if (status == Habitat.Habitant.PopulationStatus.Stabilized)
                    {
                        StabilizedText.text = habitat.GetPopulationStatus().ToUpper();
                        StabilizedText.color = UIStyle.Instance.GetHabitatStatusColour(status, false);
                        if (StabilizedTooltip != null)
                        {
                            StabilizedTooltip.tooltipHeader = "_GenomeStabilizedTooltip";
                        }
                    }
                    else
                    {
                        // The text uses the Idle colour here, but the StabilizedColours loop below
                        // still uses the habitat's actual status.
                        StabilizedText.text = LocalizationManager.Localize("_GenomeWillDeplete").ToUpper();
                        StabilizedText.color = UIStyle.Instance.GetHabitatStatusColour(Habitat.Habitant.PopulationStatus.Idle, false);
                        if (StabilizedTooltip != null)
                        {
                            StabilizedTooltip.tooltipHeader = "_GenomeDepletingTooltip";
                        }
                    }
                }
                // This loop is inside the try, so if the lookup throws, the StabilizedColours
                // images keep their previous colours.
                foreach (Image image in StabilizedColours)
                {
                    image.color = UIStyle.Instance.GetHabitatStatusColour(status, false);
                }
            }
            catch (System.Exception)
            {
                StabilizedText.text = LocalizationManager.Localize("_GenomeWillDeplete").ToUpper();
                StabilizedText.color = UIStyle.Instance.GetHabitatStatusColour(Habitat.Habitant.PopulationStatus.Idle, false);
                if (StabilizedTooltip != null)
                {
                    StabilizedTooltip.tooltipHeader = "_GenomeDepletingTooltip";
                }
            }
        }
        
        var usage = animalInstance.GetUsage();

        // With no cloning lab module selected, the badges are neither shown nor hidden and keep
        // their earlier state.
        if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule != null)
        {
            // An animal already in the selected lab's batch hides every badge, because each
            // condition below starts with !isInCloningInput.
            bool isInCloningInput = SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.animalsInBatch.Contains(animalInstance);
            // The slots count as full once the batch holds at least CurrentUnlockedSlots genomes.
            // For example, 3 genomes with 3 unlocked slots is full.
            bool fullSlots = SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.genomesInBatch.Count >= SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.CurrentUnlockedSlots;
            if (inUseInfo != null)
            {
                // This shows for any usage other than Idle. The specific bait, cloning and
                // research badges can appear alongside it.
                inUseInfo.SetActive(!isInCloningInput && usage != GenomeHuntingModule.CapturedFaunaUsage.Idle);
            }
            if (sequenceFullInfo != null)
            {
                // This only flags idle animals, because an animal already used elsewhere is
                // covered by the other badges.
                sequenceFullInfo.SetActive(!isInCloningInput && fullSlots && usage == GenomeHuntingModule.CapturedFaunaUsage.Idle);
            }
            if (usedAsBaitInfo != null)
            {
                usedAsBaitInfo.SetActive(!isInCloningInput && usage == GenomeHuntingModule.CapturedFaunaUsage.Bait);
            }
            if (usedForCloningInfo != null)
            {
                usedForCloningInfo.SetActive(!isInCloningInput && usage == GenomeHuntingModule.CapturedFaunaUsage.CloningLab);
            }
            if (usedForResearch != null)
            {
                usedForResearch.SetActive(!isInCloningInput && usage == GenomeHuntingModule.CapturedFaunaUsage.ResearchLab);
            }
        }
    }
    /// <summary>
    /// A null definition greys out the genome colours and potency and returns, leaving the
    /// lifespan, mutation and rarity visuals as they were.
    /// </summary>
    public void SetGenome(AnimalDefinition animal)
    {
        if (animal == null)
        {
            SetGenomeColour(UIStyle.Instance.GetColour(UIColours.Grey), UIStyle.Instance.GetColour(UIColours.Grey));
            foreach (TMP_Text text in PotencyText)
            {
                text.text = string.Empty;
                text.color = UIStyle.Instance.GetColour(UIColours.Grey);
            }
            foreach (Image PotencyColor in PotencyColors)
            {
                PotencyColor.color = UIStyle.Instance.GetColour(UIColours.Grey);
            }
            return;
        }
        float potency = animal.genomeData.GenomePotency;
        if (GenomeNameText != null)
        {
            // This shows the uppercased result of GetNameLocalisationKey, without passing it
            // through LocalizationManager.
            GenomeNameText.text = animal.GetNameLocalisationKey().ToUpper();
        }

        //Text references
        if (CrewTypeText != null)
        {
            CrewTypeText.text = animal.genomeData.GetGenomeTypeKey().ToUpper();
        }

        Color col1;
        Color col2;

        {
            // The genome colours are always set from the specialist type. Only the potency colour
            // falls back to grey.
            SetGenomeColour(UIStyle.Instance.GetCrewSpecialistColour(animal.genomeData.genomeSpecialistType), UIStyle.Instance.GetCrewSpecialistMutedColour(animal.genomeData.genomeSpecialistType));
            // A potency of exactly 0 is grey. Any other value, including a negative one, uses the
            // specialist colour.
            col1 = potency != 0f ? UIStyle.Instance.GetCrewSpecialistColour(animal.genomeData.genomeSpecialistType) : UIStyle.Instance.GetColour(UIColours.Grey);
            foreach (TMP_Text text in PotencyText)
            {
                // Invariant culture keeps the decimal point whatever the player's locale, so 12.5
                // shows as "12.5%" rather than "12,5%".
                text.text = potency.ToString(CultureInfo.InvariantCulture) + "%";
                text.color = col1;
            }
            foreach (Image PotencyColor in PotencyColors)
            {
                PotencyColor.color = col1;
            }
        }

        if (CrewTypeIcon != null)
        {
            CrewTypeIcon.sprite = UIStyle.Instance.GetSpecialistSprite(animal.genomeData.genomeSpecialistType);
        }

        // col1 is reused here for the good colour, and later the Green/DarkGreen pair marks good
        // values and Red/DarkRed bad ones. Neutral values use DAFFEA with a grey muted colour.
        col1 = UIStyle.Instance.GetColour(UIColours.Green);
        col2 = UIStyle.Instance.GetColour(UIColours.DarkGreen);
        Color col3 = UIStyle.Instance.GetColour(UIColours.Red);
        Color col4 = UIStyle.Instance.GetColour(UIColours.DarkRed); ;
        Color col5 = UIStyle.Instance.GetColour(UIColours.DAFFEA);
        Color col6 = UIStyle.Instance.GetColour(UIColours.Grey);

        //Lifespan Colour stuff
        int lifespan = animal.genomeData.Lifespan;

        // Positive values get an explicit sign, so 5 shows "+5", while -3 shows "-3" and 0 shows
        // "0".
        if (lifespan > 0)
        {
            if (LifespanText != null)
            {
                LifespanText.text = string.Format($"+{lifespan}");
            }
        }
        else
        {
            if (LifespanText != null)
            {
                LifespanText.text = string.Format($"{lifespan}");
            }
        }

        // A longer lifespan is good (green), a shorter one is bad (red), and 0 is neutral.
        if (lifespan > 0)
        {
            if (LifespanText != null)
            {
                LifespanText.color = col1;
            }
            foreach (var item in LifespanColour)
            {
                item.color = col1;
            }
            foreach (Image image in MutedLifespanColour)
            {
                image.color = col2;
            }
        }
        else if (animal.genomeData.Lifespan < 0)
        {
            if (LifespanText != null)
            {
                LifespanText.color = col3;
            }
            foreach (var item in LifespanColour)
            {
                item.color = col3;
            }
            foreach (Image image in MutedLifespanColour)
            {
                image.color = col4;
            }

        }
        else
        {
            if (LifespanText != null)
            {
                LifespanText.color = col5;
            }
            foreach (Image item in LifespanColour)
            {
                item.color = col5;
            }
            foreach (var item in MutedLifespanColour)
            {
                item.color = col6;
            }
        }

        // Mutation change stuff

        if (MutationText != null)
            MutationText.text = string.Format($"{animal.genomeData.MutationChance}");

        //Mutation icon/colour

        var trait = animal.genomeData.Trait;
        // A genome without a trait that still lowers the mutation chance is given the
        // ReduceMutations icon, so the reduction has a visible icon.
        if (trait == ECATrait.None && animal.genomeData.MutationChance < 0)
            trait = ECATrait.ReduceMutations;

        // MutationIcon and MutationBG are used without null checks, so every prefab that uses this
        // method must assign them.
        MutationIcon.sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(trait);
        MutationIcon.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(trait);
        MutationBG.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(trait);

        // The colours are the reverse of lifespan: a negative mutation chance is good and green, a
        // positive one is bad and red.
        if (animal.genomeData.MutationChance < 0)
        {
            if (MutationText != null)
                MutationText.color = col1;
            foreach (var item in MutationColour)
            {
                item.color = col1;
            }
            foreach (var item in MutedMutationColour)
            {
                item.color = col2;
            }
        }
        else if (animal.genomeData.MutationChance > 0)
        {
            if (MutationText != null)
                MutationText.color = col3;
            foreach (var item in MutationColour)
            {
                item.color = col3;
            }
            foreach (var item in MutedMutationColour)
            {
                item.color = col4;
            }
        }
        else
        {
            if (MutationText != null)
                MutationText.color = col5;
            foreach (Image item in MutationColour)
            {
                item.color = col5;
            }
            foreach (Image item in MutedMutationColour)
            {
                item.color = col6;
            }
        }

        if (RarityText != null)
        {
            // The rarity string is a localisation key. It is localized for the label, while the
            // tooltip below receives the raw key as its header.
            RarityText.text = Assets.SimpleLocalization.LocalizationManager.Localize(animal.GetAnimalRarityString()).ToUpper();
        }

        if (RarityTextColour != null)
        {
            RarityTextColour.color = UIStyle.Instance.GetRarityColour(animal.animalRarity);
        }

        if (RarityTooltip != null)
        {
            RarityTooltip.tooltipHeader = animal.GetAnimalRarityString();
        }

        if (RarityIcon != null)
        {
            RarityIcon.sprite = UIStyle.Instance.GetRaritySprite(animal.animalRarity);
        }
        if (RarityBG != null)
        {
            // The background takes the specialist muted colour, not a rarity colour, while the
            // count background and RarityColors use the rarity colour.
            RarityBG.color = UIStyle.Instance.GetCrewSpecialistMutedColour(animal.genomeData.genomeSpecialistType);
        }
        if (animalCountBG != null)
        {
            animalCountBG.color = UIStyle.Instance.GetRarityColour(animal.animalRarity);
        }
        foreach (Image item in RarityColors)
        {
            item.color = UIStyle.Instance.GetRarityColour(animal.animalRarity);
        }

        foreach (Image item in RarityMutedColors)
        {
            // The true argument selects the muted variant of the rarity colour for these images.
            item.color = UIStyle.Instance.GetRarityColour(animal.animalRarity, true);
        }
    }

    /// <summary>
    /// Applies full to the GenomeColours images and GenomeColourText texts, and muted to the
    /// MutedGenomeColours images. Both the null paths and the definition path rely on this.
    /// </summary>
    public void SetGenomeColour(Color full, Color muted)
    {
        foreach (Image image in GenomeColours)
        {
            image.color = full;
        }

        foreach (Image image in MutedGenomeColours)
        {
            image.color = muted;
        }

        foreach (TMP_Text text in GenomeColourText)
        {
            text.color = full;
        }
    }
}
