/*
 * Picks a random animal genome as an event reward and either only grants the animal resource or
 * also spawns a habitat prefab at the event's point of interest. Setup must run before
 * TriggerOutcome so the point of interest and its transform are cached. TriggerOutcome
 * instantiates the habitat there, calls OnDestroyBuilding on timed buildings within 8 units, and
 * removes the point of interest. It then marks the terrain grid under the habitat footprint and
 * populates the habitat with the chosen animal. Finally it registers the habitat with the sonar,
 * expedition and area light managers.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;

public class AddGenomeOutcome : EventOutcome
{
    public List<AnimalDefinition> possibleGenomes;
    public bool genomeOnly;

    public GameObject habitatPrefab;
    private PointOfInterest poi;
    private Transform location;

    public override void Setup(EventBase parentEvent)
    {
        // In genome-only mode poi and location stay null, and TriggerOutcome returns before it
        // reads them.
        if (genomeOnly)
        {
            return;
        }

        poi = parentEvent.pointOfInterest;
        location = parentEvent.pointOfInterest.transform;
        
    }

    public override void TriggerOutcome(string eventName)
    {
        defaultSpriteForMissionRewards = UIStyle.Instance.GetSprite(UISprites.Genome);
        // Int Random.Range excludes the upper bound, so with 3 genomes the index is 0, 1 or 2.
        // possibleGenomes needs at least one entry.
        AnimalDefinition defChosen = possibleGenomes[Random.Range(0, possibleGenomes.Count)];

        if (genomeOnly)
        {
            outcomeDescription = LocalizationManager.Localize("_GenomeNoHabitatMissionReward");
            SceneReferenceController.SR.wildlifeAcquisitionManager.AddAnimalResource(defChosen, null);
            return;
        }

        outcomeDescription = string.Format(LocalizationManager.Localize("_AnimalGenomeDataMissionReward"), defChosen.animalRarity.ToString().ToUpper());

        // Without a prefab only the description is set; on this path no animal resource is added.
        if (habitatPrefab == null)
        {
            return;
        }

        var newHabitat = Instantiate(habitatPrefab, location);
        if(newHabitat == null)
        {
            return;
        }

        // Collects colliders on the Default layer within radius 8; GetComponentInParent finds the
        // owning timed building, and colliders without one are skipped.
        var buildingsHit = Physics.OverlapSphere(
            location.position,
            8,
            LayerMask.GetMask("Default"));

        foreach (var building in buildingsHit)
        {
            var timedBuildingModule = building.GetComponentInParent<TimedBuildingModule>();
            if(timedBuildingModule == null)
            {
                continue;
            }
            timedBuildingModule.OnDestroyBuilding();
        }


        SceneReferenceController.SR.objectPlacement.SpawnTimedIconAtLocation(location.position, SubTagTypes.Habitat, 60f);
        poi.DisablePoI();
        SceneReferenceController.SR.pointOfInterestController.RemovePointOfInterest(poi);
        // Destroy on a component removes only the PointOfInterest component, not its GameObject.
        Destroy(poi);

        var habitat = newHabitat.GetComponent<Habitat>();
        var footprint = newHabitat.GetComponentInChildren<Footprint>();

        // Marks the grid squares inside the footprint collider's bounds with the resource colour.
        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquares(
            newHabitat,
            footprint.footprintPlaneMeshCollider.bounds,
            SceneReferenceController.SR.terrainUtilities.terrainGridHandler.resourceColour,
            SeekerTag.Default,
            false,
            0,
            null,
            footprint); 

        habitat.PopulateHabitat(defChosen);

        habitat.IsTaggedBySonar = true;
        // The Contains check keeps the scanned list free of duplicates.
        if(!SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Contains(habitat))
        {
            SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Add(habitat);
        }

        var expeditionObject = newHabitat.GetComponent<ExpeditionObject>();
        expeditionObject.Initialize();
        SceneReferenceController.SR.explorationManager.expeditionObjects.Add(expeditionObject);
        SceneReferenceController.SR.areaLightManager.CheckAllRanges();
    }
}
