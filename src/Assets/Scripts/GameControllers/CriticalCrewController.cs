/*
 * Keeps the counts behind the critical-state alerts, as public properties and fields that other
 * code reads. Initialise turns on the timer in Update and runs a first count, so nothing is
 * counted before it. Each pass first drops expired deaths, then runs CountCrew, CountBuildings and
 * CountUnitsAndFauna over the scene's managers, and then asks the critical-crew menu to redraw. A
 * pass that finds no scene references or crew or building manager leaves every count as it was.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Counts the crew, buildings and units in a critical state (the alerts MenuControllerCriticalCrew shows and CrewRelationsManager weighs).
// Recounted on a timer and when UpdateCriticalCrewCountFastTrack is called; each test matches the list the alert cycles through.
public class CriticalCrewController : MonoBehaviour, IInitialise
{
    /// <summary>
    /// Seconds of real time between recounts, since Update adds unscaled delta time.
    /// </summary>
    public float updateInterval = 1f;
    /// <summary>
    /// Seconds of game time (Time.time) a death stays counted; a death at 100 is dropped by the
    /// first pass after 400.
    /// </summary>
    public float recentDeathDuration = 300f;

    public int NumberOfHungryCrew { get; private set; }
    public int NumberOfStarvingCrew { get; private set; }
    public int NumberOfLowOxygenCrew { get; private set; }
    public int NumberOfHomelessCrew { get; private set; }
    public int NumberOfInDarknessCrew { get; private set; }
    public int NumberOfDestroyedBuildings { get; private set; }
    public int NumberOfGeneratorsNotOnGrid { get; private set; }
    public int NumberOfFaunaDepleting { get; private set; }
    public int NumberOfUnusedAnomalousSamples { get; private set; }
    public int NumberOfRecentDeaths => recentDeaths.Count;
    public int NumberOfMalnourishedCrew => numberOfMalnourishedCrew;
    public int NumberOfInsomniaCrew => numberOfInsomniaCrew;

    public int numberOfUnemployedCrew, numberOfInjuredCrew, numberOfSickCrew, numberOfAggressiveCrew, numberOfMalnourishedCrew,
        numberOfLowHealthCrew, numberOfInsomniaCrew, numberOfIdleMiningSubs, numberOfDangerousAirQualityBuildings,
        numberOfUnsafeAirQualityBuildings, numberOfDamagedBuildings;

    /// <summary>
    /// Each death is kept with the Time.time it happened; only AddRecentCrewDeath adds and only the
    /// pass in UpdateCriticalCrewCountFastTrack removes.
    /// </summary>
    readonly List<(CrewDeathType type, float time)> recentDeaths = new List<(CrewDeathType, float)>();

    bool initialised;
    float timer;

    public void Initialise(bool isLoaded)
    {
        initialised = true;
        UpdateCriticalCrewCountFastTrack();
    }

    void Update()
    {
        if (!initialised) return;
        // Unscaled time keeps the counts updating while the game is paused or sped up.
        timer += Time.unscaledDeltaTime;
        if (timer < updateInterval) return;
        // The timer restarts at zero, not at the overshoot, so a late frame pushes later recounts
        // back.
        timer = 0f;
        UpdateCriticalCrewCountFastTrack();
    }

    public void AddRecentCrewDeath(CrewDeathType crewDeathType)
    {
        recentDeaths.Add((crewDeathType, Time.time));
    }

    public void UpdateCriticalCrewCountFastTrack()
    {
        SceneReferenceController sr = SceneReferenceController.SR;
        // Bailing out here keeps the previous counts, and the death list is not pruned either.
        if (sr == null || sr.crewManager == null || sr.buildingManager == null) return;
        recentDeaths.RemoveAll(x => Time.time - x.time > recentDeathDuration);
        CountCrew(sr);
        CountBuildings(sr);
        CountUnitsAndFauna(sr);
        if (sr.menuController != null && sr.menuController.menuControllerCriticalCrew != null)
            sr.menuController.menuControllerCriticalCrew.UpdateCriticalDisplay();
    }

    void CountCrew(SceneReferenceController sr)
    {
        int hungryThreshold = sr.crewManager.hungryThreshold;
        // Counts build up in locals and are assigned together at the end, so readers keep the
        // previous pass's values until this loop has finished.
        int hungry = 0, starving = 0, lowOxygen = 0, homeless = 0, darkness = 0, unemployed = 0, injured = 0, sick = 0, aggressive = 0,
            malnourished = 0, lowHealth = 0, insomnia = 0;
        foreach (Crew crew in sr.crewManager.allCrew)
        {
            if (crew == null) continue;
            // A crew member with no hunger vital is neither hungry nor starving.
            if (crew.vitalValues.TryGetValue(CrewManager.HUNGER, out VitalInstance hunger) && hunger != null)
            {
                // With a threshold of 30, a value of 0 counts as starving, 20 as hungry, and 30 as
                // neither.
                if (hunger.currentValue <= 0) starving++;
                else if (hunger.currentValue < hungryThreshold) hungry++;
            }
            if (crew.IsSuffocating) lowOxygen++;
            if (crew.crewResidentialRole == null) homeless++;
            // Crew inside the central hub never count as in darkness, lit or not.
            if (crew.currentBuildingModule != null && crew.currentBuildingModule.buildingType != BuildingTypesEnum.CentralHub && !crew.currentBuildingModule.Lit) darkness++;
            // Incapacitated crew are left out of unemployment even with no role.
            if (crew.crewWorkplaceRole == null && crew.crewSubmarineRole == null && !crew.IsCrewMemberIncapacitated) unemployed++;
            if (crew.IsCrewMemberIncapacitated)
            {
                // Incapacitated crew whose cause is low-quality air, or none, count as neither
                // injured nor sick.
                if (crew.CurrentInjuryType == CrewHealthAffector.Injury) injured++;
                else if (crew.CurrentInjuryType != CrewHealthAffector.LowQualityAir && crew.CurrentInjuryType != CrewHealthAffector.None) sick++;
            }
            // Aggressive crew who already hold a prison role are not counted.
            if (crew.IsCrewAggressive && crew.crewPrisonRole == null) aggressive++;
            if (crew.LowQualityFoodHealthAffector > 1f) malnourished++;
            if (crew.LowQualityAirHealthAffector > 1f) lowHealth++;
            if (crew.InsomniaHealthAffector >= crew.insomniaHealthAffectorMax) insomnia++;
        }
        NumberOfHungryCrew = hungry; NumberOfStarvingCrew = starving; NumberOfLowOxygenCrew = lowOxygen; NumberOfHomelessCrew = homeless;
        NumberOfInDarknessCrew = darkness; numberOfUnemployedCrew = unemployed; numberOfInjuredCrew = injured; numberOfSickCrew = sick;
        numberOfAggressiveCrew = aggressive; numberOfMalnourishedCrew = malnourished; numberOfLowHealthCrew = lowHealth; numberOfInsomniaCrew = insomnia;
    }

    void CountBuildings(SceneReferenceController sr)
    {
        List<BuildingModule> buildings = sr.buildingManager.buildingModules.Where(x => x != null).ToList();
        // Integrity strictly between 0 and 100 is damaged, 0 or below is destroyed, and 100 or
        // more is neither.
        numberOfDamagedBuildings = buildings.Count(x => x.BuildingIntegrity < 100 && x.BuildingIntegrity > 0);
        NumberOfDestroyedBuildings = buildings.Count(x => x.BuildingIntegrity <= 0);
        // A generator counts only once construction is complete and it has no power lines at all.
        NumberOfGeneratorsNotOnGrid = buildings.Count(x => x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete && x.powerGeneratorModule != null && x.allPowerlines.Count == 0);
        // Without an oxygen manager both air-quality counts keep their last values.
        if (sr.oxygenManager != null)
        {
            numberOfUnsafeAirQualityBuildings = buildings.Count(x => x.oxygenGridRef != null && sr.oxygenManager.CalculateAirQualityThreshold(x.CurrentAirQuality) == OxygenManager.AirQualityThresholds.Unsafe);
            // Tunnels are left out of the dangerous count but not out of the unsafe one.
            numberOfDangerousAirQualityBuildings = buildings.Count(x => x.oxygenGridRef != null && x.tunnelModule == null && sr.oxygenManager.CalculateAirQualityThreshold(x.CurrentAirQuality) == OxygenManager.AirQualityThresholds.Dangerous);
        }
        BuildingModule lab = sr.buildingManager.destroyedLab;
        DestroyedLabModule destroyedLab = lab != null ? lab.destroyedLab : null;
        // Spare samples are counted only while the repaired lab is idle, with research unfinished
        // and no sample loaded: unassigned captured animals the restored lab can use and has not
        // yet researched.
        NumberOfUnusedAnomalousSamples = destroyedLab != null && destroyedLab.IsRepaired && !destroyedLab.ResearchComplete && !destroyedLab.HasSample && sr.wildlifeAcquisitionManager != null
            ? sr.wildlifeAcquisitionManager.capturedAnimalList.Count(x => x != null && !x.isAssigned && x.animalDefinition != null && x.animalDefinition.genomeData.CanBeUsedByRestoredLab && !destroyedLab.HasResearchedSample(x))
            : 0;
    }

    void CountUnitsAndFauna(SceneReferenceController sr)
    {
        // A mining sub is idle with no target relay, or when it cannot mine the target's resource.
        numberOfIdleMiningSubs = sr.controllableUnitManager == null ? 0 : sr.controllableUnitManager.controllableUnits
            .Count(x => x != null && x.miningSubmarineModule != null && (x.miningSubmarineModule.targetMiningRelayModule == null || !x.miningSubmarineModule.ableToMineTargetResource));
        int depleting = 0;
        // The sum runs per hunting module and per biomass generator, so one habitat used by
        // several counts once for each.
        if (sr.wildlifeAcquisitionManager != null)
            depleting += sr.wildlifeAcquisitionManager.genomeHuntingModules.Count(g => g != null && Depleting(g.targetHabitat));
        if (sr.powerManager != null)
            depleting += sr.powerManager.allPowerGenerators.Count(p => p != null && p.buildingModule != null && p.buildingModule.buildingType == BuildingTypesEnum.BiomassGenerator && Depleting(p.buildingModule.snappedHabitat));
        NumberOfFaunaDepleting = depleting;
    }

    /// <summary>
    /// A missing habitat or habitant is not depleting.
    /// </summary>
    static bool Depleting(Habitat habitat) => habitat != null && habitat.habitant != null && habitat.habitant.CurrentPopulationStatus == Habitat.Habitant.PopulationStatus.Depleting;
}
