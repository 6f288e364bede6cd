using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CrewTests
{
    /// <summary>
    /// Read anew on every use, so each test gets whatever instance the static holds after its own
    /// new game.
    /// </summary>
    static SceneReferenceController SR => SceneReferenceController.SR;

    // A building put down beside the hub, built at once (as the developer console's spawn does).
    [Fact]
    public void TheSickAreTreatedInHospitalTheStarvingDieAsTheDeathManagerAllowsAndNoCrewLosesTheGame()
    {
        Play.Start();
        Play.NewGame();
        var crew = SR.crewManager;
        var hospital = Play.PlaceNearHub(BuildingTypesEnum.Hospital, new Vector3(48, 0, 0));
        Play.DrawTunnel(SR.buildingManager.centralHubModule, hospital);
        // The last crew member in the list is the one sent to work.
        var doctor = crew.allCrew.Last();
        crew.crewAssignmentManager.AssignCrewToBuilding(doctor, hospital.buildingRoles[0]); // the building panel's add-crew button
        Play.Type("wait 2");
        // The two seconds let the hospital take up its worker before it is checked as fully
        // functional.
        Assert.True(hospital.FullyFunctional);
        Assert.Contains(hospital, SR.hospitalManager.hospitalBuildings);

        // A sick crew member takes a patient's bed and is treated there.
        Play.Type("call CrewManager.MakeCrewSick 1", "wait 6");
        // Single fails if no one is incapacitated, or if more than one is, so only one crew member
        // may fall sick here.
        var patient = crew.allCrew.Single(c => c.IsCrewMemberIncapacitated);
        Assert.True(patient.isPatient);
        Assert.Same(hospital, patient.crewPatientRole.buildingModule);
        Assert.Contains(patient.crewPatientRole, hospital.secondaryBuildingRoles);
        Assert.True(patient.InjuryHealthAffector < patient.sicknessHealthAffectorMax);
        // The hospital clicked, its panel lists the patient with the days until discharge.
        Play.PointAt(hospital.transform.position + Vector3.up * 4);
        Play.Type("key Mouse0", "wait 0.5");
        // Single: the panel must list exactly one patient line.
        var line = Assert.Single(SR.menuController.menuControllerClickableObject.hospitalPatientInventory.inventoryBase.inventorySlots);
        Assert.Equal($"{patient.crewFirstName} {patient.crewLastName}", line.textItems[(int)InventoryTextData.CrewNameText].text);
        // Either "<1 days" or a whole number, as in "3 days"; any other wording fails.
        Assert.Matches(@"^(<1|\d+) days$", line.textItems[(int)InventoryTextData.TimeSpentInTheHospital].text);
        Play.Type("key Mouse1");

        // Without food the starving lose health; the critical-crew panel counts them and its tag goes to them.
        Play.Type("call ResourceController.DeductFood 1000000");
        foreach (var c in crew.allCrew) c.vitalValues[CrewManager.HUNGER].currentValue = 0; // as after ten minutes without food
        Play.Type("key 3", "wait 6");
        Assert.Equal(crew.allCrew.Count, SR.criticalCrewController.NumberOfStarvingCrew);
        // Everyone but the patient must be between 1 and 90: no longer at 90 or more, and none at
        // zero yet.
        Assert.All(crew.allCrew.Where(c => c != patient), c => Assert.InRange(c.vitalValues[CrewManager.HEALTH].currentValue, 1, 90));
        Assert.True(SR.menuController.menuControllerCriticalCrew.starvingCrewUIItem.gameObject.activeSelf);
        // Cleared first, so the check below proves the tag set the building and it is not left
        // over from the hospital click.
        SR.clickController.raycastHitBuildingModule = null;
        Play.Type("call MenuControllerCriticalCrew.OnClickCriticalTagCrew 3"); // the homeless crew's tag
        // Every crew member is homeless in this test, so this is the first of them in the list;
        // the tag must pick that same one.
        Assert.Same(crew.allCrew.First(c => c.crewResidentialRole == null).currentBuildingModule, SR.clickController.raycastHitBuildingModule);
        Play.Type("key Mouse1"); // its panel closed

        // They die of starvation only as fast as the death manager allows: one at the start, one more a minute.
        Play.Type("wait 15");
        // The upper bound of 2 allows for one more minute's death passing during the wait.
        Assert.InRange(crew.allDeadCrew.Count, 1, 2);
        Assert.All(crew.allDeadCrew, c => Assert.Equal("_AlertHasDiedFoodText", c.crewDeathTypeLocalizationKey));
        // At least one crew member with health at zero or less must still be alive, so deaths are
        // held back rather than lagging health.
        Assert.Contains(crew.allCrew, c => c.vitalValues[CrewManager.HEALTH].currentValue <= 0); // starved, waiting their turn
        // The game is not lost while any crew remain.
        Assert.False(SR.objectiveController.isFailedObjctive);

        // With no crew left the game is lost.
        Play.Type("call CrewDeathManager.KillAllCrew", "wait 1");
        Assert.Empty(crew.allCrew);
        Assert.True(SR.objectiveController.isFailedObjctive);
    }

    [Fact]
    public void RelationsFallForTheUnhousedAndAnAggressiveCrewMemberIsSentencedInTheBrig()
    {
        Play.Start();
        Play.NewGame();
        var crew = SR.crewManager;
        var relations = SR.crewRelationsManager;
        // Read before the clock runs, so the drop below comes from the time passed.
        float before = relations.currentCrewRelationValue;
        Play.Type("key 3", "wait 5");
        Assert.True(relations.currentCrewRelationValue < before); // every crew member is unhoused and unemployed

        // An aggressive crew member is picked in the brig's cell and sentenced.
        var brig = Play.PlaceNearHub(BuildingTypesEnum.Brig, new Vector3(0, 0, -56));
        Play.DrawTunnel(SR.buildingManager.centralHubModule, brig);
        Play.Type("key 1", "call CrewManager.MakeCrewAggressive 1", "wait 1");
        var aggressive = crew.allCrew.Single(c => c.IsCrewAggressive);
        Assert.Equal(1, SR.criticalCrewController.numberOfAggressiveCrew);
        Play.Type("call MenuControllerCrewManagement.ToggleCrewManagementPanel"); // the crew list names the trait
        // Column 8 of a crew-list line holds the trait; one matching line anywhere in the list is
        // enough.
        Assert.Contains(SR.menuController.menuControllerCrewManagement.crewManagementInventory.inventoryBase.inventorySlots, i => i.textItemsTMP[8].text == "Aggressive");
        // The second toggle closes the crew list again before the brig is clicked.
        Play.Type("call MenuControllerCrewManagement.ToggleCrewManagementPanel");
        var panel = SR.menuController.menuControllerClickableObject;
        Click(brig);
        Play.Type("call MenuControllerClickableObject.OnClickAssignPrisoner 0");
        // The parent check keeps out lines of other crew lists that show the same person; Single
        // then demands exactly one.
        var item = Object.FindObjectsOfType<InventoryItem>().Single(i => i.crew == aggressive && i.GetComponentInParent<ExternalCrewListingInventory>() != null);
        item.buttons[(int)InventoryButtonData.Submit].onClick.Invoke(); // its line in the crew list clicked
        Assert.Same(aggressive, brig.brigmodule.CurrentSelectedCrew);
        Play.Type("call MenuControllerClickableObject.OnClickSentanceButton 0", "wait 1");
        Assert.Same(brig, aggressive.crewPrisonRole.buildingModule);
        Assert.Contains(aggressive, crew.allPrisonedCrew);
        // The first cell of the brig must be in use.
        Assert.True(brig.brigmodule.CrewInBrig[0].IsActive);
    }

    // A building clicked, as the critical-crew tags select one.
    static void Click(BuildingModule building)
    {
        // Set before the click, as a mouse raycast would leave it, for code that reads the hit
        // instead of the argument.
        SR.clickController.raycastHitBuildingModule = building;
        SR.clickController.LeftClickClickableObject(building);
        // Half a second for the panel to open.
        Play.Type("wait 0.5");
    }

    [Fact]
    public void CrewAreAddedRemovedAndLockedAtABuildingThroughItsPanelAndListedInTheCrewPanels()
    {
        Play.Start();
        Play.NewGame();
        var crew = SR.crewManager;
        var mgmt = SR.menuController.menuControllerCrewManagement;
        Play.Type("call MenuControllerCrewManagement.ToggleCrewManagementPanel");
        Assert.True(mgmt.crewManagementCanvasGO.activeSelf);
        // One row per crew member.
        Assert.Equal(crew.allCrew.Count, mgmt.crewManagementInventory.inventoryBase.inventorySlots.Count);

        var hospital = Play.PlaceNearHub(BuildingTypesEnum.Hospital, new Vector3(0, 0, -56));
        Play.DrawTunnel(SR.buildingManager.centralHubModule, hospital);
        Click(hospital);
        var panel = SR.menuController.menuControllerClickableObject;
        Assert.Same(hospital, panel.CurrentBuildingModule);
        // The first job slot's button opens the list of all crew; picking one sends them to work there.
        var slots = (System.Collections.Generic.List<InternalCrewAssignment>)typeof(MenuControllerClickableObject).GetField("internalCrewSlots", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
        slots[0].buttons[0].OnPointerLeftClickEvent.Invoke();
        Assert.True(panel.allAvailableCrewGameObject.activeSelf);
        // The crew-management panel opened above is still open; the parent check keeps its rows
        // out, and crew != null leaves out lines with no crew member.
        var items = Object.FindObjectsOfType<InventoryItem>().Where(i => i.crew != null && i.GetComponentInParent<ExternalCrewListingInventory>() != null).ToList();
        // Every crew member is offered, whatever their current job.
        Assert.Equal(crew.allCrew.Count, items.Count);
        var worker = items[0].crew;
        items[0].buttons[(int)InventoryButtonData.Submit].onClick.Invoke();
        Play.Type("wait 1");
        Assert.Same(hospital.buildingRoles[0], worker.crewWorkplaceRole);
        Assert.Contains(worker, hospital.allWorkplaceCrew);
        Assert.Same(hospital, worker.workplaceBuildingModule);
        Assert.Same(hospital, worker.destinationBuildingModule); // on their way
        Assert.True(hospital.buildingEfficiencyScore > 0);

        // Removed from the slot, and the slot locked against automatic assignment; the lock toggles on the next click.
        Play.Type("call MenuControllerClickableObject.OnClickRemoveCrewFromBuilding 0");
        Assert.Null(worker.crewWorkplaceRole);
        Assert.DoesNotContain(worker, hospital.allWorkplaceCrew);
        Assert.True(hospital.buildingRoles[0].autoAssignmentLocked);
        panel.allAvailableCrewGameObject.SetActive(false);
        // Removal left the slot locked, so this first click unlocks it and the next locks it
        // again.
        Play.Type("call MenuControllerClickableObject.OnClickLockCrewSlot 0");
        Assert.False(hospital.buildingRoles[0].autoAssignmentLocked);
        Play.Type("call MenuControllerClickableObject.OnClickLockCrewSlot 0");
        Assert.True(hospital.buildingRoles[0].autoAssignmentLocked);
    }

    [Fact]
    public void ABirthdayDecisionAppliesItsOutcomeAndAGardenDomeGivesNearbyWorkersRecreationWhichRaisesRelations()
    {
        Play.Start();
        Play.NewGame();
        var relations = SR.crewRelationsManager;
        // Null when no affector of that name is active; reading totalAffectAmount from it then
        // throws.
        Affector Active(string name) => relations.allActiveAffectors.FirstOrDefault(a => a.name == name);

        // A thirteenth crew member: the next emergent event is a birthday (the supply pod, the other one drawn at random, has come
        // already); throwing the party costs food and lifts relations for a while.
        Play.Type("call EventManager.ocurredEventIds.Add SupplyPod", "call CrewManager.AddCrew 1 Generalist", "set EventManager.emergentEventCoolDownTime 239", "wait 1.5");
        var birthday = SR.eventManager.currentQueuedEvents.Single(e => e.eventID == "Birthday");
        var tags = Object.FindObjectsOfType(typeof(ObjectTag), true);
        // Inactive tags are searched too; FindIndex gives -1 when no tag carries the event's id.
        Play.Type($"call ObjectTag[{System.Array.FindIndex(tags, t => ((ObjectTag)t).associatedEventUID.Contains(birthday.uniqueID))}].OnClickCrewTag", "wait 0.5");
        Assert.True(SR.menuController.menuControllerCrewRelations.promptTextCanvas.activeSelf);
        float food = SR.resourceController.allResources[(int)ResourceType.LowQualityFood];
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "wait 0.5");
        // The party costs exactly 10 low-quality food.
        Assert.Equal(food - 10, SR.resourceController.allResources[(int)ResourceType.LowQualityFood]);
        // Exactly one timed affector is active, and it is the party.
        var party = Assert.Single(relations.allActiveAffectors, a => a.isTimed);
        Assert.Equal(10, party.totalAffectAmount);
        Play.Type("key 3", "wait 6"); // the party outlasts the relation ticks that renew the per-crew affectors
        Assert.Contains(party, relations.allActiveAffectors);
        // The relation value must equal its base plus every active affector's amount, to three
        // decimal places.
        Assert.Equal(relations.baseCrewRelationValue + relations.allActiveAffectors.Sum(a => a.totalAffectAmount), relations.currentCrewRelationValue, 3);

        // Once the threat is revealed (its story stood in for), the share of crew with recreation counts: none have any.
        Play.Type("set ThreatManager.threatRevealed true", "wait 6");
        Assert.Equal(-15, Active("_AffectorRecreation").totalAffectAmount);
        // A garden dome chosen in the build menu and placed beside the hub; workplaces built in its reach give their workers recreation there.
        var hub = SR.buildingManager.centralHubModule;
        var spot = Camera.main.WorldToScreenPoint(hub.transform.position + new Vector3(48, 0, 32));
        Play.Type("key 1", "set DeveloperMode.instantBuildMode true", "call BuildingSelectionBehaviour[Construct Building Button: GardenDome].SetSpawnBuilding", "wait 0.5");
        // Invariant formatting keeps a decimal point in the coordinates under cultures that write
        // decimal commas.
        Play.Type(FormattableString.Invariant($"mouse {spot.x} {spot.y} 0.5"), "wait 0.5", "key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        var dome = SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.GardenDome);
        Assert.Contains(dome, SR.recreationManager.recreationBuildings);
        foreach (var (type, x, z) in new[] { (BuildingTypesEnum.Hospital, 0, 56), (BuildingTypesEnum.BasicResearchLab, 40, 56), (BuildingTypesEnum.CloningLab, 48, -16) })
        {
            var work = Play.PlaceNearHub(type, new Vector3(x, 0, z));
            Play.DrawTunnel(hub, work);
            foreach (var role in work.buildingRoles)
                SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(SR.crewManager.allCrew.First(c => c.crewWorkplaceRole == null), role, true);
            Play.Type("wait 0.5");
        }
        Play.Type("key 3", "wait 6");
        Assert.Equal(5, dome.allRecreationCrew.Count);
        // Integer division: 5 * 100 / 13 is 500 / 13, which is 38.
        Assert.Equal(5 * 100 / 13, SR.crewManager.GetPercentageRecreationCrew());
        // With some crew having recreation, the affector eases from -15 to -10.
        Assert.Equal(-10, Active("_AffectorRecreation").totalAffectAmount);
    }

    [Fact]
    public void ATransportSubmarineCarriesCrewFromTheHubsDockToAnOutpostsDockJoinedToTheirWorkplaceByATunnel()
    {
        Play.Start();
        Play.NewGame();
        var hub = SR.buildingManager.centralHubModule;
        var outpost = Play.PlaceNearHub(BuildingTypesEnum.MiniHub, new Vector3(0, 0, -56));
        var generator = Play.PlaceNearHub(BuildingTypesEnum.FuelBurningGenerator, new Vector3(56, 0, -56));
        Play.DrawTunnel(outpost.transform.position + new Vector3(7.5f, 5, 4), generator.transform.position + new Vector3(-8, 0, 4));
        // One tunnel only, with its ends in the order drawn: the outpost first.
        Assert.Equal(new[] { outpost, generator }, Assert.Single(SR.buildingManager.tunnels).connectedBuildingModules);
        Play.OrderTransportSubmarine();
        Play.Until(() => SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation) > 0);
        var sub = SR.controllableUnitManager.controllableUnits.Single(u => u.submarineType == SubmarineType.Transportation);
        var worker = SR.crewManager.allCrew.First(c => c.crewWorkplaceRole == null);
        Assert.True(SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(worker, generator.buildingRoles[0], true));
        // The generator has no tunnel to the hub, so the worker is routed by submarine from the
        // hub's dock to the outpost's.
        var route = Assert.Single(hub.dockModule.pendingRoutes);
        Assert.Same(outpost.dockModule, route.destinationDock);
        Play.Until(() => worker.onTransportSubmarine);
        // On failure the message reports the submarine's state and position.
        Assert.True(worker.onTransportSubmarine, $"{sub.CurrentState} {sub.transform.position}");
        Play.Until(() => !worker.onTransportSubmarine);
        // Ten seconds for the worker to walk from the outpost's dock through the tunnel to the
        // generator.
        Play.Type("wait 10");
        Assert.Same(generator, worker.currentBuildingModule);
        Assert.True(Vector3.Distance(worker.crewObject.transform.position, generator.transform.position) < 12, "the worker stands at " + worker.crewObject.transform.position);

        // Key T on the outpost's side, the pointer out to a spot on its floor, key G: the tunnel ends in an elevator there. A
        // tunnel from the elevator's upper floor joins an oxygen generator on the floor above; the worker, assigned there, walks
        // from the generator through both tunnels and the elevator up to it.
        Play.Type("key T", "wait 0.5");
        Play.PointAt(outpost.transform.position + new Vector3(-7.5f, 5, 4), 0.5f);
        Play.Type("wait 0.5", "key Mouse0", "wait 0.5");
        Play.PointAt(outpost.transform.position + new Vector3(-52, -8, 4), 0.5f);
        Play.Type("wait 0.5", "key G", "wait 1", "key Mouse1", "wait 0.5"); // a right click ends drawing tunnels
        var elevator = SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.Elevator);
        // The second tunnel drawn joins the outpost to the new elevator.
        Assert.Equal(new[] { outpost, elevator }, SR.buildingManager.tunnels[1].connectedBuildingModules);
        // PlaceNearHub takes its position relative to the hub, so the hub's position is subtracted
        // from the outpost's.
        var upper = Play.PlaceNearHub(BuildingTypesEnum.OxygenGenerator, outpost.transform.position - hub.transform.position + new Vector3(-80, 0, -8));
        // The upper floor stands 16 above the elevator's base.
        Assert.Equal(elevator.transform.position.y + 16, upper.transform.position.y);
        Play.DrawTunnel(elevator.transform.position + new Vector3(-3.5f, 17, 0), upper.transform.position + new Vector3(7.5f, 5, 4));
        // Only the first two ends are checked, since the tunnel may list more connected buildings.
        Assert.Equal(new[] { elevator, upper }, SR.buildingManager.tunnels[2].connectedBuildingModules.Take(2)); // the ends it was drawn between
        Assert.True(SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(worker, upper.buildingRoles[0], true));
        Play.TopSpeed(); // for the walk
        Play.Until(() => worker.currentBuildingModule == upper);
        Assert.Same(upper, worker.currentBuildingModule);
        Assert.True(Vector3.Distance(worker.crewObject.transform.position, upper.transform.position) < 12, "the worker stands at " + worker.crewObject.transform.position);
    }
}
