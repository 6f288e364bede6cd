using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// The crew's care and conduct: a hospital, a brig and a garden dome for recreation; the death manager's allowance and
// the crew's survival tuning as the main scene holds them.
public static partial class GameData
{
    static void Beds(List<BuildingRole> roles, BuildingModule b, RoleType type, int n)
    {
        for (int i = 0; i < n; i++) roles.Add(new BuildingRole { roleType = type, specialistTypeRequired = CrewSpecialistType.Any, buildingModule = b });
    }

    /// <summary>The crew's buildings, added to the prefab manager's list.</summary>
    static IEnumerable<BuildingPrefab> CrewBuildings() => new[]
    {
        // A doctor's post and four patients' beds; each treatment takes 10 off every health affector, four a day.
        Building(BuildingTypesEnum.Hospital, BuildingCategoryEnum.LifeSupport, 16, b =>
        {
            Workplaces(b, 1); Beds(b.secondaryBuildingRoles, b, RoleType.Patient, 4);
            var h = b.GetComponent<HospitalModule>(); h.affectorDecreaseRate = 10; h.numberOfTreatmentsPerDay = 4;
        }, typeof(HospitalModule)),
        // Two cells.
        Building(BuildingTypesEnum.Brig, BuildingCategoryEnum.Population, 16, b => Beds(b.buildingRoles, b, RoleType.Prisoner, 2), typeof(BrigModule)),
        // A garden for the crew working within 60 m (recreation places are added as crew come in range).
        Building(BuildingTypesEnum.GardenDome, BuildingCategoryEnum.Population, 16, b =>
        {
            b.GetComponent<RecreationalModule>().recreationBuildingType = RecreationBuildingTypes.Garden;
            b.objectAreaOfEffect = Obj("AreaOfEffect", b.transform);
            Area(b, 60);
        }, typeof(RecreationalModule), typeof(AreaOfEffectModule)),
    };

