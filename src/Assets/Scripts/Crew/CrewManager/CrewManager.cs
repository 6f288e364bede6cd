using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.Serialization;
using SLua;
using Achievements;
using UnityEngine.Rendering;
using System.Collections.ObjectModel;

[CustomLuaClass]
public class CrewManager : MonoBehaviour, ISaveable, IInitialise
{
    /// <summary>
    /// Maximum lifespan of mutated clones, scaled by the scenario settings.
    /// </summary>
    public float MaxMutatedLifespan
    {
        get
        {
            // For example, a base of 60 with a scenario multiplier of 0.5 gives 30.
            return maxMutatedLifespan * Game.current.scenarioSettings.cloningMaxLifespawn;
        }
    }

    [HideInInspector] public Material[] crewDefaultMaterials = new Material[2];
    [HideInInspector] public Material[] xrayMaterials = new Material[2];

    [Header("Crew Lists")]
    public ObservableCollection<Crew> allCrew = new ObservableCollection<Crew>();
    public ObservableCollection<Crew> allDeadCrew = new ObservableCollection<Crew>();
    public ObservableCollection<Crew> allPrisonedCrew = new ObservableCollection<Crew>();
    public List<Crew> deadCrewToBeRemoved = new List<Crew>();
    public List<Crew> allEmployedCrew = new List<Crew>();
    [SerializeField] public List<Crew> allUnemployedCrew = new List<Crew>();
    public List<Sprite> allCrewSprites = new List<Sprite>();

    [Header("Starving Crew References")]
    List<Crew> starvingCrew = new List<Crew>();

    List<string> allFirstName = new List<string>();
    List<string> allLastName = new List<string>();

    public int lowSanityThreshold = 15;
    public Queue<Crew> foodRequests = new Queue<Crew>();

    private bool checkingCrewVitals = true;
    private bool crewConsumingFood = true;
    private bool crewCheckAirQuality = true;

    [Tooltip("The activation point in which the slowdown will occur e.g. 'var = 45' The slowdown effect will take place when crew hunger is below 45 percent.")]
    [SerializeField, Range(0, 100)] public float hungerSlowdownThreshold = 45;

    [Tooltip("The percent of how quickly the hunger bar drops e.g. 1 = hunger value drops as normal, 0 = hunger value does not drop., 0.5 = hunger bar drops at half rate.")]
    [SerializeField, Range(0, 1)] public float hungerDropPercentage = 0.5f;

    public float lowQualityAirHealthDecrease = 1f;

    /// <summary>
    /// consumeFoodDelay below has its own 4-second literal and does not read this constant.
    /// Changing one does not change the other.
    /// </summary>
    public const float consumeFoodDelayValue = 4f;

    /// <summary>
    /// Cached so each loop reuses one wait object instead of allocating a new one on every
    /// iteration.
    /// </summary>
    readonly WaitForSeconds consumeFoodDelay = new WaitForSeconds(4f);
    readonly WaitForSeconds checkAirQualityDelay = new WaitForSeconds(8f);
    readonly WaitForSeconds checkVitalsDelay = new WaitForSeconds(4f);

    // Meta Events
    public event EventHandler<int> TotalCrewEventHandler;
    public event EventHandler<int> UnemployedCrewEventHandler;
    public event EventHandler<int> EmployedCrewEventHandler;
    public event EventHandler<int> InjuredCrewEventHandler;
    public event EventHandler<int> SickCrewEventHandler;
    public event EventHandler<int> MalnourishedCrewEventHandler;
    public event EventHandler<int> BasicCrewEventHandler;
    public event EventHandler<int> GeneralistCrewEventHandler;
    public event EventHandler<int> ScientistCrewEventHandler;
    public event EventHandler<int> EngineerCrewEventHandler;
    public event EventHandler<int> ExplorerCrewEventHandler;
    public event EventHandler<int> WorshiperCrewEventHandler;
    public event EventHandler<bool> HasClonedBasic;
    public event EventHandler<bool> HasClonedZeroMutationBasic;
    public event EventHandler<bool> HasClonedGeneralist;
    public event EventHandler<bool> HasClonedZeroMutationGeneralist;
    public event EventHandler<bool> HasClonedSpecialist;
    public event EventHandler<bool> HasClonedZeroMutationSpecialist;
    public event EventHandler<int> HousedCrewEventHandler;
    public event EventHandler<int> RecreationalCrewEventHandler;

    public static int CrewMaxRank = 3;
    /// <summary>
    /// Returns the crew's rank as an int. Useful for generic and engineer functionality
    /// </summary>
    /// <param name="typeToRank">The crew's specialist type</param>
    /// <returns>Crew's rank as an int</returns>
    public static int CrewTypeRanking(CrewSpecialistType typeToRank)
    {
        // Scientist and Engineer share rank 2, and Explorer and Genius share rank 3, which equals
        // CrewMaxRank. Any maps to 100 so it ranks above every concrete type. Unlisted types fall
        // back to their enum value.
        switch (typeToRank)
        {
            case CrewSpecialistType.Basic: return 0;
            case CrewSpecialistType.Generalist: return 1;
            case CrewSpecialistType.Scientist: return 2;
            case CrewSpecialistType.Engineer: return 2;
            case CrewSpecialistType.Explorer: return 3;
            case CrewSpecialistType.Genius: return 3;
            case CrewSpecialistType.Any: return 100;
            default: return (int)typeToRank;
        }
    }

    [Header("Crew")]
    [SerializeField] public Transform crewParent;
    [SerializeField] GameObject crewPrefab;

    [Header("Materials")]
    [SerializeField] Material crewSilhouette;
    [SerializeField] Material crewXrayMaterial;

    [Header("Sub Managers")]
    public CrewNavigationManager crewNavigationManager;
    public CrewStateManager crewStateManager;
    public CrewManagerUtilities crewManagerUtilities;
    public CrewObjectPoolManager crewObjectPoolManager;
    public CrewAssignmentManager crewAssignmentManager;
    public CrewDeathManager crewDeathManager;
    public CrewAggressionManager crewAggressionManager;
    public CrewSicknessManager crewSicknessManager;
    public CrewTraitManager crewTraitManager;

    [Header("Objectives")]
    public bool hasClonedBasic = false;
    public bool hasClonedGeneralist = false;
    public bool hasCloneSpecialist = false;
    public bool hasClonedZeroMutationBasic = false;
    public bool hasClonedZeroMutationGeneralist = false;
    public bool hasClonedZeroMutationSpecialist = false;

    [Header("Crew Information")]
    public int totalCrew;
    public int unemployedCrew;
    public int employedCrew;
    public int injuredCrew;
    public int sickCrew;
    public int malnourishedCrew;
    public int? testSave1NullableProp;
    public int testSave2NonNullableProp;

    /// <summary>
    /// These ids must match the id of each Vital in vitalDefinitions. GenerateNewCrew tests the
    /// literals 2 and 3, which are HUNGER and OXYGEN.
    /// </summary>
    [Header("Crew Vital ID's")]
    /// <summary>
    /// HEALTH ID on Vitals list
    /// </summary>
    public const int HEALTH = 1;
    /// <summary>
    /// HUNGER ID on Vitals list
    /// </summary>
    public const int HUNGER = 2;
    /// <summary>
    /// OXYGEN ID on Vitals list
    /// </summary>
    public const int OXYGEN = 3;
    /// <summary>
    /// SANITY ID on Vitals list
    /// </summary>
    public const int SANITY = 4;

    /// <summary>
    /// Vitals list. populated during initialisation.
    /// </summary>
    public List<Vital> vitalDefinitions;

    [Header("Crew Vital Variables")]
    public float crewIncapacitatedHealthThreshold;
    public int hungryThreshold;
    public int hungerDepleteBaseAmount;
    public int foodEatenHungerBaseAmount;

    public float noFoodHealthDecrease;
    public float lowQualityFoodHealthDecrease;
    public float lowQualityFoodHealthIncrease;

    [Header("Messages")]
    [SerializeField] public MessageObject crewMurderedMessage;
    [SerializeField] public MessageObject lowOnSuppliesMessage;

    [Header("Lifespan")]
    [SerializeField] float maxMutatedLifespan = 60f;

    /// <summary>
    /// Must run before any crew is generated, because GenerateNewCrew reads vitalDefinitions and
    /// the name lists filled here. Lua scripts can reach this manager as crewManager once it is
    /// registered below.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        // Initialise Vitals
        vitalDefinitions = new List<Vital>
        {
            new HealthVital(),
            new HungerVital(),
            new OxygenVital(),
            new SanityVital()
        };

