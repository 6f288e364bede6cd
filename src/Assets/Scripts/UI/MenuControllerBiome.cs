/*
 * Drives the menu's biome information panel and its current-location label. CycleBiomePanel steps
 * a wrapping index through the generated biomes and passes the chosen biome to
 * UpdateBiomeInformationPanel, which fills the text, the sprite and both resource inventories.
 * DiscoverBiome runs a real-time coroutine that opens the biome lens and holds the
 * showingNewDiscovery flag, which makes panel updates return early. GetBiomeSpeciesInfo totals
 * population per species and subscribes to each habitant's population event. It keeps those
 * habitants in cacheHabitants so the next panel update or query can unsubscribe them.
 */
using Assets.SimpleLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MenuControllerBiome : MonoBehaviour
{
    [SerializeField] private MenuController menuController;
    [SerializeField] private BiomeResourceInventory biomeResourceInventory;
    [SerializeField] private AquaticLifeResourceInventory aquaticLifeResourceInventory;
    [SerializeField] private GameObject locationDisplayPanel;
    [SerializeField] private GameObject biomeDiscoveryPanel;
    [SerializeField] private Text locationDisplayPanelText;
    [SerializeField] private Text biomeDiscoveryPanelText;
    [SerializeField] private Text biomeInfoText;
    [SerializeField] private Image biomeImage;

    [Header("Biome Images")]
    [SerializeField] private Sprite volcanicBiomeImage;
    [SerializeField] private Sprite seaGrassDunesBiomeImage;
    [SerializeField] private Sprite kelpForestBiomeImage;
    [SerializeField] private Sprite darkGlowsBiomeImage;
    [SerializeField] private Sprite coralReefBiomeImage;
    [SerializeField] private Sprite bassaltColumnsBiomeImage;
    [SerializeField] private Sprite anomalousBiomeImage;

    /// <summary>
    /// Summed current and maximum population of one species across all its habitants in a biome.
    /// </summary>
    public struct SpeciesInfo
    {
        public AnimalDefinition animalDefinition;
        public int currentAmount;
        public int maxAmount;

        public Habitat.Habitant habitant;
    }
    /// <summary>
    /// The list last returned by GetBiomeSpeciesInfo. UpdateFishInventoryUI writes into this same
    /// list, so a caller holding it sees live totals; because SpeciesInfo is a struct, entries are
    /// replaced rather than edited in place.
    /// </summary>
    List<SpeciesInfo> speciesInfos;
    /// <summary>
    /// While true, UpdateBiomeInformationPanel returns at once and leaves the panel unchanged.
    /// </summary>
    bool showingNewDiscovery = false;


    /// <summary>
    /// Position in generatedBiomes; it wraps at both ends. With 3 biomes, moving forward from 2
    /// gives 3, which is past the last index, so it becomes 0; moving back from 0 gives -1, which
    /// becomes 2.
    /// </summary>
    int index = 0;
    public void CycleBiomePanel(bool forward)
    {
        if (forward)
        {
            index++;
            if (index > SceneReferenceController.SR.biomeController.generatedBiomes.Count - 1)
            {
                index = 0;
            }
        }
        else
        {
            index--;
            if (index < 0)
            {
                index = SceneReferenceController.SR.biomeController.generatedBiomes.Count - 1;
            }
        }

        UpdateBiomeInformationPanel(SceneReferenceController.SR.biomeController.generatedBiomes[index]);
    }
    public void UpdateBiomeInformationPanel(Biome biome)
    {
        if (showingNewDiscovery)
        {
            return;
        }

        if (biome != null)
        {
            // Drops the population subscriptions of the previously shown biome, so its habitants
            // stop rewriting speciesInfos.
            UnsubscribeUpdatingFishUI();

            // Discovered biomes get a localized prefix; otherwise the empty prefix leaves a
            // leading space before the name.
            biomeDiscoveryPanelText.text = $"{(biome.BiomeDiscovered ? LocalizationManager.Localize("_Discovered") : "")} {LocalizationManager.Localize(biome.biomeName)}";
            biomeInfoText.text = LocalizationManager.Localize(biome.biomeDescription);
            // A biome type with no case here keeps whatever sprite was shown before.
            switch (biome.biomeType)
            {
                case BiomeTypes.Anomalous:
                    biomeImage.sprite = anomalousBiomeImage;
                    break;
                case BiomeTypes.CoralReef:
                    biomeImage.sprite = coralReefBiomeImage;
                    break;
                case BiomeTypes.DarkGlows:
                    biomeImage.sprite = darkGlowsBiomeImage;
                    break;
                case BiomeTypes.KelpForest:
                    biomeImage.sprite = kelpForestBiomeImage;
                    break;
                case BiomeTypes.SeaGrassDunes:
                    biomeImage.sprite = seaGrassDunesBiomeImage;
                    break;
                case BiomeTypes.Volcanic:
                    biomeImage.sprite = volcanicBiomeImage;
                    break;
            }

            //Biome Resource Info
            biomeResourceInventory.inventoryBase.ClearInventory();

            // The biome reference is assigned before CreateInventory builds the rows.
            biomeResourceInventory.selectedBiomeReferance = biome;

            biomeResourceInventory.CreateInventory(biome.totalResourceAmount);

            //Aquatic Life Info
            aquaticLifeResourceInventory.inventoryBase.ClearInventory();
            
            aquaticLifeResourceInventory.CreateInventory(biome.UnlockedSpeciesInfos);
        }
        else
        {
            // A null biome means none is selected: the generic reef heading and unknown text are
            // shown, both inventories are emptied, and the image is left as it was.
            biomeDiscoveryPanelText.text = LocalizationManager.Localize("_Reefs").ToUpper();
            biomeInfoText.text = LocalizationManager.Localize("_Unknown");

            //Biome Resource Info
            biomeResourceInventory.inventoryBase.ClearInventory();
            //Aquatic Life Info

            aquaticLifeResourceInventory.inventoryBase.ClearInventory();
        }
    }
    /// <summary>
    /// Uses the same localized biome name as the info panel, upper-cased; null falls back to the
    /// reef heading.
    /// </summary>
    public void UpdateCurrentLocationPanel(Biome biome)
    {
        if (biome != null)
        {
            locationDisplayPanelText.text = LocalizationManager.Localize(biome.biomeName).ToUpper();
        }
        else
        {
            locationDisplayPanelText.text = LocalizationManager.Localize("_Reefs").ToUpper();
        }
    }

    public void DiscoverBiome(Biome biome)
    {
        StartCoroutine(DiscoverBiomeCoroutine(biome));
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so both delays run even while the game is
    /// paused. For the 7 seconds the flag is held, any other UpdateBiomeInformationPanel call is
    /// ignored.
    /// </summary>
    IEnumerator DiscoverBiomeCoroutine(Biome biome)
    {
        yield return new WaitForSecondsRealtime(2.0f);

        showingNewDiscovery = true;
        SceneReferenceController.SR.menuController.menuControllerLenses.ToggleBiomeLens(true);

        UpdateBiomeInformationPanel(biome);
        
        yield return new WaitForSecondsRealtime(7.0f);

        showingNewDiscovery = false;
    }

    /// <summary>
    /// The sender is the habitant whose population changed, and value is its new population. The
    /// species total is rebuilt as that value plus the populations of every other cached habitant
    /// of the same species. For example, with cached habitants at 4 and 6, the first changing to 5
    /// gives 5 + 6 = 11. maxAmount is not touched.
    /// </summary>
    private void UpdateFishInventoryUI(object sender, int value)
    {
        Habitat.Habitant habitant = (Habitat.Habitant)sender;

        for (int i = 0; i < speciesInfos.Count; i++)
        {
            if (speciesInfos[i].animalDefinition.animalID == habitant.AnimalDefinition.animalID)
            {
                var speciesInfo = speciesInfos[i];
                speciesInfo.currentAmount = value + cacheHabitants.Where(h => !ReferenceEquals(h, habitant) && h.AnimalDefinition.animalID == habitant.AnimalDefinition.animalID).Sum(h => h.Population);
                speciesInfos[i] = speciesInfo;
            }
        }
    }

    /// <summary>
    /// Every habitant currently subscribed to UpdateFishInventoryUI, so each can be unsubscribed
    /// later.
    /// </summary>
    List<Habitat.Habitant> cacheHabitants = new List<Habitat.Habitant>(0);
    private void UnsubscribeUpdatingFishUI()
    {
        for (int i = 0; i < cacheHabitants.Count; i++)
        {

            cacheHabitants[i].OnPopulationChanged -= UpdateFishInventoryUI;
        }

        cacheHabitants.Clear();
    }

    /// <summary>
    /// For each species listed on the biome, asks the wildlife manager for the biome's habitants
    /// with that animal ID. Species with no habitants are left out of the result. A fresh list
    /// replaces speciesInfos, so a list returned by an earlier call no longer receives updates.
    /// </summary>
    public List<SpeciesInfo> GetBiomeSpeciesInfo(Biome biome)
    {
        UnsubscribeUpdatingFishUI();
        var wam = SceneReferenceController.SR.wildlifeAcquisitionManager;

        speciesInfos = new List<SpeciesInfo>(0);

        List<Habitat.Habitant> habitants = new List<Habitat.Habitant>(0);
        for (int i = 0; i < biome.animalSpecies.Count; i++)
        {
            habitants.Clear();
            SpeciesInfo speciesInfo = new SpeciesInfo();

            //active species
            
            
            habitants = wam.GetAllHabitantsInBiome(biome,  x => x.AnimalDefinition.animalID == biome.animalSpecies[i].animalID);


            //if any active species
            if (habitants.Any())
            {

                for (int j = 0; j < habitants.Count; j++)
                {
                    speciesInfo.animalDefinition = biome.animalSpecies[i];
                    // Totals accumulate across all habitants of the species, for example two
                    // habitants of 3/10 and 5/10 give 8/20.
                    speciesInfo.currentAmount += habitants[j].Population;
                    speciesInfo.maxAmount += habitants[j].maxPopulation;

                    // Each habitant is subscribed and cached together, so
                    // UnsubscribeUpdatingFishUI can later remove exactly these handlers.
                    habitants[j].OnPopulationChanged += UpdateFishInventoryUI;

                    cacheHabitants.Add(habitants[j]);
                }

                speciesInfos.Add(speciesInfo);
            }
        }

        return speciesInfos;
    }
}