    /// <summary>The crew managers' tuning: one death allowed a minute (three at most in hand), starvation taking 5 health
    /// a food tick, incapacitated below 30 health, sickness likelier the lower the health; a style per crew trait.</summary>
    public static void CrewSurvival(CrewManager crew)
    {
        crew.crewDeathManager.maxTime = 60; crew.crewDeathManager.maxAllowedDeaths = 3; crew.crewDeathManager.crewDeathAvailable = true;
        crew.noFoodHealthDecrease = 5; crew.lowQualityFoodHealthDecrease = 1; crew.lowQualityFoodHealthIncrease = 1;
        crew.crewIncapacitatedHealthThreshold = 30;
        crew.crewSicknessManager.Set("crewHealthSicknessChanceCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.8f, 0)));
        crew.crewTraitManager.traitUIStyles = System.Enum.GetNames(typeof(ECATrait)).Where(t => t != nameof(ECATrait.NONE)).Select(t => new TraitUIStyle { displayText = "_Trait" + t, tooltip = "_Trait" + t + "Tooltip", icon = Sprite("Trait" + t) }).ToArray(); // one a value, by its number (NONE names None's)
    }

    /// <summary>The crew panels (after the UI scene's parts are made): the building panel's brig part (a slot per cell, the
    /// sentence outcome's colours: none, poor, fair, good), the item of its crew lists (the hospital's patients' too) and of the crew management list.</summary>
    public static void CrewPanels(MenuController menu)
    {
        var panel = menu.menuControllerClickableObject;
        panel.Items(2, "PrisonerUISlots");
        panel.Set("brigIndicatorColours", new Color32[] { new(128, 128, 128, 255), new(220, 60, 60, 255), new(230, 190, 60, 255), new(80, 200, 90, 255) });
        GameObject Item(string name, int tmp, int images, int texts) => Prefab(name, i => i.GetComponent<InventoryItem>().Items(tmp, "textItemsTMP").Items(images, "imagesItems").Items(texts, "textItems")
            .Items(System.Enum.GetNames(typeof(InventoryButtonData)).Length, "buttons").Items(System.Enum.GetNames(typeof(InventoryGameObjectData)).Length, "gameObjects"), typeof(RectTransform), typeof(InventoryItem));
        // Each crew slot's buttons colour their own image.
        foreach (var slot in (List<InternalCrewAssignment>)panel.Get("internalCrewSlots"))
            foreach (var b in slot.buttons) { b.button = b.gameObject.AddComponent<UnityEngine.UI.Button>(); b.button.image = b.gameObject.AddComponent<UnityEngine.UI.Image>(); }
        // The crew lists' lines, their parts indexed by the inventory data enums.
        int images = System.Enum.GetNames(typeof(InventoryImageData)).Length, texts = System.Enum.GetNames(typeof(InventoryTextData)).Length;
        var line = Item("CrewListItem", images, images, texts);
        ((InternalCrewListingInventory)panel.Get("internalCrewListingInventory")).inventoryBase.specificInventoryObject = line;
        ((ExternalCrewListingInventory)panel.Get("externalCrewListingInventory")).inventoryBase.specificInventoryObject = line;
        panel.hospitalPatientInventory.inventoryBase.specificInventoryObject = line; // a patient's line: name, health, place in the queue, days to discharge
        // The crew management list sits on its list base's object (the base finds its list there); a line shows name, specialism, vitals, ailments, role.
        var list = menu.menuControllerCrewManagement.crewManagementInventory.inventoryBase;
        menu.menuControllerCrewManagement.crewManagementInventory = list.gameObject.AddComponent<CrewManagementInventory>();
        menu.menuControllerCrewManagement.crewManagementInventory.inventoryBase = list;
        list.specificInventoryObject = Item("CrewManagementItem", 9, 8, 4);
    }

    /// <summary>A crew member's birthday (once the colony has 13 crew): throw a party with some food (relations rise for ten
    /// minutes) or refuse (they fall).</summary>
    static void BuildCrewEvents()
    {
        CrewRelationsOutcome Relations(string name, float amount) => Asset<CrewRelationsOutcome>(name, o => { o.crewRelationsAmount = amount; o.crewRelationsModifierDuration = 600; o.outcomeDescription = "_Outcome" + name; o.eventDecisionEffect = Effect(EventDecisionEffect.ResourceAffected.CrewRelations, amount); Events.eventOutcomes.Add(o); });
        var food = Asset<ResourceOutcome>("BirthdayFood", o => { o.resourceType = ResourceType.LowQualityFood; o.outcomeAmount = -10; o.outcomeDescription = "_OutcomeBirthdayFood"; o.eventDecisionEffect = Effect(EventDecisionEffect.ResourceAffected.Food, o.outcomeAmount); Events.eventOutcomes.Add(o); });
        var message = Message("Birthday", Messagetype.DecisionMaking); message.messageHasChoices = true; message.choiceTextList = new List<string> { "_ChoiceParty", "_ChoiceNoParty" };
        Decision Choice(params EventOutcome[] outcomes) => new(chanceOfSuccess: 100, decisionRequirements: new List<DecisionRequirements>(), outcomes: outcomes.ToList(), tasks: new List<EventTaskBase>());
        var birthday = Asset<BirthdayDecisionEvent>("Birthday", e =>
        {
            e.eventBaseName = "_EventBirthday"; e.eventIndex = Events.allEvents.Count; e.eventID = "Birthday"; e.eventActivateMessage = message;
            e.decisions = new List<Decision> { Choice(food, Relations("BirthdayParty", 10)), Choice(Relations("BirthdayRefused", -5)) };
            e.successEventOutcomes = new List<EventOutcome>(); e.failureEventOutcomes = new List<EventOutcome>(); e.isSingleTimeEvent = true;
            e.Set("requestedNumberOfFood", 10).Set("minNumberOfCrewForEvent", 13);
            Events.allEvents.Add(e);
        });
        EmergentEvents.Add(birthday);
    }
}
