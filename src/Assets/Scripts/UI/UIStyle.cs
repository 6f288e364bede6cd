/*
 * Serves as the shared lookup for UI colours and sprites, which are kept in two serialized lists
 * indexed by the UIColours and UISprites enums. Most methods map a game value, such as a building,
 * crew specialist, resource, rarity, difficulty or habitat status, to one of those enum entries
 * and read it through GetColour or GetSprite. A static Instance is set on Awake so the rest of the
 * UI reaches one asset, and the first instance to claim it is kept.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "UIStyle", menuName = "ScriptableObjects/UIStyle", order = 1)]
public class UIStyle : ScriptableObject
{
    // ----------
    // PUBLIC VARIABLES
    // ----------
    public static UIStyle Instance { get; private set; }

    // ----------
    // PRIVATE VARIABLES 
    // ----------
    [SerializeField][EnumListLookup(typeof(UIColours))]
    List<Color> Colours;

    /// <summary>
    /// Like Colours, entry i must belong to enum value i, because lookups cast the enum to an int
    /// index.
    /// </summary>
    [SerializeField]    
    [EnumListLookup(typeof(UISprites))]
    List<Sprite> Sprites;

    /// <summary>
    /// Alpha given to muted specialist colours; it replaces the original alpha rather than scaling
    /// it.
    /// </summary>
    const float FadeAlpha = 0.05859375f;

    // ----------
    // PUBLIC FUNCTIONS 
    // ----------

    private void Awake()
    {
        SingletonCheck();
    }

    /// <summary>
    /// An instance that finds a different Instance already set destroys itself; otherwise it
    /// becomes Instance.
    /// </summary>
    private void SingletonCheck()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
    }

    public Sprite GetSprite(UISprites sprite)
    {
        // Indexes Sprites by the enum's integer value; a value with no matching list entry makes
        // the List indexer throw ArgumentOutOfRangeException.
        return Sprites[(int)sprite];
    }

    public Color GetColour(UIColours colour)
    {
        // Same index rule as GetSprite, applied to Colours.
        return Colours[(int)colour];
    }

    public int GetColourCount()
    {
        // Counts the entries in Colours, which need not equal the number of UIColours values if
        // the list is not filled to match.
        return Colours.Count;
    }

    /// <summary>
    /// The checks run in a fixed order and the first match wins, so a module with both a habitation
    /// and a power generator module is coloured Green. Every branch assigns, so the black starting
    /// value is never returned.
    /// </summary>
    public Color GetRelatedBuildingColour(BuildingModule module)
    {
        Color color = Color.black;

        if (module.buildingType == BuildingTypesEnum.CentralHub)
        {
            color = GetColour(UIColours.Turquoise);
        }
        else if (module.habitationModule != null)
        {
            color = GetColour(UIColours.Green);
        }
        else if (module.powerGeneratorModule)
        {
            color = GetColour(UIColours.PowerYellow);
        }
        else if (module.oxygenGeneratorModule)
        {
            color = GetColour(UIColours.Blue);
        }
        else if (module.buildingType == BuildingTypesEnum.CloningLab || module.buildingType == BuildingTypesEnum.DestroyedCentralHub)
        {
            color = GetColour(UIColours.Turquoise);
        }
        else if (module.researchModule)
        {
            color = GetColour(UIColours.Turquoise);
        }
        else if(module.buildingType == BuildingTypesEnum.VehicleManufacturing)
        {
            color = GetColour(UIColours.Purple);
        }
        else if(module.sonarModule)
        {
            color = GetColour(UIColours.Purple);
        }
        else if (module.sonarTowerModule)
        {
            color = GetColour(UIColours.Purple);
        }
        else if (module.stockpileModule != null)
        {
            if (module.stockpileModule.stockpileType == StockpileTypeEnum.Food)
            {
                color = GetColour(UIColours.Green);
            }
            else if(module.stockpileModule.stockpileType == StockpileTypeEnum.BuildingMaterial)
            {
                color = GetColour(UIColours.ResourceOrange);
            }
            else if(module.stockpileModule.stockpileType == StockpileTypeEnum.Fuel)
            {
                color = GetColour(UIColours.FuelOrange);
            }
            else
            {
                color = GetColour(UIColours.DAFFEA);
            }
        }
        else if(module.productionModule != null)
        {
            if(module.productionModule.resource == ResourceType.Coal)
            {
                color = GetColour(UIColours.FuelOrange);
            }
            else if(module.productionModule.resource == ResourceType.Concrete || module.productionModule.resource == ResourceType.Steel)
            {
                color = GetColour(UIColours.ResourceOrange);
            }
            else if(module.productionModule.resource == ResourceType.LowQualityFood || module.productionModule.resource == ResourceType.HighQualityFood)
            {
                color = GetColour(UIColours.Green);
            }
            else
            {
                color = GetColour(UIColours.DAFFEA);
            }

        }
        else if(module.buildingType == BuildingTypesEnum.ConnectingTunnel || module.buildingType == BuildingTypesEnum.Elevator || module.buildingType == BuildingTypesEnum.Junction)
        {
            color = GetColour(UIColours.Blue);
        }
        else if(module.buildingType == BuildingTypesEnum.SubmarineCommand)
        {
            color = GetColour(UIColours.Purple);
        }
        else if(module.buildingType == BuildingTypesEnum.MiningRelay)
        {
            color = GetColour(UIColours.ResourceOrange);
        }
        else if(module.buildingType == BuildingTypesEnum.GenomeHunter || module.buildingType == BuildingTypesEnum.AdvancedFaunaTrap)
        {
            color = GetColour(UIColours.Pink);
        }
        else if(module.buildingType == BuildingTypesEnum.ObservationTower)
        {
            color = GetColour(UIColours.Green);
        }
        else if(module.buildingType == BuildingTypesEnum.OilDrill || module.buildingType == BuildingTypesEnum.OilWell )
        {
            color = GetColour(UIColours.ResourceOrange);
        }
        else if(module.powerGridModule != null)
        {
            // Power grid, medical bay, stabiliser and brig modules are tested only after every
            // check above, so an earlier match takes precedence.
            color = GetColour(UIColours.PowerYellow);
        }
        else if (module.medicalBayModule != null)
        {
            color = GetColour(UIColours.Green);
        }
        else if (module.stabiliserModule != null)
        {
            color = GetColour(UIColours.Pink);
        }
        else if (module.brigmodule != null)
        {
            color = GetColour(UIColours.Grey);
        }
        else
        {
            // Anything not matched above falls back to Turquoise.
            color = GetColour(UIColours.Turquoise);
        }
        return color;
    }

    /// <summary>
    /// Maps each specialist type to its colour; a value not listed falls back to DAFFEA.
    /// </summary>
    public Color GetCrewSpecialistColour(CrewSpecialistType specialistType)
    {
        switch(specialistType)
        {
            case CrewSpecialistType.Generalist:
                return GetColour(UIColours.GeneralCrew);
            case CrewSpecialistType.Scientist:
                return GetColour(UIColours.Scientists);
            case CrewSpecialistType.Engineer:
                return GetColour(UIColours.Engineers);
            case CrewSpecialistType.Explorer:
                return GetColour(UIColours.Explorer);
            case CrewSpecialistType.Basic:
                return GetColour(UIColours.BasicCrew);
            case CrewSpecialistType.Genius:
                return GetColour(UIColours.Genius);
        }
        return GetColour(UIColours.DAFFEA);
    }

    /// <summary>
    /// Dark counterpart of GetCrewSpecialistColour, with the same DAFFEA fallback.
    /// </summary>
    public Color GetCrewSpecialistDarkColour(CrewSpecialistType specialistType)
    {
        switch(specialistType)
        {
            case CrewSpecialistType.Generalist:
                return GetColour(UIColours.GeneralCrewDark);
            case CrewSpecialistType.Scientist:
                return GetColour(UIColours.ScientistsDark);
            case CrewSpecialistType.Engineer:
                return GetColour(UIColours.EngineersDark);
            case CrewSpecialistType.Explorer:
                return GetColour(UIColours.ExplorerDark);
            case CrewSpecialistType.Genius:
                return GetColour(UIColours.GeniusDark);
            case CrewSpecialistType.Basic:
                return GetColour(UIColours.BasicCrewDark);
        }
        return GetColour(UIColours.DAFFEA);
    }

    /// <summary>
    /// Keeps the specialist colour's RGB and swaps in FadeAlpha, whatever the original alpha was.
    /// </summary>
    public Color GetCrewSpecialistMutedColour(CrewSpecialistType specialistType)
    {
        Color originalColour = GetCrewSpecialistColour(specialistType);
        return new Color(originalColour.r, originalColour.g, originalColour.b, FadeAlpha);
    }

    /// <summary>
    /// Specialist types not listed fall back to the Generalist sprite.
    /// </summary>
    public Sprite GetSpecialistSprite(CrewSpecialistType specialistType)
    {
        switch(specialistType)
        {
            case CrewSpecialistType.Generalist:
                return GetSprite(UISprites.Generalist);
            case CrewSpecialistType.Scientist:
                return GetSprite(UISprites.Scientist);
            case CrewSpecialistType.Engineer:
                return GetSprite(UISprites.Engineer);
            case CrewSpecialistType.Explorer:
                return GetSprite(UISprites.Explorer);
            case CrewSpecialistType.Basic:
                return GetSprite(UISprites.BasicCrew);
            case CrewSpecialistType.Genius:
                return GetSprite(UISprites.GeniusCrew);
        }

        return GetSprite(UISprites.Generalist);
    }

    /// <summary>
    /// Resource types without a case here, such as the foods, fall back to the generic Resource
    /// sprite.
    /// </summary>
    public Sprite GetResourceSprite(ResourceType resourceType)
    {
        switch(resourceType)
        {
            case ResourceType.Steel:
                return GetSprite(UISprites.Steel);
            case ResourceType.Concrete:
                return GetSprite(UISprites.Concrete);
            case ResourceType.QuartzGlass:
                return GetSprite(UISprites.Glass);
            case ResourceType.Iron:
                return GetSprite(UISprites.Iron);
            case ResourceType.Aluminium:
                return GetSprite(UISprites.Aluminum);
            case ResourceType.Copper:
                return GetSprite(UISprites.Copper);
            case ResourceType.Lead:
                return GetSprite(UISprites.Lead);
            case ResourceType.Coal:
                return GetSprite(UISprites.Coal);
            case ResourceType.Oil:
                return GetSprite(UISprites.Oil);
            case ResourceType.Ammo:
                return GetSprite(UISprites.Ammo);
        }

        return GetSprite(UISprites.Resource);
    }

    /// <summary>
    /// Scales the colour's own alpha to a fifth, so 1 becomes 0.2 and 0.5 becomes 0.1; the
    /// specialist fade instead uses the fixed FadeAlpha.
    /// </summary>
    public Color FadeColour(UIColours colour)
    {
        Color original = GetColour(colour);
        return new Color(original.r, original.g, original.b, original.a / 5f );
    }

    /// <summary>
    /// Rarities not listed fall back to the Abundant sprite.
    /// </summary>
    public Sprite GetRaritySprite(AnimalRarity rarity)
    {
        switch(rarity)
        {
            case AnimalRarity.Abundant:
                return GetSprite(UISprites.Abundant);
            case AnimalRarity.Common:
                return GetSprite(UISprites.Common);
            case AnimalRarity.Uncommon:
                return GetSprite(UISprites.Uncommon);
            case AnimalRarity.Rare:
                return GetSprite(UISprites.Rare);
        }
        return GetSprite(UISprites.Abundant);
    }

    /// <summary>
    /// isBackground selects the dark variant of the same hue; rarities not listed fall back to
    /// DarkGreen or Green.
    /// </summary>
    public Color GetRarityColour(AnimalRarity rarity, bool isBackground = false)
    {
        if(isBackground)
        {
            switch(rarity)
            {
                case AnimalRarity.Abundant:
                    return GetColour(UIColours.DarkGreen);
                case AnimalRarity.Common:
                    return GetColour(UIColours.DarkPowerYellow);
                case AnimalRarity.Uncommon:
                    return GetColour(UIColours.DarkRed);
                case AnimalRarity.Rare:
                    return GetColour(UIColours.DarkPink);
            }
            return GetColour(UIColours.DarkGreen);
        }
        switch (rarity)
        {
            case AnimalRarity.Abundant:
                return GetColour(UIColours.Green);
            case AnimalRarity.Common:
                return GetColour(UIColours.PowerYellow);
            case AnimalRarity.Uncommon:
                return GetColour(UIColours.Red);
            case AnimalRarity.Rare:
                return GetColour(UIColours.Pink);
        }

        return GetColour(UIColours.Green);
    }

    // Used to get the right sprite for updating Research Progress Image
    public UISprites GetUISpriteFromSprite(Sprite sprite)
    {
        // Reverse lookup by linear search over every UISprites value. The first value whose sprite
        // matches wins, and Research is returned when none matches. Each step calls GetSprite, so
        // Sprites needs an entry for every enum value.
        UISprites result = UISprites.Research;

        foreach(int index in Enum.GetValues(typeof(UISprites)))
        {
            if(GetSprite((UISprites)index) == sprite)
            {
                result = (UISprites)index;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Backgrounds use the dark variants. Custom and any unlisted difficulty get Grey as a
    /// background and DAFFEA as text.
    /// </summary>
    public Color GetDifficultyColor(ScenarioDifficulty difficulty, bool isBackground)
    {
        Color result = GetColour(UIColours.Grey);
        if (isBackground == true)
        {
            switch (difficulty)
            {
                case ScenarioDifficulty.Easy:
                    result = GetColour(UIColours.DarkGreen);
                    break;
                case ScenarioDifficulty.Medium:
                    result = GetColour(UIColours.DarkFuelOrange);
                    break;
                case ScenarioDifficulty.Hard:
                    result = GetColour(UIColours.DarkResourceOrange);
                    break;
                case ScenarioDifficulty.VeryHard:
                    result = GetColour(UIColours.DarkRed);
                    break;
                case ScenarioDifficulty.Custom:
                    result = GetColour(UIColours.Grey);
                    break;
                default:
                    result = GetColour(UIColours.Grey);
                    break;
            }

        }
        else // if is (delectable) text
        {
            switch (difficulty)
            {
                case ScenarioDifficulty.Easy:
                    result = GetColour(UIColours.Green);
                    break;
                case ScenarioDifficulty.Medium:
                    result = GetColour(UIColours.FuelOrange);
                    break;
                case ScenarioDifficulty.Hard:
                    result = GetColour(UIColours.ResourceOrange);
                    break;
                case ScenarioDifficulty.VeryHard:
                    result = GetColour(UIColours.Red);
                    break;
                case ScenarioDifficulty.Custom:
                    result = GetColour(UIColours.DAFFEA);
                    break;
                default:
                    result = GetColour(UIColours.DAFFEA);
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// Follows the difficulty pattern: dark variants for backgrounds, while Depleted and unlisted
    /// statuses are Grey in both modes.
    /// </summary>
    public Color GetHabitatStatusColour(Habitat.Habitant.PopulationStatus status, bool isBackground = false)
    {
        Color result = GetColour(UIColours.Grey);

        if (isBackground)
        {
            switch (status)
            {
                case Habitat.Habitant.PopulationStatus.Stabilized:
                    result = GetColour(UIColours.DarkGreen);
                    break;
                case Habitat.Habitant.PopulationStatus.Idle:
                    result = GetColour(UIColours.DarkPowerYellow);
                    break;
                case Habitat.Habitant.PopulationStatus.Depleting:
                    result = GetColour(UIColours.DarkRed);
                    break;
                case Habitat.Habitant.PopulationStatus.Depleted:
                    result = GetColour(UIColours.Grey);
                    break;
                default:
                    result = GetColour(UIColours.Grey);
                    break;
            }

        }
        else // if is active colour
        {
            switch (status)
            {
                case Habitat.Habitant.PopulationStatus.Stabilized:
                    result = GetColour(UIColours.Green);
                    break;
                case Habitat.Habitant.PopulationStatus.Idle:
                    result = GetColour(UIColours.PowerYellow);
                    break;
                case Habitat.Habitant.PopulationStatus.Depleting:
                    result = GetColour(UIColours.Red);
                    break;
                case Habitat.Habitant.PopulationStatus.Depleted:
                    result = GetColour(UIColours.Grey);
                    break;
                default:
                    result = GetColour(UIColours.Grey);
                    break;
            }
        }
        return result;
    }

    [ContextMenu("Set Dirty")]
    public void SetUIStyleDirty()
    {
    }

}
