using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// The economy's data: stockpile, generator and production tuning on the building prefabs, the production recipes,
// the oxygen thresholds, and the rows of the lens keys.
public static partial class GameData
{
    public static List<ProductionResourceScriptableObject> ProductionResources;
    // The deposits the resource and fuel lenses count (one key row each), as the lens panel lists them.
    static readonly ResourceType[] LensResources = { ResourceType.Concrete, ResourceType.Iron, ResourceType.Copper, ResourceType.Aluminium, ResourceType.Lead, ResourceType.QuartzGlass, ResourceType.Uranium, ResourceType.Coal, ResourceType.Oil };

    /// <summary>Module tuning on the building prefabs, as their prefab files hold it.</summary>
    static void EconomyPrefabs(List<BuildingPrefab> buildings)
    {
        BuildingModule B(BuildingTypesEnum t) => buildings.First(b => b.buildingModule.buildingType == t).buildingModule;
        ProductionResources = new List<ProductionResourceScriptableObject>
        {
            Asset<ProductionResourceScriptableObject>("LowQualityFoodProduction", p => p.productionResource = new ProductionResource
                { id = 0, inputResources = new List<ResourceType>(), inputResourcesAmounts = new List<float>(), outputResource = ResourceType.LowQualityFood, outputResourcesAmounts = 2, baseProductionTime = 10 }),
        };

        // The resource list holds every resource the UI shows an icon for; the farm's food has no deposit in the world.
        var foodPrefab = WorldObject("LowQualityFood", typeof(Resource), 8, ExpeditionDestinationObjectType.SmallResourceDeposit, go =>
        {
            var r = go.GetComponent<Resource>(); r.resourceType = ResourceType.LowQualityFood; r.resourceCategory = ResourceCategory.Resource; r.objectName = "LowQualityFood";
        });
        ResourcePrefabs.Add(new ResourcePrefab { gameObject = foodPrefab, resourceScript = foodPrefab.GetComponent<Resource>(), localizationKey = "_ResourceLowQualityFood", resourceSprite = Sprite("LowQualityFoodSprite"), resourceClickedSprite = Sprite("LowQualityFoodClickedSprite") });

        var hub = B(BuildingTypesEnum.CentralHub);
        // The hub's stockpile sits on a child object: the hub counts as a stockpile (mining subs deliver to it), while its
        // construction raises no cap (a new or loaded game's caps start from startingStockpileLimit).
        var hubStockpile = hub.stockpileModule = Obj("Stockpile", hub.transform, typeof(StockpileModule)).GetComponent<StockpileModule>(); hubStockpile.buildingModule = hub; hubStockpile.stockpileType = StockpileTypeEnum.AllResources;
        var foodStockpile = B(BuildingTypesEnum.FoodStockpile).GetComponent<StockpileModule>(); foodStockpile.stockpileType = StockpileTypeEnum.Food; foodStockpile.maxStockpileIncreaseAmount = 300;

        var farm = B(BuildingTypesEnum.LowQualityFarm);
        var production = farm.GetComponent<ProductionModule>();
        production.resource = ResourceType.LowQualityFood; production.productionRate = 2; production.BaseProductionTime = 10;
        production.inputProductionResource = production.inputProductionResource2 = ResourceType.None;
        production.allAvailableProductionIDs = new List<int> { 0 };

        var generator = B(BuildingTypesEnum.FuelBurningGenerator);
        var power = generator.GetComponent<PowerGeneratorModule>();
        power.Set("maxPowerOutput", 50f).Set("fuelBurnTime", 30f); // one coal burns 30 s for 50 power
        power.requiresFuel = true; power.amountOfResourceToUse = 1; power.resourceType = ResourceType.Coal;
        power.Set("moddableValues", new PowerGeneratorModule.ModdableValues { maxPowerOutput = 50, requiresFuel = true, amountOfResourceToUse = 1, resourceType = ResourceType.Coal });
        generator.airQualityModifier = -40; // burning fuel fouls the air
        generator.requiresOxygen = true; generator.RequiredOxygen = 5;

        var oxygen = B(BuildingTypesEnum.OxygenGenerator);
        oxygen.GetComponent<OxygenGeneratorModule>().MaxOxygenOutput = 40;
        oxygen.requiresPower = true; oxygen.RequiredPower = 30; oxygen.airQualityModifier = 20;

        // A deposit's clickable body sits on the ClickableObject layer, where an area of effect (a mining relay's range) finds it.
        foreach (var deposit in ResourcePrefabs.Where(p => p.gameObject.transform.Find("ResourceCollider") != null))
        {
            var body = Obj("ClickableCollider", deposit.gameObject.transform, typeof(BoxCollider));
            body.layer = LayerMask.NameToLayer("ClickableObject");
            body.GetComponent<BoxCollider>().size = deposit.gameObject.transform.Find("ResourceCollider").GetComponent<BoxCollider>().size;
        }

        // A mining relay: its range finds the lit deposits the mining submarines are sent to.
        buildings.Add(Building(BuildingTypesEnum.MiningRelay, BuildingCategoryEnum.Resources, 8, b =>
        {
            b.GetComponent<MiningRelayModule>().miningRange = 120;
            Area(b, 120, 2);
        }, typeof(MiningRelayModule), typeof(AreaOfEffectModule)));

        // Oil: a large oil deposit is an oil field; a drill placed in it finds the field, a well snapped onto the drill takes its
        // place, and a refinery snapped onto the well pumps the field's oil into the stockpile. Oil fields lie in the volcanic
        // biome: these buildings stand its heat.
        var oil = ResourcePrefabs.First(p => p.resourceScript.resourceType == ResourceType.Oil).gameObject;
        var field = oil.GetComponent<Resource>().oilField = oil.AddComponent<OilField>();
        field.Set("resourceObject", oil.GetComponent<Resource>()).Set("areaOfEffectGameObject", Obj("OilFieldArea", oil.transform)).Set("minRadius", 100).Set("maxRadius", 101);
        buildings.Add(Building(BuildingTypesEnum.OilDrill, BuildingCategoryEnum.Resources, 8, b =>
        {
            b.ImmuneToHeatDamage = true;
            Area(b, 120, 2);
            var drill = b.GetComponent<OilDrillModule>();
            var arrow = Obj("OilDirection", b.transform, typeof(MeshFilter), typeof(MeshRenderer));
            drill.Set("visualDirectionIndicatorGameobject", arrow).Set("visualDirectionIndicatorRenderer", arrow.GetComponent<MeshRenderer>()).Set("oilInfoLight", Obj("OilInfoLight", b.transform, typeof(Light)).GetComponent<Light>());
            drill.oilWellSnapGameObjects = new List<GameObject> { Obj("OilWellSnapPoint", b.transform) };
        }, typeof(OilDrillModule), typeof(AreaOfEffectModule)));
        var well = Building(BuildingTypesEnum.OilWell, BuildingCategoryEnum.Resources, 8, b =>
        {
            b.snapToBuilding = b.ImmuneToHeatDamage = true;
            var module = b.GetComponent<OilWellModule>(); b.attachmentModuleBuilding = module;
            module.oilRefinerySnapGameObjects = new List<GameObject> { Obj("OilRefinerySnapPoint", b.transform) };
            module.oilRefinerySnapGameObjects[0].transform.localPosition = new Vector3(12, 0, 0);
        }, typeof(OilWellModule));
        well.gameObject.GetComponent<OilWellModule>().attachmentBuildingModule = null; // the well outlives the drill it replaces (a building's destruction takes its attachments' buildings along)
        buildings.Add(well);
        buildings.Add(Building(BuildingTypesEnum.OilRefinery, BuildingCategoryEnum.Resources, 8, b =>
        {
            b.snapToBuilding = b.ImmuneToHeatDamage = true;
            var refinery = b.GetComponent<OilRefineryModule>(); b.attachmentModuleBuilding = refinery; refinery.attachmentBuildingModule = b;
            var p = b.GetComponent<ProductionModule>(); p.productionRate = 5; p.BaseProductionTime = 10; p.inputProductionResource = p.inputProductionResource2 = ResourceType.None;
        }, typeof(OilRefineryModule), typeof(ProductionModule)));

        // The hub makes its own air (OxygenGeneratorModule.CalculateOxygenOutputFromScore gives the hub its full output).
        hub.GetComponent<OxygenGeneratorModule>().MaxOxygenOutput = 30;
        hub.GetComponent<PowerGeneratorModule>().Set("maxPowerOutput", 20f).Set("moddableValues", new PowerGeneratorModule.ModdableValues { maxPowerOutput = 20 }); // a little power of its own, burning no fuel
        hub.requiresOxygen = true; hub.RequiredOxygen = 10;
    }

