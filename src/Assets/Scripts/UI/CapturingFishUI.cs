/*
 * Fills a fauna capture panel from three serializable sub-views: genome info, capture or trap
 * status, and habitat population health. UpdateUI picks the data source by module. A building with
 * a genome production module shows that module's animal definition, its production state and a
 * fixed stabilized health display. Any other building reads its snapped habitat and genome hunting
 * module. Colours and sprites come from UIStyle.Instance, and labels are localized through
 * LocalizationManager.
 */
using System;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CapturingFishUI : MonoBehaviour
{
    [Serializable]
    public class FishInformationUI
    {
        [SerializeField] private SelectedBaitUI fishBasicInfo;
        [SerializeField] private TMP_Text fishIndex;
        [SerializeField] private TMP_Text lifespan;
        [SerializeField] private Image lifespanIcon;
        [SerializeField] private Image lifespanBGIcon;
        [SerializeField] private Image lifespanBorderIcon;
        [SerializeField] private TMP_Text aggressionChance;
        [SerializeField] private Image aggressionIcon;
        [SerializeField] private Image aggressionBGIcon;
        [SerializeField] private Image aggressionBorderIcon;
        [SerializeField] private Image genomeTypeBG;
        [SerializeField] private Image genomeTypeIcon;
        [SerializeField] private Image genomeTypeIconBG;
        [SerializeField] private TMP_Text genomeTypeText;
        [SerializeField] private Image potencyFrame;
        [SerializeField] private TMP_Text potency;
        [SerializeField] private Image rarityBG;
        [SerializeField] private Image rarityIcon;
        [SerializeField] private Image populationFrame;
        [SerializeField] private Image indexBG;
        [SerializeField] private Image potencyBG;
        [SerializeField] private Image potencyIcon;

        /// <summary>
        /// Forwards the habitat's current habitant definition, so the habitat and its habitant must
        /// be non-null.
        /// </summary>
        public void UpdateFishInfoUI(Habitat habitat)
        {
            var animalDefinition = habitat.habitant.AnimalDefinition;
            UpdateFishInfoUI(animalDefinition);
        }
        public void UpdateFishInfoUI(AnimalDefinition animalDefinition)
        {
            var uiStyle = UIStyle.Instance;
            fishBasicInfo.UpdateUI(animalDefinition);
            // D3 pads the ID to three digits; for example, 7 becomes #007.
            fishIndex.text = $"#{animalDefinition.animalID:D3}";
            
            lifespan.text = $"{animalDefinition.genomeData.Lifespan}";
            // The aggression label displays the genome's MutationChance as a percentage.
            aggressionChance.text = $"{animalDefinition.genomeData.MutationChance}%";
            genomeTypeText.text = animalDefinition.genomeData.GetGenomeTypeKey();
            
            // One specialist colour tints the genome type background, potency frame, potency text,
            // icon background and potency background.
            var genomeColour = uiStyle.GetCrewSpecialistColour(animalDefinition.genomeData.genomeSpecialistType);
            genomeTypeBG.color = genomeColour;
            potencyFrame.color = genomeColour;
            potency.text = $"{animalDefinition.genomeData.GenomePotency}%";
            potency.color = genomeColour;
            genomeTypeIcon.sprite = uiStyle.GetSpecialistSprite(animalDefinition.genomeData.genomeSpecialistType);
            genomeTypeIconBG.color = genomeColour;

            // Mutation chance is negated, so a positive chance colours red. Lifespan keeps its
            // sign: green when positive, red when negative, neutral at zero.
            var aggressionColour = GetBonusColor(-animalDefinition.genomeData.MutationChance, false);
            var lifespanBGColour = GetBonusColor(animalDefinition.genomeData.Lifespan, false);
            var lifespanColor = GetBonusColor(animalDefinition.genomeData.Lifespan, true);
            
            lifespan.color = lifespanBGColour;
            lifespanIcon.color = lifespanBGColour;
            
            lifespanBGIcon.color = lifespanColor;
            lifespanBorderIcon.color = lifespanBGColour;
            
            // The trait icon and its tint come from the crew trait manager, while the border and
            // text follow the mutation-chance colour.
            var ecaTrait = animalDefinition.genomeData.GetTrait();
            aggressionIcon.sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(ecaTrait);
            aggressionIcon.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(ecaTrait);
            aggressionBorderIcon.color = aggressionColour;
            aggressionChance.color = aggressionColour;
            
            // The rarity background and the population frame share a single rarity colour.
            rarityBG.color = populationFrame.color = UIStyle.Instance.GetRarityColour(
                animalDefinition.animalRarity, false);
            rarityIcon.sprite = UIStyle.Instance.GetRaritySprite(animalDefinition.animalRarity);
            
            potencyBG.color = genomeColour;
            potencyIcon.color = uiStyle.GetColour(UIColours.Grey);
        }

        /// <summary>
        /// Maps a value's sign to a colour, and background selects the darker variant. Zero gives
        /// Grey or DAFFEA, positive gives DarkGreen or Green, and negative gives DarkRed or Red.
        /// For example, -5 with background false returns Red.
        /// </summary>
        private Color GetBonusColor(float value, bool background)
        {
            if (value == 0)
            {
                return background ? UIStyle.Instance.GetColour(UIColours.Grey) : UIStyle.Instance.GetColour(UIColours.DAFFEA);
            }

            return value > 0 ? background ? UIStyle.Instance.GetColour(UIColours.DarkGreen) :
                UIStyle.Instance.GetColour(UIColours.Green) : background ? UIStyle.Instance.GetColour(UIColours.DarkRed) : UIStyle.Instance.GetColour(UIColours.Red);
        }
    }

    [Serializable]
    public class CapturingUI
    {
        [SerializeField] private Image iconBG;
        [SerializeField] private Image icon;
        [SerializeField] private Image capturingInfoBG;
        [SerializeField] private Image sliderFill;
        [SerializeField] private Image sliderBG;
        [SerializeField] private TMP_Text capturingText;
        [SerializeField] private TMP_Text captureTime;
        [SerializeField] private Slider capturingSlider;
        
        /// <summary>
        /// Localization keys, resolved each time a status label is set.
        /// </summary>
        private string notCapturedState = "_CaptureHaltedText";
        private string usedByCloning = "_InUseCloning";
        private string usedAsBait = "_InUseBait";
        private string usedByResearchLab = "_InUseResearch";
        private string notUsed = "_NotInUse";
        
        /// <summary>
        /// While the module is producing, the label follows GetUsage: cloning, bait and research
        /// lab each get their own key, and any other value shows the not-in-use key.
        /// </summary>
        public void UpdateCaptureUI(GenomeModule gm)
        {
            var uiStyle = UIStyle.Instance;
            if (gm.IsProducing)
            {
                iconBG.color = capturingInfoBG.color = sliderBG.color = uiStyle.GetColour(UIColours.Grey);
                icon.color = capturingText.color = sliderFill.color = uiStyle.GetColour(UIColours.DAFFEA);
                icon.sprite = uiStyle.GetSprite(UISprites.Bait);
                var useCase = gm.GetUsage();
                if (useCase == GenomeHuntingModule.CapturedFaunaUsage.CloningLab)
                    capturingText.text = LocalizationManager.Localize(usedByCloning);
                else if (useCase == GenomeHuntingModule.CapturedFaunaUsage.Bait)
                    capturingText.text = LocalizationManager.Localize(usedAsBait);
                else if (useCase == GenomeHuntingModule.CapturedFaunaUsage.ResearchLab)
                    capturingText.text = LocalizationManager.Localize(usedByResearchLab);
                else capturingText.text = LocalizationManager.Localize(notUsed);

                // captureTime is cleared in both branches. The slider is reset to 0 only when
                // halted and left untouched while producing.
                captureTime.text = string.Empty;
            }
            else
            {
                iconBG.color = capturingInfoBG.color = sliderBG.color = uiStyle.GetColour(UIColours.DarkRed);
                icon.color = capturingText.color = sliderFill.color = uiStyle.GetColour(UIColours.Red);
                icon.sprite = uiStyle.GetSprite(UISprites.Halt);
                capturingText.text = LocalizationManager.Localize(notCapturedState);
                captureTime.text = string.Empty;
                capturingSlider.value = 0;
            }
        }
        
        /// <summary>
        /// The trap counts as working when its bait is valid. In this overload only cloning and
        /// bait get their own labels; every other usage shows the not-in-use key.
        /// </summary>
        public void UpdateCaptureUI(GenomeHuntingModule ghm)
        {
            var uiStyle = UIStyle.Instance;
            if (IsTrapFunctioning(ghm))
            {
                iconBG.color = capturingInfoBG.color = sliderBG.color = uiStyle.GetColour(UIColours.Grey);
                icon.color = capturingText.color = sliderFill.color = uiStyle.GetColour(UIColours.DAFFEA);
                icon.sprite = uiStyle.GetSprite(UISprites.Bait);
                
                var useCase = ghm.GetUsage();
                if (useCase == GenomeHuntingModule.CapturedFaunaUsage.CloningLab)
                    capturingText.text = LocalizationManager.Localize(usedByCloning);
                else if (useCase == GenomeHuntingModule.CapturedFaunaUsage.Bait)
                    capturingText.text = LocalizationManager.Localize(usedAsBait);
                else capturingText.text = LocalizationManager.Localize(notUsed);

                captureTime.text = string.Empty;
            }
            else
            {
                iconBG.color = capturingInfoBG.color = sliderBG.color = uiStyle.GetColour(UIColours.DarkRed);
                icon.color = capturingText.color = sliderFill.color = uiStyle.GetColour(UIColours.Red);
                icon.sprite = uiStyle.GetSprite(UISprites.Halt);
                capturingText.text = LocalizationManager.Localize(notCapturedState);
                captureTime.text = string.Empty;
                capturingSlider.value = 0;
            }
        }

        /// <summary>
        /// The trap state is decided here, from bait validity alone.
        /// </summary>
        private bool IsTrapFunctioning(GenomeHuntingModule ghm)
        {
            return ghm.IsBaitValid();
        }
    }
    
    [Serializable]
    public class HabitatHealthUI
    {
        [SerializeField] private Image healthFrame;
        [SerializeField] private TMP_Text healthStatus;
        [SerializeField] private TMP_Text population;
        [SerializeField] private Slider healthSlider;
        [SerializeField] private Image sliderFill;
        [SerializeField] private Image sliderBG;

        public void UpdateHabitatUI(Habitat habitat)
        {
            var uiStyle = UIStyle.Instance;
            var populationStatus = Habitat.Habitant.PopulationStatus.Stabilized;
            
            // A null habitat falls back to a full bar, stabilized colours and label, and an empty
            // population text.
            if(habitat == null)
            {
                sliderFill.color = healthFrame.color = uiStyle.GetHabitatStatusColour(populationStatus);
                sliderBG.color = uiStyle.GetHabitatStatusColour(populationStatus, true);
                healthStatus.text = LocalizationManager.Localize("_PopulationStatusStabilized");
                population.text = string.Empty;
                healthSlider.maxValue = 1;
                healthSlider.minValue = 0;
                healthSlider.value = 1;
            }
            else
            {
                populationStatus = habitat.habitant.CurrentPopulationStatus;
                sliderFill.color = healthFrame.color = uiStyle.GetHabitatStatusColour(populationStatus);
                sliderBG.color = uiStyle.GetHabitatStatusColour(populationStatus, true);
                healthStatus.text = LocalizationManager.Localize(habitat.GetPopulationStatus());

                // The population percentage text appears only while the population is depleting or
                // stabilized; other statuses clear it.
                if (populationStatus == Habitat.Habitant.PopulationStatus.Depleting || populationStatus == Habitat.Habitant.PopulationStatus.Stabilized)
                {
                    population.text = habitat.habitant.PopulationPercentString;
                }
                else
                {
                    population.text = string.Empty;
                }

                // The range is fixed at 0 to 1, so PopulationPercent fills the bar as a fraction;
                // for example, 0.4 fills 40%. The Slider clamps any value outside that range.
                healthSlider.maxValue = 1;
                healthSlider.minValue = 0;
                healthSlider.value = habitat.habitant.PopulationPercent;
            }
        }
    }
    
    /// <summary>
    /// Sub-views set up in the inspector; UpdateUI refreshes all three.
    /// </summary>
    public FishInformationUI fishInformation;
    public CapturingUI capturing;
    public HabitatHealthUI habitatHealth;

    public void UpdateUI(BuildingModule bm)
    {
        // Unity's component bool check treats a destroyed or unassigned module as absent, which
        // sends the building to the habitat branch.
        if (bm.genomeProductionModule)
        {
            fishInformation.UpdateFishInfoUI(bm.genomeProductionModule.animalDefinition);
            habitatHealth.UpdateHabitatUI(null);
            capturing.UpdateCaptureUI(bm.genomeProductionModule);
        }
        else
        {
            fishInformation.UpdateFishInfoUI(bm.snappedHabitat);
            habitatHealth.UpdateHabitatUI(bm.snappedHabitat);
            capturing.UpdateCaptureUI(bm.genomeHuntingModule);
        }
    }
}
