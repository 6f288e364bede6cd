/*
 * Counts captured animal genomes toward a goal, either by rarity or by per-species quotas.
 * TaskEnter may first spawn anomaly habitats. It then tallies the animals already in the captured
 * list and completes if the goal is met; otherwise it listens to CaptureNotification, and
 * EventUpdate adds each new capture to the same counters. count and specificGenomesCounter carry
 * progress from TaskEnter into EventUpdate. TaskComplete also ends the current threat wave when
 * this task triggered one.
 */
using System;
using System.Linq;
using UnityEngine;

public class GatherGenomesTaskBase : EventTaskBase {
    [SerializeField] private int numToGather = 3;
    [Tooltip("How should this Task be completed? By Rarity, specific genome?")] public GatherGenomeTaskType GatherGenomeTaskType;
    /// <summary>
    /// Each entry names an animalID and how many captures of it are needed; the task needs every
    /// entry satisfied.
    /// </summary>
    public SpecificGenomeGatherTask[] specificGenomesToGather;

    [Serializable]
    public struct SpecificGenomeGatherTask {
        public int animalID;
        public int numToGather;
    }

    public AnimalRarityMask requiredRarity;
    /// <summary>
    /// In Rarity mode this holds the matching captures so far; in SpecificGenome mode it holds how
    /// many entries have met their quota.
    /// </summary>
    private int count;
    private int[] specificGenomesCounter;
    public bool triggerThreatAttack;

    public override void TaskEnter() {
        // Skipped after loading a save so habitats aren't spawned again. First requires a volcanic
        // biome to exist.
        if (!isLoaded && triggerThreatAttack) {
            var biome = SceneReferenceController.SR.biomeController.generatedBiomes.First(x => x.biomeType == BiomeTypes.Volcanic);
            var pos = biome.Position;
            // The spawn point starts at the biome position and is replaced by each CreatureHabitat
            // point in turn, so the last one in the list wins.
            for (int i = 0; i < SceneReferenceController.SR.pointOfInterestController.pointsOfInterest.Count; i++) {
                if (SceneReferenceController.SR.pointOfInterestController.pointsOfInterest[i].pointOfInterestType == PointOfInterestTypes.CreatureHabitat) {
                    pos = SceneReferenceController.SR.pointOfInterestController.pointsOfInterest[i].transform.position;
                }
            }

            SceneReferenceController.SR.objectPlacement.SpawnAnomalyHabitats(pos, biome);
        }

        // Rebuilt on every entry, so per-species progress restarts from the captured list.
        specificGenomesCounter = new int[specificGenomesToGather.Length];

        switch (GatherGenomeTaskType) {
            case GatherGenomeTaskType.Rarity:
                for (int i = 0; i < SceneReferenceController.SR.wildlifeAcquisitionManager.capturedAnimalList.Count; i++) {
                    // Rarity becomes a single bit to test against the mask; a rarity value of 2
                    // gives 1 << 2 = 4.
                    AnimalRarityMask animalRarityFlag = (AnimalRarityMask) (1 << (int) SceneReferenceController.SR.wildlifeAcquisitionManager.capturedAnimalList[i].animalDefinition.animalRarity);

                    if (requiredRarity.HasFlag(animalRarityFlag)) {
                        count++;
                    }

                    // Checked after every animal, so the task completes as soon as the threshold
                    // is reached.
                    if (count >= numToGather) {
                        TaskComplete();
                        return;
                    }
                }

                break;

            case GatherGenomeTaskType.SpecificGenome:
                for (int m = 0; m < SceneReferenceController.SR.wildlifeAcquisitionManager.capturedAnimalList.Count; m++) {
                    for (int i = 0; i < specificGenomesToGather.Length; i++) {
                        if (SceneReferenceController.SR.wildlifeAcquisitionManager.capturedAnimalList[m].animalDefinition.animalID == specificGenomesToGather[i].animalID) {
                            specificGenomesCounter[i]++;
                        }
                    }
                }

                // For example, entries {id 5, need 2} and {id 7, need 1} with captures 5, 5, 7
                // give counters [2, 1] and a count of 2, which meets both entries. An empty entry
                // array gives 0 >= 0 and completes at once.
                for (int j = 0; j < specificGenomesCounter.Length; j++) {
                    if (specificGenomesCounter[j] >= specificGenomesToGather[j].numToGather) {
                        count++;
                    }
                }

                if (count >= specificGenomesToGather.Length) {
                    TaskComplete();
                    return;
                }

                break;
        }

        SceneReferenceController.SR.wildlifeAcquisitionManager.CaptureNotification += EventUpdate;
    }

    public void EventUpdate(object sender, AnimalInstance animalInstance) {
        AnimalRarityMask animalRarityFlag = (AnimalRarityMask) (1 << (int) animalInstance.animalDefinition.animalRarity);

        switch (GatherGenomeTaskType) {
            case GatherGenomeTaskType.Rarity:
                if (requiredRarity.HasFlag(animalRarityFlag)) {
                    count++;
                }

                if (count >= numToGather) {
                    TaskComplete();
                    return;
                }

                break;

            case GatherGenomeTaskType.SpecificGenome:
                for (int i = 0; i < specificGenomesToGather.Length; i++) {
                    if (animalInstance.animalDefinition.animalID == specificGenomesToGather[i].animalID) {
                        specificGenomesCounter[i]++;
                    }
                }

                // Reset before recounting because count here means satisfied entries, which are
                // recomputed from the counters on every capture.
                count = 0;

                for (int j = 0; j < specificGenomesCounter.Length; j++) {
                    if (specificGenomesCounter[j] >= specificGenomesToGather[j].numToGather) {
                        count++;
                    }
                }

                if (count >= specificGenomesToGather.Length) {
                    TaskComplete();
                    return;
                }

                break;
        }

        if (GatherGenomeTaskType == GatherGenomeTaskType.Rarity && count >= numToGather) {
            TaskComplete();
            return;
        }
    }

    public override void TaskComplete() {
        base.TaskComplete();

        if (triggerThreatAttack) {
            // Only tasks that spawned the habitats flag the threat manager and stop the current
            // wave.
            SceneReferenceController.SR.threatManager.isGatherGenomeTaskComplete = true;
            SceneReferenceController.SR.threatManager.StopCurrentThreatWave();
        }

        // Unsubscribing stops later captures from changing the counters after completion.
        SceneReferenceController.SR.wildlifeAcquisitionManager.CaptureNotification -= EventUpdate;
    }
}
