using System.Linq;
using UnityEngine;
using Xunit;
using static System.FormattableString;

public class ResearchTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    // The research and genetics column of the tech tree, in the order it shows them.
    const int Lab = 0, Trap = 2, Genetics = 5, LabUpgrade = 6; // the research attachment is 1

    /// <summary>
    /// Items are found by name prefix; First throws if no item's name starts with TechTree plus the
    /// given name.
    /// </summary>
    static TechTreeItem Item(string name) => SR.techTreeController.allTechTreeItems.First(i => i.name.StartsWith("TechTree" + name));

    [Fact]
    public void TheTechTreeSpendsResearchDataOnAnItemAndUnlocksWhatItHoldsOrRefusesIt()
    {
        Play.Start();
        Play.NewGame();
        var tree = SR.techTreeController;
        // Recorded before the tech tree opens, to compare once it has closed.
        int speed = SR.timeController.currentTimeSpeed;
        // These 60 pay for the trap (10, leaving 50), genetics (30, leaving 20) and flash bangs
        // (20, leaving 0).
        Assert.Equal(60, tree.TotalResearchData);
        Assert.False(tree.isBuildingUnlocked(BuildingTypesEnum.GenomeHunter));
        Assert.False(tree.isBuildingUnlocked(BuildingTypesEnum.CloningLab));

        // Research and genetics: the fauna trap (a building unlock), then genetics (its BuildingUnlock opens the cloning lab).
        Play.Type("call MenuControllerFullscreenMenus.OpenFullScreenPanels 1", "wait 0.5", "call MenuControllerTechTree.OnClickCategory 1", "wait 0.5");
        Assert.Equal("Tech Tree", SR.menuController.menuControllerFullscreenMenus.headerText.text);
        // ActivateSelected picks the item; StartResearch then buys it.
        Play.Type($"call TechTreeUIObject[{Trap}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        Assert.True(tree.isBuildingUnlocked(BuildingTypesEnum.GenomeHunter));
        Assert.Equal(ItemState.Unlocked, Item("GenomeHunter").itemState);
        Assert.Equal(50, tree.TotalResearchData);
        Play.Type("call MenuControllerTechTree.StartResearch", "wait 0.5"); // already unlocked: refused, nothing spent
        Assert.Equal(50, tree.TotalResearchData);
        Play.Type($"call TechTreeUIObject[{Genetics}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        Assert.True(tree.isBuildingUnlocked(BuildingTypesEnum.CloningLab));
        Assert.Equal(20, tree.TotalResearchData);
        // The lab needs the generator first: not researched, nothing spent; the lab upgrade costs more than is left: refused.
        Play.Type($"call TechTreeUIObject[{Lab}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        // Unavailable means StartResearch left it as it was.
        Assert.Equal(ItemState.Unavailable, Item("BasicResearchLab").itemState);
        Play.Type($"call TechTreeUIObject[{LabUpgrade}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        // Still Available: refused, not unlocked.
        Assert.Equal(ItemState.Available, Item("LabEfficiency").itemState);
        Assert.Equal(20, tree.TotalResearchData);

        // Exploration: flash bangs.
        Play.Type("call MenuControllerTechTree.OnClickCategory 4", "wait 0.5", "call TechTreeUIObject[0].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        Assert.True(SR.upgradeController.isFlashBangsUnlocked);
        Assert.Equal(0, tree.TotalResearchData);

        // The second tier.
        Play.Type("call MenuControllerTechTree.OpenUnlockTierPanel 1", "call MenuControllerTechTree.UnlockTechTreeTier", "wait 0.5");
        // Tiers count from 0, so 1 is the second.
        Assert.Equal(1, tree.currentUnlockedTier);
        Assert.True(SR.menuController.menuControllerTechTree.tierGroupInfos[1].TierUnlocked);

        // From the tech tree to the map, then closed: the game runs again at its speed before the tech tree paused it.
        Play.Type("call MenuControllerFullscreenMenus.OpenFullScreenPanels 2", "wait 0.5", "call MenuControllerFullscreenMenus.CloseFullScreenPanels", "wait 0.5");
        Assert.Equal(speed, SR.timeController.currentTimeSpeed);
    }

    [Fact]
    public void AStaffedLabAddsScienceEachDayAndItsUpgradeRaisesItsOutput()
    {
        Play.Start();
        Play.NewGame();
        var lab = Play.PlaceNearHub(BuildingTypesEnum.BasicResearchLab, new Vector3(48, 0, 0));
        Play.DrawTunnel(SR.buildingManager.centralHubModule, lab);
        Play.Staff(lab);
        Play.TopSpeed(); // for the days
        Play.Type("wait 2");
        var diag = $"crew {lab.allWorkplaceCrew.Count} functional {lab.FullyFunctional} score {lab.buildingEfficiencyScore} max {lab.researchModule.maxSciencePerDay}";
        // Two workplace slots, both filled by Staff.
        Assert.True(lab.allWorkplaceCrew.Count == 2, diag);
        int output = lab.researchModule.CurrentScienceOutput;
        Assert.True(output > 0, diag + $" out {output}");
        var before = SR.techTreeController.TotalResearchData;
        Play.Type("wait 15"); // a day and a bit
        // Each day adds exactly CurrentScienceOutput, so the gain is a multiple of it: with an
        // output of 5, a gain of 10 passes and 7 fails.
        Assert.True(SR.techTreeController.TotalResearchData > before && (SR.techTreeController.TotalResearchData - before) % output == 0, $"{before} -> {SR.techTreeController.TotalResearchData} by {output}");

        // The lab upgrade doubles its science per day, and the next day's too; a lab built after it gets it as well.
        Play.Type("call MenuControllerFullscreenMenus.OpenFullScreenPanels 1", "wait 0.5", "call MenuControllerTechTree.OnClickCategory 1", "wait 0.5");
        Play.Type($"call TechTreeUIObject[{LabUpgrade}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5", "key Escape", "wait 0.5");
        Assert.Equal(ItemState.Unlocked, Item("LabEfficiency").itemState);
        // The upgrade doubles the output at once, not from the next day.
        Assert.Equal(2 * output, lab.researchModule.CurrentScienceOutput);
        before = SR.techTreeController.TotalResearchData;
        Play.Type("wait 15");
        Assert.True(SR.techTreeController.TotalResearchData > before && (SR.techTreeController.TotalResearchData - before) % (2 * output) == 0, $"{before} -> {SR.techTreeController.TotalResearchData} by {2 * output}");
        Assert.Equal(2 * output, lab.researchModule.CurrentScienceOutput);
        var second = Play.PlaceNearHub(BuildingTypesEnum.BasicResearchLab, new Vector3(48, 0, 56));
        // The second lab is 56 m north of the first and joined to it, not to the hub.
        Play.DrawTunnel(lab, second);
        Play.Staff(second);
        Play.Type("wait 5");
        // Built after the upgrade, it starts at the doubled rate.
        Assert.Equal(2 * output, second.researchModule.CurrentScienceOutput);
    }

    [Fact]
    public void ACloningLabClonesACrewMemberFromGenomesTheRuinedLabResearchesASampleAndASecondLabsCloningIsCancelled()
    {
        Play.Start();
        Play.NewGame();
        // With no cloning lab the cloning panel doesn't open, and an alert says why.
        Play.Type("call MenuControllerFullscreenMenus.OpenFullScreenPanels 0", "wait 0.5");
        // The alert is matched by its whole text.
        Assert.Contains(SR.menuController.menuControllerAlerts.notificationContentParent.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "Cloning needs a working cloning lab");
        var lab = Play.PlaceNearHub(BuildingTypesEnum.CloningLab, new Vector3(48, 0, 0));
        Play.DrawTunnel(SR.buildingManager.centralHubModule, lab);
        // The ruined hub lies far off: its scientists ride a transport submarine from the hub's dock to the ruin's.
        Play.OrderTransportSubmarine();
        Play.Until(() => SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation) > 0);
        var ruin = SR.buildingManager.buildingModules.First(b => b.buildingType == BuildingTypesEnum.DestroyedCentralHub);
        Play.Staff(lab);
        Play.Staff(ruin);
        Play.TopSpeed();
        // The debug call fills capturedAnimalList with genomes without any trap.
        Play.Type("call WildlifeAcquisitionManager.DebugAddSpecialistSamples 1", "wait 1");
        var genomes = SR.wildlifeAcquisitionManager.capturedAnimalList;
        Assert.True(genomes.Count > 0);
        Play.Type("call MenuControllerFullscreenMenus.OpenFullScreenPanels 0", "wait 0.5");
        // The only cloning lab is selected when the panel opens.
        Assert.Equal(lab, SR.cloningManager.selectedCloningLabModule);
        // Two genomes added with their lines' buttons, one taken out again with its line's button in the batch.
        var cloning = SR.menuController.menuControllerCloning;
        Press(cloning.sortedAnimalListInventory, genomes[0], InventoryButtonData.Submit);
        Press(cloning.sortedAnimalListInventory, genomes[1], InventoryButtonData.Submit);
        // The batch keeps the order the genomes were added in.
        Assert.Equal(new[] { genomes[0], genomes[1] }, lab.cloningLabModule.animalsInBatch);
        Press(cloning.selectedFishForBatchInventory, genomes[1], InventoryButtonData.RemoveFromSelection);
        Assert.Equal(genomes[0], Assert.Single(lab.cloningLabModule.animalsInBatch));
        int crew = SR.crewManager.allCrew.Count;
        Play.Type("call MenuControllerCloning.ToggleCloneBatching"); // one clone, not a batch
        Assert.False(lab.cloningLabModule.repeatCloning);
        Play.Type("call CloningManager.MakeNextCloneSucceed", "call MenuControllerCloning.OnClickStartCloning", "wait 0.5"); // as the first-clone objective does
        Assert.True(lab.cloningLabModule.creatingClone);
        foreach (var bar in new[] { "chanceOfSuccessBar", "mutationBar", "lifespanBar" }) // the sequence's bars show its chances
            Assert.Contains(((StackedProgressBar)cloning.geneticSequenceCanvas.Get(bar)).GetComponentsInChildren<StackedBarSlider>(), s => s.slider.value > 0);
        // Hovering a specialist type's icon shows its chance in words.
        var tip = ((System.Collections.Generic.List<ToolTipModule>)Object.FindObjectOfType<CrewOutcomeInventroy>().Get("crewIconTooltips")).First(t => t.tooltipHeader.Contains('%'));
        // FindObjectsOfType with true counts inactive objects too, and the index given to the
        // command is taken from that set.
        Play.Type($"call ToolTipModule[{System.Array.IndexOf(Object.FindObjectsOfType(typeof(ToolTipModule), true), tip)}].GetToolTipModule");
        // A capitalised type name, " chance: " and a whole percentage, as in "Engineer chance:
        // 40%".
        Assert.Matches(@"^[A-Z][a-z]+ chance: \d+%$", SR.persistantController.toolTipManager.toolTipHeaderTMP.text);
        // Eleven seconds at top speed for the clone to complete.
        Play.Type("wait 11");
        var c = lab.cloningLabModule;
        Assert.True(crew + 1 == SR.crewManager.allCrew.Count, $"clone {c.currentCloneTime}/{c.tempTimeToClone} {c.cloneToCreate?.cloneState} {c.previousClone?.cloneState}");
        var clone = SR.crewManager.allCrew.Last();
        Assert.Equal(CloneStates.Complete, c.previousClone.cloneState);
        Assert.False(c.creatingClone);
        Assert.Equal((c.previousClone.firstName, c.previousClone.trait), (clone.crewFirstName, clone.trait));
        Assert.True(c.managedClones.Contains(clone) || clone.crewLifespan < 0);

        // A second staffed lab, joined to the first by a tunnel (the panel closed to draw it): the panel cycles to it, and
        // cloning started there is cancelled, its batch emptied.
        Play.Type("key Escape", "wait 0.5");
        var second = Play.PlaceNearHub(BuildingTypesEnum.CloningLab, new Vector3(48, 0, 56));
        Play.DrawTunnel(lab, second);
        Play.Staff(second);
        Play.Type("wait 1", "call MenuControllerCloning.CycleCloningLabs true", "wait 0.5");
        Assert.Equal(second, SR.cloningManager.selectedCloningLabModule);
        // genomes[0] went into the first clone, so the first unassigned genome is taken.
        Press(cloning.sortedAnimalListInventory, genomes.First(g => !g.isAssigned), InventoryButtonData.Submit);
        Play.Type("call MenuControllerCloning.OnClickStartCloning", "wait 0.5");
        Assert.True(second.cloningLabModule.creatingClone);
        Play.Type("call MenuControllerCloning.CancelCloning", "wait 0.5");
        Assert.False(second.cloningLabModule.creatingClone);
        // Cancelling also empties the batch.
        Assert.Empty(second.cloningLabModule.animalsInBatch);
        // Cycled on, back at the first lab, the panel shows its last clone.
        Play.Type("call MenuControllerCloning.CycleCloningLabs true", "wait 0.5");
        Assert.Equal(lab, SR.cloningManager.selectedCloningLabModule);
        // The line reads first name, a space, last name.
        Assert.Equal($"{clone.crewFirstName} {clone.crewLastName}", ((InventoryItem)cloning.Get("lastCloneItem")).textItems[0].text);

        // Meanwhile its three scientists repaired the ruined hub's lab: clicked (the camera sent there from the map), its panel's sample list
        // opened and a species' line chosen, the sample is researched.
        Assert.True(ruin.destroyedLab.IsRepaired);
        Play.MapClick(ruin.transform.position);
        Play.Type("wait 2");
        Play.PointAt(ruin.transform.position + Vector3.up * 4);
        Play.Type("key Mouse0", "wait 0.5", "call DestroyedLabCanvas.AssignSample", "wait 0.5");
        Object.FindObjectOfType<RestoredLabSampleInventory>().GetComponentsInChildren<InventoryItem>().First().inventoryItemSelectionButton.onClick.Invoke();
        Play.Type("wait 2");
        // Progress above 0 shows research began within the two seconds.
        Assert.True(ruin.destroyedLab.HasSample && ruin.destroyedLab.ResearchProgress > 0);
    }

    // A genome line's button in one of the cloning panel's lists (the genome list's lines hold their genome as animalInstance, the batch's as animal).
    internal static void Press(Component list, AnimalInstance genome, InventoryButtonData button) =>
        list.GetComponentsInChildren<InventoryItem>().First(i => (i.animalInstance ?? i.animal) == genome).buttons[(int)button].onClick.Invoke();

    // The pointer put where the sea floor under it is nearest a place (as a user aims at a habitat on screen).
    static void AimAt(Vector3 at)
    {
        // Starts at the screen's corner (0, 0), where the pointer goes if no ray meets terrain.
        var best = Vector3.zero; float dist = float.MaxValue;
        // 13 offsets across x and 25 along z, 4 m apart: 325 screen points tried.
        for (int dx = -24; dx <= 24; dx += 4)
            for (int dz = -48; dz <= 48; dz += 4)
            {
                var p = Camera.main.WorldToScreenPoint(at + new Vector3(dx, 0, dz));
                // A ray that meets no terrain within 1000 m is skipped.
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(p), out var hit, 1000, SR.objectPlacement.terrainLayerMask)) continue;
                // Distance on the ground plane only; height is ignored.
                float d = Vector2.Distance(new Vector2(hit.point.x, hit.point.z), new Vector2(at.x, at.z));
                if (d < dist) { dist = d; best = p; }
            }
        Play.Type(Invariant($"mouse {best.x} {best.y} 0.5"));
    }

    // Chosen in the build menu, put down where aimed with a click; a right click ends placing.
    static BuildingModule Place(BuildingTypesEnum type, Vector3 at)
    {
        Play.Type($"call BuildingSelectionBehaviour[Construct Building Button: {type}].SetSpawnBuilding", "wait 0.5");
        AimAt(at);
        Play.Type("wait 0.5", "key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        // LastOrDefault gives the newest building of that type, or null when the click placed
        // none.
        return SR.buildingManager.buildingModules.LastOrDefault(b => b.buildingType == type);
    }

    [Fact]
    public void TrapsOnHabitatsCatchGenomesABaitedOneDepletesItsHabitatWhichAStaffedStabiliserHoldsAndAStaffedTowerObservesHabitats()
    {
        Play.Start();
        Play.NewGame();
        var hub = SR.buildingManager.centralHubModule;
        var acquired = SR.wildlifeAcquisitionManager.capturedAnimalList;
        // Sorted by distance from the hub, so First picks the nearest habitat of each rarity.
        var habitats = SR.wildlifeAcquisitionManager.allHabitats.OrderBy(h => Vector3.Distance(h.transform.position, hub.transform.position)).ToList();
        var shrimp = habitats.First(h => h.habitant.AnimalDefinition.animalRarity == AnimalRarity.Abundant);
        var eel = habitats.First(h => h.habitant.AnimalDefinition.animalRarity == AnimalRarity.Common);
        foreach (var h in new[] { shrimp, eel }) Play.PlaceNearHub(BuildingTypesEnum.IncandescentLight, h.transform.position - hub.transform.position + new Vector3(16, 0, 0));
        Play.Type("call MenuControllerFullscreenMenus.OpenFullScreenPanels 1", "wait 0.5", "call MenuControllerTechTree.OnClickCategory 1", "wait 0.5");
        foreach (var i in new[] { Trap, Trap + 1, Trap + 2 }) Play.Type($"call TechTreeUIObject[{i}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5"); // the trap, the tower, the stabiliser
        // Instant build mode applies to what is placed from here on.
        Play.Type("key Escape", "wait 0.5", "set DeveloperMode.instantBuildMode true");
        // The tower's scientist walks to it through a tunnel from the hub; the stabiliser's, by the eel's far habitat, will ride
        // a transport submarine (ordered now: it takes a while) from the hub's dock to an outpost's.
        var tower = Play.PlaceNearHub(BuildingTypesEnum.ObservationTower, new Vector3(0, 0, 56));
        Play.DrawTunnel(hub.transform.position + new Vector3(4, 5, 23.5f), tower.transform.position + new Vector3(0, 1, -4)); // the small tower clicked on its face: its top's edge lies nearer its far side's connection
        Play.OrderTransportSubmarine();

        // A click on a habitat shows it in its panel (updated each frame while it is selected): the habitat, its species, its population.
        Play.PointAt(shrimp.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        var panel = Object.FindObjectOfType<SelectedHabitat>();
        Assert.Equal(("Habitat: Unknown", "Sand Shrimp", $"{shrimp.habitant.Population}"), (panel.surroundingElements.objectName.text, panel.topRowElements.fishName.text, panel.topRowElements.population.text));

        // A trap on an abundant species' habitat needs no bait: it catches a genome at once.
        var shrimpTrap = Place(BuildingTypesEnum.GenomeHunter, shrimp.transform.position);
        Assert.Same(shrimp, shrimpTrap.genomeHuntingModule.targetHabitat);
        // Exactly one genome, caught on placing.
        var shrimpGenome = Assert.Single(acquired);
        Assert.Same(shrimp.habitant.AnimalDefinition, shrimpGenome.animalDefinition);

        // A common species' trap catches nothing until baited with an abundant genome, picked from its panel's bait list.
        Play.Type("hold W 3.5", "hold A 3"); // the camera over the ridge in front of the habitat
        var eelTrap = Place(BuildingTypesEnum.GenomeHunter, eel.transform.position);
        Assert.Same(eel, eelTrap.genomeHuntingModule.targetHabitat);
        // Still one: the unbaited common trap catches nothing.
        Assert.Single(acquired);
        Play.PointAt(eelTrap.transform.position + Vector3.up * 4);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Same(eelTrap, SR.clickController.ClickedBuildingModule);
        Play.Type("call MenuControllerClickableObject.OnClickToggleBaitPanel", "wait 1.5");
        // Single holds only while the shrimp genome is the one bait listed.
        var bait = Object.FindObjectsOfType<InventoryItem>().Single(i => i.GetComponentInParent<FaunaTrapInventory>() != null);
        bait.inventoryItemSelectionButtonBehavior.OnPointerLeftClickEvent.Invoke();
        Assert.Same(shrimpGenome, eelTrap.genomeHuntingModule.bait);
        Assert.Same(eelTrap, shrimpGenome.assignedTo);
        // Baited, the trap catches the eel genome.
        var eelGenome = Assert.Single(acquired, a => a.animalDefinition == eel.habitant.AnimalDefinition);
        Play.Type("key Mouse1", "wait 0.5");

        // The tower, staffed by a scientist, observes the habitats in its range one by one.
        SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(SR.crewManager.allCrew.First(c => c.crewWorkplaceRole == null), tower.buildingRoles[0], true);
        // The eel genome put to use (a sample for the ruined lab): the trap harvests its habitat, which depletes.
        SR.buildingManager.buildingModules.First(b => b.buildingType == BuildingTypesEnum.DestroyedCentralHub).destroyedLab.AssignSample(eelGenome);
        // Idle until a genome of its species is put to use.
        Assert.Equal(Habitat.Habitant.PopulationStatus.Idle, eel.habitant.CurrentPopulationStatus);
        Play.Type("key 3", "wait 8");
        Assert.Equal(Habitat.Habitant.PopulationStatus.Depleting, eel.habitant.CurrentPopulationStatus);
        // Strictly between empty and full: depleting, not gone.
        Assert.InRange(eel.habitant.Population, 1, eel.habitant.maxPopulation - 1);
        Assert.Equal(shrimp.habitant.maxPopulation, shrimp.habitant.Population); // an abundant species never depletes
        Assert.True(tower.FullyFunctional);
        Assert.NotEmpty(tower.GetComponent<ObservationModule>().observedHabitats);

        // A marine stabiliser placed beside the habitat takes the habitats in its reach into its care (abundant species need none).
        var stabiliser = Place(BuildingTypesEnum.MarineStabiliser, eel.transform.position + new Vector3(16, 0, -16));
        Assert.Contains(stabiliser.stabiliserModule, SR.stabiliserManager.stabilisers);
        Assert.Contains(eel, stabiliser.stabiliserModule.aoeHabitats);
        Assert.DoesNotContain(shrimp, stabiliser.stabiliserModule.aoeHabitats);
        // Once a scientist works it, it holds them: the eel's habitat, still harvested, stops depleting.
        Assert.False(eel.habitant.IsStabilised);
        // An outpost to the south, level with it (the sea floor steps there), joined to it by a tunnel: its dock lands the scientist.
        var outpost = Play.PlaceNearHub(BuildingTypesEnum.MiniHub, eel.transform.position - hub.transform.position + new Vector3(8, 0, -64));
        Play.DrawTunnel(outpost.transform.position + new Vector3(4, 5, 7.5f), stabiliser.transform.position + new Vector3(0, 1, -4));
        // The outpost's dock needs the transport submarine ordered earlier.
        Play.Until(() => SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation) > 0);
        SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(SR.crewManager.allCrew.First(c => c.crewWorkplaceRole == null), stabiliser.buildingRoles[0], true);
        int population = eel.habitant.Population;
        Play.Type("wait 10");
        Assert.Equal(Habitat.Habitant.PopulationStatus.Stabilized, eel.habitant.CurrentPopulationStatus);
        // The population holds at its value from when the scientist started.
        Assert.Equal(population, eel.habitant.Population);

        // A marine restorator, researched, chosen in the build menu and clicked beside the stabiliser (at its west connection point,
        // the pointer on the ground there, 8 m under the stabiliser's centre), replenishes the habitats the stabiliser holds.
        Play.Type($"call TechTreeController.ResearchTechnology {GameData.TechTree.techTreeItems.OfType<TechTreeUnlockItem>().Single(i => i.name.EndsWith("Restorator")).itemID}");
        var restorator = Play.Attach("MarineRestorator", stabiliser, new Vector3(-10, -8, 0));
        Play.Type("wait 6");
        // The restorator is the stabiliser's one attachment.
        Assert.IsType<RestoratorModule>(Assert.Single(stabiliser.attachmentModules));
        Assert.True(eel.habitant.Population > population, $"{population} -> {eel.habitant.Population}");
        // Demolished from its panel, it replenishes no more.
        Play.Demolish(restorator);
        population = eel.habitant.Population;
        Play.Type("wait 6");
        // No growth once it is gone.
        Assert.Equal(population, eel.habitant.Population);
    }

    [Fact]
    public void AHuntingSubmarineSearchingNearTheHubCatchesASwimmingAnimalAndCarriesItToTheCloningLabAsAGenome()
    {
        Play.Start();
        Play.NewGame();
        var lab = Play.PlaceNearHub(BuildingTypesEnum.CloningLab, new Vector3(48, 0, 0));
        var bay = Play.PlaceNearHub(BuildingTypesEnum.VehicleManufacturing, new Vector3(-60, 0, 0));
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Steel} 20", "key 3", "wait 1");
        Play.PointAt(bay.transform.position + Vector3.up * 4);
        // NULL is the type this bay's button is named by; the new submarine has it too.
        Play.Type("key Mouse0", "wait 0.5", "call VehicleSelectionBehaviour[NULL].SetSpawnVehicle");
        // Waits for the bay to launch it.
        Play.Until(() => SR.controllableUnitManager.controllableUnits.Any(u => u.submarineType == SubmarineType.NULL));
        // Fish swim around the hub; the new submarine searches its area for one in its capture radius and chases it.
        Assert.NotEmpty(SR.wildlifeManager.allAnimals.Where(a => a.animalObject != null && a.animalObject.gameObject.activeSelf));
        var sub = SR.controllableUnitManager.controllableUnits.Single(u => u.submarineType == SubmarineType.NULL);
        var hunter = sub.huntingSubmarineModule;
        Play.Until(() => hunter.fishCaptured);
        // Caught (at its chance of capture), the animal rides in the submarine to the cloning lab.
        var caught = Assert.Single(hunter.animalsTransportedToCloningLab);
        // The caught animal is the one it chased.
        Assert.Same(hunter.targetAnimal, caught);
        Assert.Equal(SR.wildlifeManager.animalCaughtState, caught.currentStateInterface);
        Assert.Same(hunter.capturedFishPositionTransform, caught.animalObject.transform.parent);
        Assert.Equal(lab, sub.targetBuildingModule);
        // Delivered there, it joins the genome inventory that the cloning panel draws on.
        bool Delivered() => SR.wildlifeAcquisitionManager.capturedAnimalList.Any(a => a.animalDefinition == caught.animalDefinition && a.capturedFrom == lab);
        Play.Until(Delivered);
        // On failure, the submarine's state description says where it stopped.
        Assert.True(Delivered(), sub.CurrentState.StateDescription);
        // Delivery empties the hold.
        Assert.Empty(hunter.animalsTransportedToCloningLab);
    }
}