    /// <summary>The values the main scene holds on the economy's managers.</summary>
    public static void EconomyManagers(Func<Type, Component> find)
    {
        var oxygen = (OxygenManager)find(typeof(OxygenManager));
        oxygen.SafeThreshold1 = 70; oxygen.UnsafeLowerThreshold1 = 40; // air quality out of 100: safe from 70, unsafe from 40, dangerous below
        ((ProductionManager)find(typeof(ProductionManager))).allProductionResources = ProductionResources.ToList();
        var units = (ControllableUnitManager)find(typeof(ControllableUnitManager));
        units.mineableResources = new List<ResourceType> { ResourceType.Concrete, ResourceType.Iron, ResourceType.Copper, ResourceType.QuartzGlass, ResourceType.Coal }; // what a mining sub's drill bit takes
        units.subUpgradeResources = new List<ResourceType> { ResourceType.Aluminium, ResourceType.Lead, ResourceType.Uranium }; // and what reinforced drill bits add
        foreach (var sub in Prefabs.controllableUnitPrefabs.Where(u => u.controllableUnitScript.submarineType is SubmarineType.MiningDrone or SubmarineType.Transportation))
            sub.gameObject.GetComponent<MovingObjectPathfinding>().maxSpeed = 8; // a working sub's cruising speed, m/s
    }