        // Initialise the crew manager in the lua controller
        LuaController.lua.state["crewManager"] = this;

        // Get the silhouette material and xray variant.
        crewDefaultMaterials[0] = crewSilhouette;
        crewDefaultMaterials[1] = crewSilhouette;
        xrayMaterials[0] = crewXrayMaterial;
        xrayMaterials[1] = crewXrayMaterial;

        // Generate names
        PopulateCrewNames();

        // Start coroutines that handle updates and time based functionality.
        ToggleCoroutines(true);

        // Initialise crew vitals tooltips.
        SceneReferenceController.SR.menuController.menuControllerClickableObject.InitCrewVitals();

        // Subscribe to day changes
        SceneReferenceController.SR.dayCycleController.OnDayChange += DayChanged;

        // Initialise dependancies, we use this method instead of awake due to the complexities of inheritance.
        if (crewAggressionManager != null)
        {
            crewAggressionManager.Initialise(isLoaded);
        }
        else
        {
            Debug.LogError("Error: No Aggression Manager!");
        }

        if (crewSicknessManager != null)
        {
            crewSicknessManager.Initialise(isLoaded);
        }
        else
        {
            Debug.LogError("Error: No Sickness Manager!");
        }
    }

    /// <summary>
    /// Toggle the coroutines which control some crew actions such as eating, consumption of resources, and vitals updates.
    /// They would normally be enabled on game start and disabled on game end.
    /// </summary>
    /// <param name="toggle">Whether to enable or disable these coroutines.</param>
    public void ToggleCoroutines(bool toggle)
    {
        // Disabling only clears the flags; each loop exits at its next check after its current
        // wait ends. Enabling starts a new set of loops on every call.
        crewConsumingFood = toggle;
        checkingCrewVitals = toggle;
        crewCheckAirQuality = toggle;

        if (toggle)
        {
            StartCoroutine(RepeatedCrewConsumeFood());
            StartCoroutine(RepeatedCheckCrewVitals());
            StartCoroutine(RepeatedCrewAirQualityCheck());
        }
    }

    /// <summary>
    /// This function instatiates the required number of crew with the specified crew type and places them in the central hub.
    /// </summary>
    /// <param name="numOfCrew">The amount of crew to add</param>
    /// <param name="crewSpecialistType">Specialist type of the crew</param>
    public void AddCrew(int numOfCrew, CrewSpecialistType crewSpecialistType)
    {
        for (int i = 0; i < numOfCrew; i++)
        {
            Crew newCrewObject = new Crew();
            GenerateNewCrew(newCrewObject);
            // The type is set after generation, because the non-clone path of GenerateNewCrew does
            // not set it.
            newCrewObject.crewSpecialistType = crewSpecialistType;
            crewAssignmentManager.AssignCrewToCentralHub(newCrewObject, false);

            newCrewObject.currentBuildingModule = SceneReferenceController.SR.buildingManager.centralHubModule;
            crewObjectPoolManager.GetCrewObject(newCrewObject);

            allCrew.Add(newCrewObject);
            newCrewObject.SetWorkplaceBuildingModule(null);
        }
        // The filter refresh runs once after the loop, even when numOfCrew is 0 or less.
        SceneReferenceController.SR.menuController.menuControllerCrewManagement.ApplyDropdownFilter();
    }

    /// <summary>
    /// We use Lua to decide what extra effects the crew has.
    /// We create a new crew in the crew list and the Lua executes through the specialist effects.
    /// </summary>
    /// <param name="selectedCrewMemberForCloning">The crew selected for cloning.</param>
    /// <param name="specialistEffects">The specialist effects to add.</param>
    /// <param name="buildingToSpawnIn">The cloning lab module this crew will spawn in.</param>
    public Crew AddedGeneticallyModifiedCrew(Crew selectedCrewMemberForCloning, List<SpecialistEffect> specialistEffects, BuildingModule buildingToSpawnIn, bool displayNotification = true)
    {
        Crew newCrewObject = new Crew();
        GenerateNewCrew(newCrewObject, selectedCrewMemberForCloning, specialistEffects, buildingToSpawnIn);
        crewAssignmentManager.AssignCrewToCentralHub(newCrewObject, false);

        newCrewObject.currentBuildingModule = SceneReferenceController.SR.buildingManager.centralHubModule;

        crewObjectPoolManager.GetCrewObject(newCrewObject);
        allCrew.Add(newCrewObject);
        newCrewObject.SetWorkplaceBuildingModule(null);

        // Ensure all related events have fired
        if (hasCloneSpecialist)
        {
            HasClonedSpecialist?.Invoke(this, hasCloneSpecialist);
        }
        if (hasClonedGeneralist)
        {
            HasClonedGeneralist?.Invoke(this, hasClonedGeneralist);
        }
        if (hasClonedBasic)
        {
            HasClonedBasic?.Invoke(this, hasClonedBasic);
        }

        if (displayNotification)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(newCrewObject, OutcomePanels.Cloning);
        }
        return newCrewObject;
    }

    /// <summary>
    /// Generates a new crew object with all of the required generic variables.
    /// Adds all vitals.
    /// </summary>
    public void GenerateNewCrew(Crew newCrew)
    {
        GenerateNewCrew(newCrew, null, null, null);
    }

    /// <summary>
    /// Generates a new crew object with all of the required generic variables.
    /// Adds all vitals.
    /// </summary>
    public void GenerateNewCrew(Crew newCrew, Crew selectedCrewMemberForCloning, List<SpecialistEffect> specialistEffects, BuildingModule buildingToSpawnIn)
    {
        newCrew.iCurrentState = crewStateManager.crewIdleState;

        newCrew.crewRefUID = Guid.NewGuid().ToString();
        // Body type is 0, 1 or 2.
        newCrew.crewBodyTypeIndex = UnityEngine.Random.Range(0, 3);
        newCrew.crewDescription = "";

        // Random.Range with ints excludes the maximum, so the indices stay inside the lists. Both
        // name lists must be non-empty; PopulateCrewNames guarantees this.
        newCrew.crewFirstName = allFirstName[UnityEngine.Random.Range(0, allFirstName.Count)];
        newCrew.crewLastName = allLastName[UnityEngine.Random.Range(0, allLastName.Count)];

        // An empty sprite list yields index 0.
        newCrew.crewSpriteIndex = UnityEngine.Random.Range(0, allCrewSprites.Count);

        // Add vitals
        for (int i = 0; i < vitalDefinitions.Count(); i++)
        {
            // Populate all vitals with default amounts.

            // Set default hunger
            if (vitalDefinitions[i].id == 2)
            {
                // These assignments write to the shared definition, so each new crew member rolls
                // a fresh hunger value between 80 and 100, truncated to an int. Oxygen is reset to
                // 100 each time. The rolled value is passed as both amount arguments of the
                // VitalInstance.
                vitalDefinitions[i].defaultAmount = (int)UnityEngine.Random.Range(80f, 100f);
            }
            if (vitalDefinitions[i].id == 3)
            {
                vitalDefinitions[i].defaultAmount = 100;
            }
            
            newCrew.vitalValues.Add(
                vitalDefinitions[i].id,
                new VitalInstance(
                    vitalDefinitions[i].id,
                    vitalDefinitions[i].defaultAmount,
                    vitalDefinitions[i].defaultAmount,
                    vitalDefinitions[i].decreaseMultiplyer
                    )
                );
        }

        // -1 means no lifespan. It stays -1 unless a building with a cloning lab module is given.
        newCrew.crewLifespan = -1;
        newCrew.hasAggressionChance = false;
        newCrew.crewAggressionChance = 0;

        // The clone path runs only when both the effects and the source crew are given. Otherwise
        // the crew starts in the central hub.
        if (specialistEffects != null && selectedCrewMemberForCloning != null)
        {
            SceneReferenceController.SR.geneticModificationController.SetCloneSpecialistType(specialistEffects, newCrew);
            SceneReferenceController.SR.geneticModificationController.SetCloneResourceEffects(newCrew, SceneReferenceController.SR.cloningManager.genomeEffectsToAdd);

            if (buildingToSpawnIn != null)
            {
                newCrew.crewLifespan = SceneReferenceController.SR.cloningManager.CalculateCrewLifeSpan(buildingToSpawnIn.cloningLabModule);
                newCrew.trait = SceneReferenceController.SR.cloningManager.PickCrewTrait(buildingToSpawnIn.cloningLabModule);
            }

            if (newCrew.trait == ECATrait.Unstable)
            {
                // Unstable clones roll 1 to 4, because the int maximum is exclusive. The roll
                // applies only when it is shorter than the current lifespan: a lifespan of 10 with
                // a roll of 3 becomes 3, while -1 is left unchanged.
                int decimatedLifespan = UnityEngine.Random.Range(1, 5);

                if (decimatedLifespan < newCrew.crewLifespan)
                {
                    newCrew.crewLifespan = decimatedLifespan;
                }
            }

            if (newCrew.trait == ECATrait.Aggressive)
            {
                newCrew.IsCrewAggressive = true;
            }

            if (newCrew.trait == ECATrait.Sickly)
            {
                newCrew.SicknessTraitHealthAffector = 33f;
            }

            // Clones that keep -1 count as zero-mutation and raise the event for their type. Any
            // type other than Basic or Generalist counts as specialist.
            if (newCrew.crewLifespan > -1)
            {
                newCrew.hasLifespan = true;
            }
            else
            {
                if (newCrew.crewSpecialistType == CrewSpecialistType.Generalist)
                {
                    hasClonedZeroMutationGeneralist = true;
                    HasClonedZeroMutationGeneralist?.Invoke(this, hasClonedZeroMutationGeneralist);
                }
                else if (newCrew.crewSpecialistType == CrewSpecialistType.Basic)
                {
                    hasClonedZeroMutationBasic = true;
                    HasClonedZeroMutationBasic?.Invoke(this, hasClonedZeroMutationBasic);
                }
                else
                {
                    hasClonedZeroMutationSpecialist = true;
                    HasClonedZeroMutationSpecialist?.Invoke(this, hasClonedZeroMutationSpecialist);
                }
            }
        }
        else
        {
            newCrew.currentBuildingModule = SceneReferenceController.SR.buildingManager.centralHubModule;
        }

        newCrew.destinationBuildingModule = null;
        newCrew.crewResidentialRole = null;
        newCrew.crewLastViewedRotation = Quaternion.identity;

        newCrew.crewSkinMaterialIndex = UnityEngine.Random.Range(0, 2);
        newCrew.currentCrewFloor = 0;
    }

    /// <summary>
    /// Removes all crew from a building
    /// </summary>
    /// <param name="buildingModule">The building module to remove crew from</param>
    public void RemoveAllCrewFromBuilding(BuildingModule buildingModule)
    {
        crewAssignmentManager.RemoveAllCrewFromBuilding(buildingModule);
    }

    public void SuspendCrew(Crew crew)
    {
        if (crew.crewWorkplaceRole != null)
        {
            crewAssignmentManager.RemoveCrewFromBuilding(crew,crew.crewWorkplaceRole.buildingModule, false, true, false, false);
        }
        if (allUnemployedCrew.Contains(crew))
        {
            allUnemployedCrew.Remove(crew);
        }
    }

    public void UnsuspendCrew(Crew crew)
    {
        // Requires crewSubmarineRole to be set. The crew member returns to a residential building
        // from their current building and rejoins the unemployed list.
        crew.crewSubmarineRole.RemoveCrewFromRole(false, true);

        crewAssignmentManager.SendCrewToResidentialBuidling(crew, crew.currentBuildingModule);
        TryAddCrewMemberToUnemployedList(crew);
    }

    public bool TryAddCrewMemberToUnemployedList(Crew crew)
    {
        // Duplicates are refused with an error log and a false result.
        if (!allUnemployedCrew.Contains(crew))
        {
            allUnemployedCrew.Add(crew);
            return true;
        }

        Debug.LogError("Trying to add " + crew.crewFirstName + " " + crew.crewLastName + " to unemployed list when they are already in the list.");
        return false;
    }

    public void MakeCrewAggressive(int numOfCrew)
    {
        // Ordering by crewRefUID makes the pick repeatable for the same crew, and crew that are
        // already aggressive are left out. If fewer remain than requested, the ones found are
        // converted before the error is logged.
        List<Crew> crewObjLists = allCrew.Where(x => !x.IsCrewAggressive).OrderBy(x => x.crewRefUID).ToList();
        for (int n = 0; n < numOfCrew; n++)
        {
            if (crewObjLists.Count == 0)
            {
                Debug.LogError("Not Enough Crew To Turn Aggressive");
                return;
            }

            crewObjLists[0].hasAggressionChance = true;
            crewObjLists[0].crewAggressionChance = 100;
            crewObjLists[0].IsCrewAggressive = true;
            crewObjLists.RemoveAt(0);
        }
    }

    /// <summary>
    /// Repeatedly calls the check crew vitals method. Runs as a coroutine.
    /// </summary>
    /// <returns></returns>
    public IEnumerator RepeatedCheckCrewVitals()
    {
        // The first check waits one full delay after start. Exceptions are caught so one failing
        // tick does not end the loop.
        yield return checkVitalsDelay;
        while (checkingCrewVitals)
        {
            try
            {
                CheckCrewVitals();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }

            yield return checkVitalsDelay;
        }
    }

    /// <summary>
    /// Repeatedly calls the consume food method. Runs as a coroutine.
    /// </summary>
    /// <returns></returns>
    public IEnumerator RepeatedCrewConsumeFood()
    {
        // There is no catch here, so an exception from CheckCrewFood ends this loop.
        yield return consumeFoodDelay;
        while (crewConsumingFood)
        {
            CheckCrewFood();
            yield return consumeFoodDelay;
        }
    }

    public IEnumerator RepeatedCrewAirQualityCheck()
    {
        yield return checkAirQualityDelay;
        while (crewCheckAirQuality)
        {
            // Runs every 8 seconds, walking allCrew backwards.
            for (int c = allCrew.Count - 1; c >= 0; c--)
            {
                AirQualityDamage(allCrew[c]);
            }

           yield return checkAirQualityDelay;
        }
    }

    /// <summary>
    /// Recalculates each crew member's health and oxygen, handles deaths and incapacitation,
    /// then refreshes the crew counts and raises their events.
    /// </summary>
    public void CheckCrewVitals()
    {
        LuaController.RunHookScriptFunction("PopulationConsumeFoodStart");

        // Walks backwards so the remaining indices stay valid if killing a crew member removes
        // them from allCrew during the loop. Killed crew are skipped with continue, so their
        // oxygen and incapacitation are not updated.
        for (int c = allCrew.Count - 1; c >= 0; c--)
        {
            allCrew[c].vitalValues.TryGetValue(CrewManager.HEALTH, out VitalInstance crewHealth);

            if (allCrew[c].CurrentInjuryType == CrewHealthAffector.Sickness)
            {
                // Health is rebuilt from scratch on every tick as maxValue minus every affector,
                // so it never accumulates by itself. To change health, change an affector. For
                // example, max 100 with air 10, injury 30 and no-food 5 gives 55.
                crewHealth.currentValue = crewHealth.maxValue
                    - allCrew[c].LowQualityAirHealthAffector
                    - allCrew[c].InjuryHealthAffector
                    - allCrew[c].LowQualityFoodHealthAffector
                    - allCrew[c].NoFoodHealthAffector
                    - allCrew[c].NoOxygenHealthAffector
                    - allCrew[c].InsomniaHealthAffector
                    - allCrew[c].SicknessTraitHealthAffector;
            }
            else
            {
                crewHealth.currentValue = crewHealth.maxValue
                    - allCrew[c].LowQualityFoodHealthAffector
                    - allCrew[c].LowQualityAirHealthAffector
                    - allCrew[c].InjuryHealthAffector
                    - allCrew[c].NoFoodHealthAffector
                    - allCrew[c].NoOxygenHealthAffector
                    - allCrew[c].InsomniaHealthAffector
                    - allCrew[c].SicknessTraitHealthAffector;
            }


            // Clamp to zero if the crew reaches below 0.
            if (crewHealth.currentValue <= 0)
            {
                CrewDeathType deathType = CrewDeathType.Unknown;

                switch (allCrew[c].mostRecentHealthAffecter)
                {
                    case CrewHealthAffector.LowQualityFood:
                        deathType = CrewDeathType.Malnourishment;
                        break;
                    case CrewHealthAffector.LowQualityAir:
                        deathType = CrewDeathType.Pollution;
                        break;
                    case CrewHealthAffector.Insomnia:
                        deathType = CrewDeathType.Insomnia;
                        break;
                    case CrewHealthAffector.Injury:
                        deathType = CrewDeathType.Injury;
                        break;
                    case CrewHealthAffector.NoFood:
                        deathType = CrewDeathType.Starvation;
                        break;
                    case CrewHealthAffector.NoOxygen:
                        deathType = CrewDeathType.Suffocation;
                        break;
                    default:
                        deathType = CrewDeathType.Illness;
                        break;
                }

                crewHealth.currentValue = 0;
                crewDeathManager.KillCrew(allCrew[c], deathType);
                continue;
            }

            //Do not remove this if scope is case we dont have a building yet and we are ticking over the cached variables.
            if (allCrew[c].currentBuildingModule != null)
            {
                UpdateIndividualCrewOxygen(allCrew[c], crewHealth);
            }


            allCrew[c].vitalValues.TryGetValue(CrewManager.OXYGEN, out VitalInstance crewOxygen);
            // This check runs after the building update. A crew member with no building keeps
            // their cached oxygen and dies here only if it is already 0.
            if (crewOxygen.currentValue <= 0)
            {
                crewOxygen.currentValue = 0;
                crewDeathManager.KillCrew(allCrew[c], CrewDeathType.Suffocation);
                continue;
            }
            // Any injury affector above 0.5 incapacitates the crew member. This call always
            // records Sickness as the type.
            if (crewHealth.currentValue > 0 && allCrew[c].InjuryHealthAffector > 0.5f && !allCrew[c].IsCrewMemberIncapacitated)
            {
                allCrew[c].SetCrewMemberIncapacitated(true, CrewHealthAffector.Sickness);
            }

            // Can a crew member send themself to the hospital automatically?
            // I put this line of code here because it needs to be ticked fairly frequently.
            // If someone is incapacitated, we need to check this regularly.
            if (allCrew[c].IsCrewMemberIncapacitated)
            {
                if (!allCrew[c].isPatient)
                {
                    SceneReferenceController.SR.hospitalManager.FindAvailableTreatmentSlot(allCrew[c]);
                }
            }

        }
        // Dead crew are removed only after the loop. All counts are then recomputed from allCrew,
        // so the events below report the population after removal.
        RemoveAllDeadCrew();
        totalCrew = allCrew.Count;
        employedCrew = GetEmployedCrewAmount();
        unemployedCrew = GetUnemployedCrewAmount();
        injuredCrew = GetInjuredCrewAmount();
        sickCrew = GetSickCrewAmount();
        malnourishedCrew = GetMalnourishedCrewAmount();
        int basicCrew = allCrew.Count(x => x.crewSpecialistType == CrewSpecialistType.Basic);
        BasicCrewEventHandler?.Invoke(this, basicCrew);
        int generalistCrew = allCrew.Count(x => x.crewSpecialistType == CrewSpecialistType.Generalist);
        GeneralistCrewEventHandler?.Invoke(this, generalistCrew);
        int scientistCrew = allCrew.Count(x => x.crewSpecialistType == CrewSpecialistType.Scientist);
        ScientistCrewEventHandler?.Invoke(this, scientistCrew);
        int engineerCrew = allCrew.Count(x => x.crewSpecialistType == CrewSpecialistType.Engineer);
        EngineerCrewEventHandler?.Invoke(this, engineerCrew);
        int explorerCrew = allCrew.Count(x => x.crewSpecialistType == CrewSpecialistType.Explorer);
        ExplorerCrewEventHandler?.Invoke(this, explorerCrew);

        TotalCrewEventHandler?.Invoke(this, totalCrew);
        EmployedCrewEventHandler?.Invoke(this, employedCrew);
        UnemployedCrewEventHandler?.Invoke(this, unemployedCrew);
        InjuredCrewEventHandler?.Invoke(this, injuredCrew);
        SickCrewEventHandler?.Invoke(this, sickCrew);
        MalnourishedCrewEventHandler?.Invoke(this, malnourishedCrew);

        LuaController.RunHookScriptFunction("PopulationConsumeFoodExit");
    }

    public void UpdateCrewVitalsWithLua()
    {
        // Works vital by vital: every crew member finishes one vital's before, update and after
        // steps before the next vital starts. Crew lacking a vital are skipped.
        for (int i = 0; i < vitalDefinitions.Count(); i++)
        {
            for (int c = 0; c < allCrew.Count(); c++)
            {
                allCrew[c].vitalValues.TryGetValue(vitalDefinitions[i].id, out VitalInstance vitalValue);
                if (vitalValue == null)
                {
                    continue;
                }

                vitalDefinitions[i].VitalBeforeUpdate(vitalValue);
                vitalDefinitions[i].VitalUpdate(allCrew[c], vitalValue);
                vitalDefinitions[i].VitalAfterUpdate(vitalValue);
            }
        }
    }

    /// <summary>
    /// A function to update the assigned crew and their oxygen level
    /// If there is enough oxygen in the building and the crew is not suffocating,
    /// the crew's oxygen level will be increased
    /// If there isnt enough oxygen or the crew is suffocating, their oxygen level is decreased.
    /// </summary>
    /// <param name="crew">Takes in the specific crew to update</param>
    /// <param name="crewHealth">How much health the crew member has.</param>
    float UpdateIndividualCrewOxygen(Crew crew, VitalInstance crewHealth)
    {
        crew.vitalValues.TryGetValue(CrewManager.OXYGEN, out VitalInstance crewOxygen);

        if (crewOxygen != null)
        {
            // Oxygen refills by 5 per vitals tick while the building meets its requirement or the
            // crew is walking between buildings. Otherwise it drains by 1, and it is always
            // clamped to 0..maxValue. With ticks every 4 seconds, a full 100 drains to 0 in 100
            // ticks (about 400 seconds) but refills from 0 in 20 ticks.
            if (crew.currentBuildingModule.CurrentOxygen >= crew.currentBuildingModule.RequiredOxygen)
            {
                crewOxygen.currentValue += 5;
                crew.IsSuffocating = false;
            }
            else if (crew.iCurrentState == crewStateManager.crewMovingToBuilding)
            {
                crewOxygen.currentValue += 5;
                crew.IsSuffocating = false;
            }
            else
            {
                crewOxygen.currentValue -= 1;
                crew.IsSuffocating = true;
            }

            crewOxygen.currentValue = Mathf.Clamp(crewOxygen.currentValue, 0, crewOxygen.maxValue);

            return crewOxygen.currentValue;
        }
        return 0;
    }

    private void AirQualityDamage(Crew crew)
    {
        // Patients and crew with no current building take no air effect.
        if (crew.crewPatientRole != null || crew.currentBuildingModule == null)
        {
            return;
        }
        OxygenManager.AirQualityThresholds airQualityThreshold = SceneReferenceController.SR.oxygenManager.CalculateAirQualityThreshold(crew.currentBuildingModule.CurrentAirQuality);

        // Good air lowers the affector by lowQualityAirHealthDecrease on each 8-second check.
        // Unsafe and Dangerous add the same amount, and the bool passed tells the two apart.
        if (airQualityThreshold == OxygenManager.AirQualityThresholds.Good)
        {
            crew.LowQualityAirHealthAffector -= lowQualityAirHealthDecrease;
        }

        if (airQualityThreshold == OxygenManager.AirQualityThresholds.Unsafe)
        {
            crew.AddLowQualityAirHealthAffector(lowQualityAirHealthDecrease, false);
        }

        if (airQualityThreshold == OxygenManager.AirQualityThresholds.Dangerous)
        {
            crew.AddLowQualityAirHealthAffector(lowQualityAirHealthDecrease, true);
        }
    }

    public void DayChanged(object o, int value)
    {
        for (int i = 0; i < allCrew.Count; i++)
        {
            // Residential Buildings buff insomnia, all other buildings debuff insomnia.
            if (allCrew[i].crewResidentialRole == null && allCrew[i].crewPatientRole == null)
            {
                // Each day, crew with no residential role gain 2 insomnia and housed crew lose 2.
                // Patients are unchanged.
                allCrew[i].InsomniaHealthAffector += 2f;
            }
            else if (allCrew[i].crewPatientRole == null)
            {
                allCrew[i].InsomniaHealthAffector -= 2f;
            }
        }
    }

    /// <summary>
    /// Firstly, we obtain a list of all the crew members in order of priority.
    /// First crew who are starving should be eating, then crew with low health capacity etc.
    /// We then process each crew member and find out how hungry they are.
    /// From there we decrease the hunger of the crew members. If they go below the threshold their hunger rate decreases.
    /// This is a method to simulate metabolism.
    /// </summary>
    void CheckCrewFood()
    {
        starvingCrew.Clear();
        // Crew below hungryThreshold sort first, because descending order on a bool puts true
        // first. Ties go to the largest low-quality-food affector, then to the lowest hunger.
        // RequestFood enqueues in this order and ProcessFood serves the front of the queue first,
        // so this order decides who eats when food runs short. Requests left over from earlier
        // ticks stay ahead of new ones.
        List<Crew> sortedCrew = allCrew.OrderByDescending(x => x.vitalValues[CrewManager.HUNGER].currentValue < hungryThreshold).ThenByDescending(x => x.LowQualityFoodHealthAffector).ThenBy(x => x.vitalValues[CrewManager.HUNGER].currentValue).ToList();

        // In god mode hunger does not fall, so nobody is added to starvingCrew. Queued requests
        // are still served.
        if (!DeveloperMode.DM.godMode)
        {
            for (int s = 0; s < sortedCrew.Count; s++)
            {
                DecreaseHungerVital(sortedCrew[s]);
            }
        }

        if (starvingCrew.Count > 0)
        {
            StarvingCrewTakeDamage(starvingCrew);
        }
        ProcessFood();
    }
    /// <summary>
    /// Deal with this crew member's hunger
    /// </summary>
    /// <param name="crew">The crew member we will decrease the hunger vital from</param>
    private void DecreaseHungerVital(Crew crew)
    {
        VitalInstance hungerVital;
        crew.vitalValues.TryGetValue(HUNGER, out hungerVital);
        // Example with decreaseMultiplier 1, foodConsumptionRate 1, hungerDepleteBaseAmount 2 and
        // hungerDropPercentage 0.5: at hunger 60 a tick removes 2, and at hunger 40, below a
        // slowdown threshold of 45, it removes 1.
        float tempDepleteMultiplier = (hungerVital.decreaseMultiplier * Game.current.scenarioSettings.foodConsumptionRate);
        if (hungerVital.currentValue < hungerSlowdownThreshold)
        {
            tempDepleteMultiplier *= hungerDropPercentage;
        }

        // Both branches deplete by the same amount. Only crew already below hungryThreshold
        // request food.
        if (hungerVital.currentValue >= hungryThreshold)
        {
            hungerVital.currentValue -= hungerDepleteBaseAmount * tempDepleteMultiplier;
        }
        else if (hungerVital.currentValue < hungryThreshold)
        {
            hungerVital.currentValue -= hungerDepleteBaseAmount * tempDepleteMultiplier;
            RequestFood(crew);
        }
        // Hunger is floored at 0 and the crew member joins starvingCrew. That list takes no-food
        // damage once every crew member has been processed.
        if (hungerVital.currentValue <= 0)
        {
            hungerVital.currentValue = 0;
            starvingCrew.Add(crew);
        }
    }

    /// <summary>
    /// A crew member will request food when hungry.
    /// Food is a resource "${Resources.Food}"
    /// If there is no food in this resource, the people will not be able to eat.
    /// </summary>
    /// <param name="crew">The crew member who wants to eat</param>
    public void RequestFood(Crew crew)
    {
        // A crew member is queued at most once. Hungry crew are checked again on every food tick,
        // and this keeps them from queuing repeatedly.
        if (foodRequests.Contains(crew))
        {
            return;
        }

        foodRequests.Enqueue(crew);
        SceneReferenceController.SR.resourceController.CheckIfFoodIsFull();
    }

    /// <summary>
    /// Serves the queued food requests first come first serve, using high and low quality food from storage.
    /// </summary>
    public void ProcessFood()
    {
        // Stock is copied into locals, spent locally and written back once after the loop. The
        // events then report whole units; for example, 12.7 remaining is reported as 12.
        float currentHighQualityFood = SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.HighQualityFood];
        float currentLowQualityFood = SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood];

        float foodConsumptionPerTick = 0;

        // Serve food requests
        for (int c = foodRequests.Count - 1; c >= 0; c--)
        {
            if (SceneReferenceController.SR.resourceController.TotalFoodCount() <= 0)
            {
                return;
            }

            Crew crewMember = foodRequests.Dequeue();

            crewMember.vitalValues.TryGetValue(HUNGER, out VitalInstance hungerVital);
            // The portion is the hunger gap measured in food units. Example: max 90, current 30
            // and foodEatenHungerBaseAmount 10 give 6 units. Outside a mess hall that halves to 3,
            // and a Gluttonous trait doubles it back to 6. Eating 3 units restores 10 * 3 = 30
            // hunger, so outside a mess hall only half the gap closes. foodEatenHungerBaseAmount
            // must not be 0.
            float foodAmountToConsume = (hungerVital.maxValue - hungerVital.currentValue) / foodEatenHungerBaseAmount;
            
            // Crew with no recreation role count as not eating in a mess hall, because the
            // null-conditional gives null, which is not MessHall.
            if (crewMember.crewRecreationRole?.buildingModule.recreationalModule.recreationBuildingType != RecreationBuildingTypes.MessHall)
            {
                foodAmountToConsume *= 0.5f; //Crew require half food if not eating in a mess hall.
            }

            if (crewMember.trait == ECATrait.Gluttonous)
            {
                foodAmountToConsume = foodAmountToConsume * 2;
            }

            foodConsumptionPerTick += foodAmountToConsume;

            // If the crew member requires high quality food and the resource storage has enough high quality food.
            if (crewMember.RequiresHQFood && currentHighQualityFood >= foodAmountToConsume)
            {
                hungerVital.currentValue += foodEatenHungerBaseAmount * foodAmountToConsume;
                currentHighQualityFood -= foodAmountToConsume;

                crewMember.NoFoodHealthAffector -= noFoodHealthDecrease;
                crewMember.LowQualityFoodHealthAffector -= lowQualityFoodHealthIncrease;
            }
            // If the crew member requires high quality food and the resource storage has an inadequate amount of high quality food.
            else if (crewMember.RequiresHQFood && currentHighQualityFood < foodAmountToConsume && currentHighQualityFood > 0)
            {
                // Get the remaining required food and temporarily store it.
                float remainingFoodAmount = foodAmountToConsume - currentHighQualityFood;
                // Example: a portion of 5 with 2 high-quality units left sets high-quality stock
                // to 0. The remaining 3 come from low-quality stock, or whatever is left of it.
                currentHighQualityFood = 0;

                // Reduce the low quality food penalty for the high quality food eaten.
                crewMember.LowQualityFoodHealthAffector -= lowQualityFoodHealthIncrease;
                if (currentLowQualityFood < remainingFoodAmount)
                {
                    hungerVital.currentValue += foodEatenHungerBaseAmount * currentLowQualityFood;
                    currentLowQualityFood = 0;
                    crewMember.NoFoodHealthAffector -= noFoodHealthDecrease;

                    // Updates food satisfaction only if crew is not incapacitated and did not eat in a mess hall
                    if (!crewMember.IsCrewMemberIncapacitated && 
                        crewMember.crewRecreationRole?.buildingModule.recreationalModule.recreationBuildingType != RecreationBuildingTypes.MessHall)
                    {
                        crewMember.LowQualityFoodHealthAffector += lowQualityFoodHealthDecrease;
                    }
                }
                else
                {
                    currentLowQualityFood -= remainingFoodAmount;
                    hungerVital.currentValue += foodEatenHungerBaseAmount * remainingFoodAmount;
                    crewMember.NoFoodHealthAffector -= noFoodHealthDecrease;
                    if (!crewMember.IsCrewMemberIncapacitated)
                    {
                        crewMember.LowQualityFoodHealthAffector += lowQualityFoodHealthDecrease;
                    }
                }
            }
            // If the resource storage has enough low quality food.
            else if (currentLowQualityFood >= foodAmountToConsume)
            {
                hungerVital.currentValue += foodEatenHungerBaseAmount * foodAmountToConsume;
                currentLowQualityFood -= foodAmountToConsume;
                crewMember.NoFoodHealthAffector -= noFoodHealthDecrease;
                
                if (crewMember.RequiresHQFood)
                {
                    if (!crewMember.IsCrewMemberIncapacitated)
                    {
                        crewMember.LowQualityFoodHealthAffector += lowQualityFoodHealthDecrease;
                    }
                }
            }
            // If the resource storage has an inadequate amount of low quality food.
            else if (currentLowQualityFood > 0)
            {
                hungerVital.currentValue += foodEatenHungerBaseAmount * currentLowQualityFood;
                currentLowQualityFood = 0;
                crewMember.NoFoodHealthAffector -= noFoodHealthDecrease;
                
                if (crewMember.RequiresHQFood)
                {
                    if (!crewMember.IsCrewMemberIncapacitated)
                    {
                        crewMember.LowQualityFoodHealthAffector += lowQualityFoodHealthDecrease;
                    }
                }
            }
            // If there is no low quality food left, crew who don't require high quality food eat high quality food instead.
            else if (!crewMember.RequiresHQFood && currentHighQualityFood > 0)
            {
                if (currentHighQualityFood >= foodAmountToConsume)
                {
                    hungerVital.currentValue += foodEatenHungerBaseAmount * foodAmountToConsume;
                    currentHighQualityFood -= foodAmountToConsume;
                }
                else
                {
                    hungerVital.currentValue += foodEatenHungerBaseAmount * currentHighQualityFood;
                    currentHighQualityFood = 0;
                }
                crewMember.NoFoodHealthAffector -= noFoodHealthDecrease;
            }

            // Crew who do not need high-quality food have their low-quality penalty reduced each
            // time their request is processed, whichever branch ran, even when no food was left.
            if (!crewMember.RequiresHQFood)
            {
                crewMember.LowQualityFoodHealthAffector -= lowQualityFoodHealthIncrease;
            }
        }

        SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.HighQualityFood] = currentHighQualityFood;
        SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood] = currentLowQualityFood;

        SceneReferenceController.SR.resourceController.highQualityFoodEventHandler?.Invoke(this, (int)SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.HighQualityFood]);
        SceneReferenceController.SR.resourceController.lowQualityFoodEventHandler?.Invoke(this, (int)SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood]);
    }

    /// <summary>
    /// If the crew member was starved, accumulate the death by deducting their death vital.
    /// This vital will fall to 0 and the people will die.
    /// </summary>
    /// <param name="starvingCrew">A list of all starving crew members.</param>
    public void StarvingCrewTakeDamage(List<Crew> starvingCrew)
    {
        for (int i = 0; i < starvingCrew.Count; i++)
        {
            // Damage accumulates: each food tick adds noFoodHealthDecrease again while hunger
            // stays at 0, and the next vitals tick subtracts the total from health. Each meal
            // lowers the affector by the same amount.
            starvingCrew[i].NoFoodHealthAffector += noFoodHealthDecrease;
        }
    }

    /// <summary>
    /// Crew are either on the central hub, the xCom ship(explorationsubs), or on space ventures (exploration missions)
    /// count the amount of people on exploration subs
    /// </summary>
    /// <returns>Count of crew off the ship</returns>
    public int GetCrewOnExpedition()
    {
        int countCrew = 0;
        // Counts every entry in each sub's submarineRoles list.
        for (int i = 0; i < SceneReferenceController.SR.explorationManager.explorationSubs.Count; i++)
        {
            for (int j = 0; j < SceneReferenceController.SR.explorationManager.explorationSubs[i].explorationSubmarineModule.submarineRoles.Count; j++)
            {
                countCrew++;
            }
        }

        return countCrew;
    }

    /// <summary>
    /// As Crew Age, when they reach a certain age, they will die
    /// </summary>
    public void CheckCrewLifespan()
    {
        // Lifespan counts down once per call, and death comes when it drops below 0, so a lifespan
        // of 2 dies on the third call. Crew with hasLifespan false never age here. The backwards
        // loop keeps indices valid if KillCrew removes from allCrew.
        bool checkForAchievement = false;
        for (int i = allCrew.Count() - 1; i >= 0; i--)
        {
            if (allCrew[i].hasLifespan)
            {
                allCrew[i].crewLifespan--;
                allCrew[i].crewAge++;

                // Longevity Achievement Check
                if (allCrew[i].crewAge >= 30)
                {
                    checkForAchievement = true;
                }

                if (allCrew[i].crewLifespan < 0)
                {
                    crewDeathManager.KillCrew(allCrew[i], CrewDeathType.Age);
                }
            }
        }

        // Unlock achievement after all crew age calculations have been made to prevent spamming calls to unlock the same achievement.
        if (checkForAchievement)
        {
            AchievementManager.UnlockAchievement(Achievement.Id06_Longevity);
        }
    }

    /// <summary>
    /// Sets the injury health affector of the provided number of crew to a value incapacitating them
    /// </summary>
    /// <param name="numberToInjure">The amount of crew to injure</param>
    public void InjureCrew(int numberToInjure)
    {
        IncapacitateCrew(numberToInjure, CrewHealthAffector.Injury);
    }

    /// <summary>
    /// Sets the sickness health affector of the provided number of crew to a value incapacitating them
    /// </summary>
    /// <param name="numberToInjure">The amount of crew to make sick</param>
    public void MakeCrewSick(int numberToInjure)
    {
        IncapacitateCrew(numberToInjure, CrewHealthAffector.Sickness);
    }

    /// <summary>
    /// Sets the health affector of the provided number of crew to a value incapacitating them
    /// </summary>
    /// <param name="numberToInjure">The amount of crew to Incapacitate</param>
    /// <param name="healthAffector">The type of affect as to why crew is Incapacitated</param>
    void IncapacitateCrew(int numberToInjure, CrewHealthAffector healthAffector)
    {
        // If we're trying to injure more crew than exist, just injure as many as we can
        if (numberToInjure > allCrew.Count)
        {
            numberToInjure = allCrew.Count;
        }

        int i = 0;
        // Takes crew in list order and skips those already incapacitated. If the end of the list
        // is reached first, it logs and stops with fewer crew injured. Zero or negative counts
        // injure nobody.
        while (numberToInjure > 0)
        {
            if (!allCrew[i].IsCrewMemberIncapacitated)
            {
                // Sets the injury affector to 100 minus the threshold, so with max health 100 and
                // no other affectors the crew lands exactly on the threshold. For example,
                // threshold 20 gives an affector of 80 and health 20 on the next vitals tick.
                allCrew[i].SetInjuryHealthAffector(100 - crewIncapacitatedHealthThreshold, healthAffector);
                numberToInjure--;
            }
            i++;
            if (i >= allCrew.Count)
            {
                Debug.LogError("Too many crew incapacitated, could not injure");
                return;
            }
        }
    }

    /// <summary>
    /// When crew are supposed to die, this function kills any that were missed and still remain in the list
    /// </summary>
    public void RemoveAllDeadCrew()
    {
        // Iterates backwards because entries that succeed are removed from this list. An entry
        // that throws stays in the list, since removing it is the last step of the try, and is
        // retried on the next call.
        for (int c = deadCrewToBeRemoved.Count - 1; c >= 0; c--)
        {
            try
            {
                Crew crew = deadCrewToBeRemoved[c];

                if (crew.crewSubmarineRole != null)
                {
                    crew.crewSubmarineRole.RemoveCrewFromRole(false, false);
                    crew.autoAssignmentLocked = true;
                }

                if (crew.currentBuildingModule)
                {
                    if (crew.crewResidentialRole != null)
                    {
                        crew.crewResidentialRole.RemoveCrewFromRole(false, false);
                    }

                    if (crew.crewWorkplaceRole != null)
                    {
                        crew.crewWorkplaceRole.RemoveCrewFromRole(false, false);
                    }

                    if (crew.crewHoldingRole != null)
                    {
                        crew.crewHoldingRole.RemoveCrewFromRole(false, false);
                    }

                    if (crew.crewPatientRole != null)
                    {
                        crew.crewPatientRole.RemoveCrewFromRole(false, false);
                    }

                    if (crew.crewSubmarineRole != null)
                    {
                       crew.crewSubmarineRole.RemoveCrewFromRole(false, false);
                    }
                }

                SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateBuildingCrewInternalScrollView();

                if (crew.crewObject != null)
                {
                    SceneReferenceController.SR.crewManager.crewObjectPoolManager.ReturnCrewObject(crew.crewObject, crew);
                }
                else
                {
                    Debug.LogError("Crew being killed does not have an associated poolable crew object");
                }

                allCrew.Remove(crew);
                deadCrewToBeRemoved.Remove(crew);
            }
            catch (Exception)
            {
            }
        }
        // Checked on every call, so ObjectiveLose is raised on each vitals tick for as long as
        // allCrew stays empty.
        if (allCrew.Count == 0)
        {
            SceneReferenceController.SR.objectiveController.ObjectiveLose();
        }
    }

    /// <summary>
    /// Finds the average of all crew members for their sanity
    /// </summary>
    /// <returns>Average sanity of all crew members</returns>
    public int CalculateAverageCrewSanity()
    {
        float sanityTotal = 0;

        for (int c = 0; c < allCrew.Count; c++)
        {
            allCrew[c].vitalValues.TryGetValue(SANITY, out VitalInstance sanityValue);

            if (sanityValue != null)
            {
                sanityTotal += sanityValue.currentValue;
            }
        }

        sanityTotal = CalculateAverage(sanityTotal);

        return (int)sanityTotal;
    }

    /// <summary>
    /// Finds the average of all crew members for their hunger
    /// </summary>
    /// <returns>Average hunger of all crew members</returns>
    public int CalculateAverageCrewHunger()
    {
        float hungerTotal = 0;

        for (int c = 0; c < allCrew.Count; c++)
        {
            allCrew[c].vitalValues.TryGetValue(HUNGER, out VitalInstance hungerValue);

            if (hungerValue != null)
            {
                hungerTotal += hungerValue.currentValue;
            }
        }

        hungerTotal = CalculateAverage(hungerTotal);

        return (int)hungerTotal;
    }

    /// <summary>
    /// Finds the average of all crew members for their oxygen
    /// </summary>
    /// <returns>Average oxygen of all crew members</returns>
    public int CalculateAverageCrewOxygen()
    {
        float oxygenTotal = 0;

        for (int c = 0; c < allCrew.Count; c++)
        {
            allCrew[c].vitalValues.TryGetValue(OXYGEN, out VitalInstance oxygenValue);

            if (oxygenValue != null)
            {
                oxygenTotal += oxygenValue.currentValue;
            }
        }

        oxygenTotal = CalculateAverage(oxygenTotal);

        return (int)oxygenTotal;
    }

    /// <summary>
    /// Calculates the average of a total amount of a vital, returns 0 if there is nothing to divide with to stop divide by zero errors.
    /// </summary>
    /// <param name="total">The total amount of a vital type from adding them up beforehand by the caller.</param>
    /// <returns>The vital value as an int.</returns>
    public int CalculateAverage(float total)
    {
        // With zero crew this returns 0 instead of dividing by zero. The result is truncated; for
        // example, a total of 250 over 3 crew gives 83.
        if (allCrew.Count <= 0)
        {
            return 0;
        }
        return (int)(total / allCrew.Count);
    }

    /// <summary>
    /// Gets all crew members that have a crewWorkplaceRole
    /// </summary>
    /// <returns>All crew members that work at a building</returns>
    public int GetEmployedCrewAmount()
    {
        // The list is cleared and then replaced with a new instance, so code holding the old
        // reference sees an empty list rather than the updated one.
        allEmployedCrew.Clear();
        allEmployedCrew = allCrew.Where(x => x.crewWorkplaceRole != null).ToList();
        return allEmployedCrew.Count;
    }
    
    /// <summary>
    /// Gets all crew members that do not have a crewWorkplaceRole
    /// </summary>
    /// <returns>All unemployed crew and not incapacitated</returns>
    public int GetUnemployedCrewAmount()
    {
        // Unlike allUnemployedCrew, this counts every crew member without a workplace role and
        // leaves out incapacitated ones.
        int unemployedCount = 0;
        for (int c = 0; c < allCrew.Count; c++)
        {
            if (allCrew[c].crewWorkplaceRole == null && !allCrew[c].IsCrewMemberIncapacitated)
            {
                unemployedCount++;
            }
        }
        return unemployedCount;
    }

    /// <summary>
    /// Gets all crew members that are injured (excludes sick crew)
    /// </summary>
    /// <returns>All incapacitated injured crew</returns>
    public int GetInjuredCrewAmount()
    {
        List<Crew> injuredCrew = allCrew.Where(x => x.IsCrewMemberIncapacitated && x.CurrentInjuryType == CrewHealthAffector.Injury).ToList();
        return injuredCrew.Count;
    }
    
    /// <summary>
    /// Gets all crew members that are sick (excludes injured crew)
    /// </summary>
    /// <returns>All incapacitated sick crew</returns>
    public int GetSickCrewAmount()
    {
        List<Crew> sickCrew = allCrew.Where(x => x.IsCrewMemberIncapacitated && x.CurrentInjuryType == CrewHealthAffector.Sickness).ToList();
        return sickCrew.Count;
    }

    /// <summary>
    /// Gets all crew members that are malnourished
    /// </summary>
    /// <returns>All crew affected by LowQualityFoodHealthAffector</returns>
    public int GetMalnourishedCrewAmount()
    {
        // Each crew member is compared with their own maximum.
        List<Crew> malnourishedCrew = allCrew.Where(x => x.LowQualityFoodHealthAffector >= x.lowQualityFoodHealthAffectorMax).ToList();
        return malnourishedCrew.Count;
    }

    /// <summary>
    /// Computes all the living crew that are housed and have access to functional building modules
    /// </summary>
    public void CheckCrewLivingQuartersIsFullyFunctional()
    {
        // For each crew check the relevant aspects
        int functional = 0;
        foreach (var crew in allCrew)
        {
            if (crew.crewResidentialRole != null && crew.crewResidentialRole.buildingModule.FullyFunctional)
            {
                functional += 1;
            }
        }

        HousedCrewEventHandler?.Invoke(this, functional);
    }

    /// <summary>
    /// Computes all the living crew that are not housed and have access to functional building modules
    /// This is important for satisfaction, if they're not housed and fulfilled by a certain functionality then these crew are not able to achieve full satisfaction
    /// </summary>
    public void CheckCrewRecreationBuildingIsFullyFunctional()
    {
        var nonHoused = allCrew.Where(x => x.crewRecreationRole != null).ToList().Where(x => x.crewRecreationRole.buildingModule.FullyFunctional).ToList();

        RecreationalCrewEventHandler?.Invoke(this, nonHoused.Count);
    }

    /// <summary>
    /// Gives the percentage of total crew that have access to recreation buildings
    /// This is important for satisfaction, if they don't have access to recreation buildings then these crew are not able to achieve full satisfaction
    /// </summary>
    public int GetPercentageRecreationCrew()
    {
        if (allCrew.Count == 0)
        {
            return 0;
        }
        var assigned = allCrew.Where(x => x.crewRecreationRole != null).ToList().Count;
        // Truncated: 3 of 8 crew gives 37, not 37.5.
        var ret = (int)(((float)assigned / (float)allCrew.Count) * 100.0f);
        return ret;    
    }

    /// <summary>
    /// Tries to find the selected number of the least important crew
    /// Prioritises the crew who are not assigned to a workplace building, these crew are the easiest to deactivate
    /// For crew that are assigned to whatever building, picks them when there is no other option
    /// </summary>
    /// <param name="amount">The number of crew to find</param>
    /// <returns>A list of crew members</returns>
    public List<Crew> FindLeastImportantCrew(int amount)
    {
        // The list we'll gradually fill with results
        List<Crew> filteredCrew = new List<Crew>();

        // First, find all unassigned crew and shove these in the list
        for (int c = 0; c < allCrew.Count; c++)
        {
            // The first two passes pick disjoint sets: crew with no workplace, then crew whose
            // workplace is not a steam or oxygen generator. Only the last pass needs the Contains
            // check. Returns every crew member when fewer exist than requested, and an empty list
            // for zero or negative amounts.
            if (filteredCrew.Count < amount)
            {
                if (allCrew[c].workplaceBuildingModule == null)
                {
                    filteredCrew.Add(allCrew[c]);
                }
            }
        }

        // If our list is full, we've found enough crew and return early
        if (filteredCrew.Count == amount)
        {
            return filteredCrew;
        }

        // Next, find all assigned crew except the ones working at steam or oxygen generators as those are important
        for (int c = 0; c < allCrew.Count; c++)
        {
            if (filteredCrew.Count < amount)
            {
                if (allCrew[c].workplaceBuildingModule != null &&
                    allCrew[c].workplaceBuildingModule.buildingType != BuildingTypesEnum.SteamGenerator &&
                    allCrew[c].workplaceBuildingModule.buildingType != BuildingTypesEnum.OxygenGenerator)
                {
                    filteredCrew.Add(allCrew[c]);
                }
            }
        }

        // If our list is full, we've found enough crew and return early
        if (filteredCrew.Count == amount)
        {
            return filteredCrew;
        }

        // Finally, we just find whatever crew we can going sequentially throughout the entire list
        for (int c = 0; c < allCrew.Count; c++)
        {
            if (filteredCrew.Count < amount && !filteredCrew.Contains(allCrew[c]))
            {
                filteredCrew.Add(allCrew[c]);
            }
        }

        // Returns a ordered list of crew members
        return filteredCrew;
    }


    public object SaveData()
    {
        List<Crew.SavableEntityData> crewData = new List<Crew.SavableEntityData>();

        // Living crew
        for (int c = 0; c < allCrew.Count; c++)
        {
            crewData.Add((Crew.SavableEntityData)allCrew[c].SaveData());
        }

        // Dead crew
        List<Crew.SavableEntityData> deadCrewData = new List<Crew.SavableEntityData>();
        for (int c = 0; c < allDeadCrew.Count; c++)
        {
            deadCrewData.Add((Crew.SavableEntityData)allDeadCrew[c].SaveData());
        }

        // Unemployed Crew
        List<string> unemployedCrewUIDs = new List<string>();
        // Unemployed crew are saved as UIDs and matched against allCrew on load, so living crew
        // must be loaded before this list is resolved.
        for (int c = 0; c < allUnemployedCrew.Count; c++)
        {
            unemployedCrewUIDs.Add(allUnemployedCrew[c].crewRefUID);
        }
        // hasClonedCrew carries the generalist flag.
        return new SaveEntityData()
        {
            totalCrew = totalCrew,
            unemployedCrew = unemployedCrew,
            employedCrew = employedCrew,
            allCrew = crewData,
            allDeadCrew = deadCrewData,
            allUnemployedCrewUID = unemployedCrewUIDs,
            hasClonedCrew = hasClonedGeneralist,
            hasCloneSpecialist = hasCloneSpecialist,
            hasCloneBasic = hasClonedBasic,
            testInt1 = testSave1NullableProp,
            testInt2 = testSave2NonNullableProp
        };
    }

    public void LoadData(object loadData)
    {
        SaveEntityData SaveData = (SaveEntityData)loadData;

        // Loading appends to the existing lists without clearing them, so it expects a fresh
        // manager.
        totalCrew = SaveData.totalCrew;
        unemployedCrew = SaveData.unemployedCrew;
        employedCrew = SaveData.employedCrew;

        // added in version 2
        this.testSave1NullableProp = SaveData.testInt1 ?? 666; // Null coalescing
        this.testSave2NonNullableProp = SaveData.testInt2;

        hasClonedGeneralist = SaveData.hasClonedCrew;
        // Saves that lack these fields load them as false.
        this.hasCloneSpecialist = SaveData.hasCloneSpecialist ?? false; // Null coalescing
        hasClonedBasic = SaveData.hasCloneBasic ?? false; // Null coalescing

        // A crew entry that fails to load is skipped silently, and any unemployed UID pointing at
        // it is logged and skipped below. Dead crew are loaded without a catch.
        for (int i = 0; i < SaveData.allCrew.Count; i++)
        {
            try
            {
                Crew crewMember = new Crew();
                crewMember.LoadData(SaveData.allCrew[i]);
                allCrew.Add(crewMember);
            }
            catch (Exception)
            {

            }
        }

        for (int i = 0; i < SaveData.allDeadCrew.Count; i++)
        {
            Crew crewMember = new Crew();
            crewMember.LoadDeadCrewData(SaveData.allDeadCrew[i]);
            allDeadCrew.Add(crewMember);
        }

        for (int i = 0; i < SaveData.allUnemployedCrewUID.Count; i++)
        {
            Crew crewMember = allCrew.Where(x => x.crewRefUID == SaveData.allUnemployedCrewUID[i]).FirstOrDefault();
            if (crewMember == null)
            {
                Debug.LogError("Null Crew Object in allUnemployedCrew");
                continue;
            }
            allUnemployedCrew.Add(crewMember);
        }

    }

    [Serializable]
    public struct SaveEntityData : IDeserializable
    {
        public int totalCrew;
        public int unemployedCrew;
        public int employedCrew;
        public bool isAutoAssignCrew;
        public int highestCrewId;
        public List<Crew.SavableEntityData> allCrew;
        public List<Crew.SavableEntityData> allDeadCrew;
        public List<string> allUnemployedCrewUID;
        public bool hasClonedCrew;
        public bool? hasCloneSpecialist;
        public bool? hasCloneBasic;
        /// <summary>
        /// OptionalField lets data saved before version 2 deserialise without this field.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        public int? testInt1;
        [OptionalField(VersionAdded = 2)]
        public int testInt2;

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            testInt2 = -777;
        }

        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
        }
    }
    public interface IDeserializable
    {
        [OnDeserialized]
        void OnDeserialized(StreamingContext context);

        [OnDeserializing]
        void OnDeserializing(StreamingContext context);
    }

    public struct SaveEntityDataVersion
    {
        public int versionID;
    }

    /// <summary>
    /// Lists for first name(s) and last name(s)
    /// </summary>
    void PopulateCrewNames()
    {
        // Cleared first so that calling this again replaces the names instead of duplicating them.
        allFirstName.Clear();
        allLastName.Clear();

        // First names
        LuaTable possibleCrewFirstNames = (LuaTable)LuaController.lua.state["possibleCrewFirstNames"];
        // The fallback guarantees both lists are non-empty, which GenerateNewCrew relies on when
        // it picks a random name.
        if (possibleCrewFirstNames == null || possibleCrewFirstNames.IsEmpty)
        {
            Debug.LogWarning("Lua table possibleCrewFirstNames is not defined when it should contain some names. Defaulting to a basic set of names.");
            string[] basicFirstNames = { "Arlo", "Brenna", "Cassius", "Delphine", "Emrys", "Fenna", "Gideon", "Halcy", "Isolde", "Jorvin", "Kestra", "Lumen", "Marisol", "Nerio", "Odalys", "Pellam", "Quilla", "Rowan", "Sable", "Tamsin", "Ulric", "Vesper", "Wren", "Xander", "Yara", "Zephyr", "Anselm", "Briony", "Corvin", "Dagny", "Elowen", "Faro", "Greer", "Hollis", "Ivo", "Juniper", "Kaspar", "Liora", "Mireth", "Nollan", "Orla", "Perrin", "Quenby", "Rhosyn", "Soren", "Talwyn",
            "Jennifer", "David", "Kimberly", "Michelle", "John", "Brian", "Robert", "Patricia", "Jason", "Mark", "Angela", "William", "Sarah", "Emily", "Jessica", "Thomas", "Richard", "Elizabeth", "Laura", "Amanda", "Olivia", "Hannah", "Benjamin", "Natalie", "Andrew", "Rebecca", "Samuel", "Victoria", "Timothy" };
            allFirstName.AddRange(basicFirstNames);
        }
        else
        {
            // Lua arrays are 1-based, so indices run from 1 to length inclusive. Every entry must
            // be a string, or the cast throws.
            for (int i = 1; i <= possibleCrewFirstNames.length(); i++)
            {
                allFirstName.Add((string)possibleCrewFirstNames[i]);
            }
        }

        // Last Names
        LuaTable possibleCrewLastNames = (LuaTable)LuaController.lua.state["possibleCrewLastNames"];
        if (possibleCrewLastNames == null || possibleCrewLastNames.IsEmpty)
        {
            Debug.LogWarning("Lua table possibleCrewLastNames is not defined when it should contain some names. Defaulting to a basic set of names.");
            string[] basicLastNames = { "Ashgrove", "Brindlemoor", "Calloway", "Dunmere", "Everhart", "Fallowby", "Glenhaven", "Harrowgate", "Ironwell", "Kestrelton", "Larkspur", "Marlowick", "Northcott", "Oakenshaw", "Pembridge", "Quarrington", "Ravensdale", "Silverlake", "Thornbury", "Underhill", "Vantreth", "Westmarch", "Yarrowby", "Zellmore", "Ambersley", "Blackmere", "Coldridge",
            "Campbell", "Cook", "Abbott", "Anderson", "Martin", "Williams", "Thompson", "Mitchell", "Parker", "Nelson", "Simmons", "Harrison", "Collins", "Reynolds", "Peterson", "Turner", "Morgan", "Sullivan", "Johnson", "Davis", "Clark", "Wright", "Baker", "Hall", "Adams", "Walker", "White", "Miller", "Harris", "Garcia", "Lewis", "Hill", "Scott", "King", "Green", "Carter", "Edwards", "Gray", "Martinez", "Perez", "Ward", "Ross", "Moore", "Foster", "Rivera" };
            allLastName.AddRange(basicLastNames);

        }
        else
        {
            for (int i = 1; i <= possibleCrewLastNames.length(); i++)
            {
                allLastName.Add((string)possibleCrewLastNames[i]);
            }
        }
    }
}