    /// <summary>The UI scene's lens key rows; the resource menu starts closed.</summary>
    public static void EconomyUI(MenuController menu)
    {
        var resources = menu.menuControllerResources;
        resources.resourceMenu.SetActive(false);
        menu.menuGenerator.Items(Enum.GetNames(typeof(ResourceType)).Length, "generatedResoureMenuListingBehaviourList"); // a row per resource, in the order of ResourceType
        var lenses = menu.menuControllerLenses.Items(LensResources.Length, "resourceLensInfos").Items(Enum.GetNames(typeof(BiomeTypes)).Length, "biomeHabitatListingItems");
        menu.menuControllerBuildingPlacement.resources = LensResources.Select(r => new ResourceCapacity { resourceType = r }).ToList(); // the mining relay's in-range totals, a row per deposit type
        lenses.resourceTypes = LensResources.ToList();
        lenses.fuelTypes = new List<ResourceType> { ResourceType.Coal, ResourceType.Oil };
        lenses.Set("habitatsInUseItem", Obj("HabitatsInUse", lenses.transform, typeof(ResourceLensInfo)).GetComponent<ResourceLensInfo>());
    }

    /// <summary>The UI scene's lists added after it is finished: the mining relay's deposit rows, each with its four assign buttons.</summary>
    public static void EconomyListsUI(MenuController menu)
    {
        var list = menu.menuControllerClickableObject.miningRelayResourceListing.inventoryBase;
        list.specificInventoryObject = Engine.Asset(() =>
        {
            var go = UIItem<InventoryItem>("MiningRelayListingItem");
            go.GetComponent<InventoryItem>().Items(4, "buttons");
            return go;
        });
        UnityEngine.Object.DestroyImmediate(list.GetComponent<SimpleObjectPooler>()); // the list pooled the generic item when it woke
        list.Set("pooler", null);
        list.Awake();
    }
}
