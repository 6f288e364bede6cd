/*
 * Runs the advisor tutorial as a state machine that reschedules itself every 0.3 seconds through
 * Invoker. Initialise rebuilds the sections and completion map, fills the step list once, then
 * schedules UpdateState. UpdateState waits for the game intro to end, then picks the first
 * incomplete section whose activation function passes. From there it drives the step objects held
 * in fields: it starts a newly entered step, latches three objective flags, asks the step for its
 * successor, and exits the old step if it changed. Steps share state here, such as those flags,
 * continueToNextStep and listOfObjectiveBuildingModules.
 */
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Advisior tutorial management system, each section of the tutorial is broken down into steps, each step requires
/// the user to complete tasks that are listed as objectives before the step is complete. This is then transformed into the next
/// step in the loop.
/// </summary>
public class AdvisorController : MonoBehaviour, IInitialise
{
    [Header("General References")]
    public BuildingManager buildingManager;
    public InputController inputController;
    public LensController lensController;
    public GameObject concreteExtractorPatchHighlighticon;
    public GameObject sandExtractorPatchHighlighticon;

    [Header("Interface References")]
    public ITutorialExecuteState previousStateInterface;
    public ITutorialExecuteState currentStateInterface;
    /// <summary>
    /// Null while no section is running; UpdateState then searches for the next section to start.
    /// </summary>
    [System.NonSerialized] public TutorialSection currentTutorialSection;

    [Header("Tutorial Sections")]
    public List<TutorialSection> tutorialSections = new List<TutorialSection>();
    /// <summary>
    /// Keyed by section; GenericInitialiser rebuilds it with every value false, and
    /// SkipAdvisorSection or a step finishing its section sets a value true.
    /// </summary>
    public Dictionary<TutorialSectionEnum, bool> tutorialSectionCompletion;

    [Header("Objective complete bools")]
    public bool objective1Complete;
    public bool objective2Complete;
    public bool objective3Complete;
    /// <summary>
    /// Read by the step objects to decide when to hand over to their next step.
    /// </summary>
    public bool continueToNextStep;

    public List<Resource> resourcesToHighlight = new List<Resource>();
    /// <summary>
    /// Shared list that step objectives fill (for example the blast furnace step's objective 1) and
    /// that the Check helpers below scan.
    /// </summary>
    [HideInInspector] public List<BuildingModule> listOfObjectiveBuildingModules;
    [HideInInspector] public List<ControllableUnit> listOfObjectiveControllableUnits;

    [Header("States - References")]
    public List<ITutorialExecuteState> allTutorialStates = new();
    public TutorialWASDMovementStep tutorialWASDMovementStep = new();
    public TutorialRotateCameraStep tutorialRotateCameraStep = new();
    public TutorialPlaceTidalGeneratorStep tutorialPlaceTidalGeneratorStep = new();
    public TutorialConnectTunnelToPowerGeneratorStep tutorialConnectTunnelToPowerGeneratorStep = new();
    public TutorialAssignCrewToPowerGeneratorStep tutorialAssignCrewToPowerGeneratorStep = new();
    public TutorialExplainFuelStep tutorialExplainFuelStep = new();
    public TutorialPlaceOxygenGeneratorStep tutorialPlaceOxygenGeneratorStep = new();
    public TutorialConnectTunnelAndAssignCrewToOxygenGeneratorStep tutorialConnectTunnelAndAssignCrewToOxygenGeneratorStep = new();
    public TutorialPlaceLivingQuartersStep tutorialPlaceLivingQuartersStep = new();
    public TutorialOxygenAndPowerLensStep tutorialOxygenAndPowerLensStep = new();
    public TutorialPlaceFarmStep tutorialPlaceFarmStep = new();
    public TutorialPlaceConcreteExtractorStep tutorialPlaceConcreteExtractorStep = new();
    public WelcomeTutorialEndStep tutorialEndStep = new();
    public TutorialPlaceAndActivateSonarTower tutorialPlaceAndActivateSonarTower = new();
    public TutorialPlaceLightStep tutorialPlaceLightStep = new();
    public TutorialMineSteelStep tutorialMineSteelStep = new();
    public TutorialPlaceVehicleManufacturingAndGatherResourcesStep tutorialPlaceVehicleManufacturingAndGatherResourcesStep = new();
    public TutorialDamagedPowerGeneratorStep tutorialDamagedPowerGeneratorStep = new();
    public ExplorationAndResourceGatheringStep explorationAndResourceGatheringEndStep = new();

    public TutorialTechTreeIntroductionStep tutorialTechTreeIntroductionStep = new();
    public TutorialBuildResearchBuildingStep tutorialBuildResearchBuildingStep = new();
    public TutorialOpenTechTreeStep tutorialOpenTechTreeStep = new();
    public TutorialResearchTaskStep tutorialResearchTaskStep = new();
    public TutorialResearchEndStep tutorialResearchEndStep = new();

    public TutorialPlaceGeneticsBayStep tutorialPlaceGeneticsBayStep = new();
    public TutorialCaptureGeneticSampleStep tutorialCaptureGeneticSampleStep = new();
    public TutorialExtractGeneticSampleStep tutorialExtractGeneticSampleStep = new();
    public TutorialCreateGeneticBatchStep tutorialCreateGeneticBatchStep = new();
    public IntroductionToGeneticsEndStep introductionToGeneticsEndStep = new();

    public WildlifeTutorialClickOffWildLifeStep wildlifeTutorialClickOffWildLifeStep = new();
    public WildlifeTutorialEndStep wildlifeTutorialEndStep = new();

    public TutorialUnknownTranmissionStep tutorialUnknownTranmissionStep = new();
    public TutorialCompleteStep tutorialCompleteStep = new();

    public bool active = true;
    /// <summary>
    /// Set true by TimerFunction five seconds after EndTutorialTimer starts it; cleared by
    /// Initialise and whenever a new section begins.
    /// </summary>
    private bool checkIfTimeReached = false;

    /// <summary>
    /// This has to be called in SceneReferenceController using Initialisers in SceneReferenceController
    /// AdvisiorController initialised before it assigns the list of tutorial sections
    /// </summary>
    public void GenericInitialiser()
    {
        // Starts from an empty list so repeat calls rebuild rather than append.
        tutorialSections.Clear();

        // List order is section priority: UpdateState starts the first incomplete section whose
        // activation function returns true, and these four always return true, so they run in this
        // order.
        tutorialSections.Add(new TutorialSection(TutorialSectionEnum.BaseGameplayIntroduction, "_TutorialSectionWelcomeToBTB", () => true));
        tutorialSections.Add(new TutorialSection(TutorialSectionEnum.ExplorationAndResourceGathering, "_TutorialSectionWelcomeToBTB", () => true));
        tutorialSections.Add(new TutorialSection(TutorialSectionEnum.TechTree, "_TutorialSectionWelcomeToBTB", () => true));
        tutorialSections.Add(new TutorialSection(TutorialSectionEnum.IntroductionToGenetics, "_TutorialSectionWelcomeToBTB", () => true));

        // Replaced on every call, so every section goes back to incomplete.
        tutorialSectionCompletion = new Dictionary<TutorialSectionEnum, bool>();

        for (int i = 0; i < tutorialSections.Count(); i++)
        {
            // Guards against two sections sharing an enum value; the first one registered keeps
            // the single completion entry.
            if (!tutorialSectionCompletion.ContainsKey(tutorialSections[i].section))
            {
                tutorialSectionCompletion[tutorialSections[i].section] = false;
            }
        }
    }

    public void Initialise(bool isLoaded)
    {
        GenericInitialiser();

        // Only fills the step list while it is empty, so a second Initialise does not add each
        // step again.
        if (allTutorialStates.Count == 0)
        {
            PopulateStateList();
        }

        // The first tick runs 0.3 seconds later; after that UpdateState keeps rescheduling itself.
        Invoker.InvokeDelayed(UpdateState, 0.3f);
        checkIfTimeReached = false;
    }

    /// <summary>
    /// This function basically checks the current objectives of the tutorial and then if the foundational framework enumerable
    /// sees the right conditions it will transition the tutorial into the next step. This is used to introduce new mechanics
    /// progressively as the game is running
    /// </summary>
    public void UpdateState()
    {
        // Until the intro is over it only polls once a second, so no section or step starts during
        // the intro.
        if (!SceneReferenceController.SR.gameController.gameIntro.introOver)
        {
            Invoker.InvokeDelayed(UpdateState, 1f);
            return;
        }
        if (currentTutorialSection == null)
        {
            for (int i = 0; i < tutorialSections.Count(); i++)
            {
                // Takes the first section in list order that is incomplete and whose activation
                // function passes; the break below stops after one match. If none matches, the
                // section stays null and the search repeats next tick.
                if (!tutorialSectionCompletion[tutorialSections[i].section] && tutorialSections[i].activationFunc.Invoke())
                {
                    currentTutorialSection = tutorialSections[i];
                    SceneReferenceController.SR.menuController.menuControllerAdvisor.adviserPanel.SetActive(true);
                    // Clearing the previous step makes the entry step differ from it on the next
                    // tick, which triggers its UI reset and TutorialStartState.
                    previousStateInterface = null;
            
                    checkIfTimeReached = false;
            
                    // The section only chooses the entry step; each step then returns its own
                    // successor.
                    switch (currentTutorialSection.section)
                    {
                        case TutorialSectionEnum.BaseGameplayIntroduction:
                            currentStateInterface = tutorialWASDMovementStep;
                            break;
                        case TutorialSectionEnum.ExplorationAndResourceGathering:
                            currentStateInterface = tutorialPlaceAndActivateSonarTower;
                            break;
                        case TutorialSectionEnum.TechTree:
                            currentStateInterface = tutorialTechTreeIntroductionStep;
                            break;
                        case TutorialSectionEnum.IntroductionToGenetics:
                            currentStateInterface = tutorialPlaceGeneticsBayStep;
                            break;
                        case TutorialSectionEnum.Wildlife:
                            currentStateInterface = wildlifeTutorialClickOffWildLifeStep;
                            break;
                    }
                    break;
                }
            }
        }
        else
        {
            // A step that took over on the previous tick is started here, one tick after the old
            // one exited: the advisor UI is reset first, then the step writes its own texts.
            if (currentStateInterface != previousStateInterface)
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ResetAdvisorUIAndVariables();
                currentStateInterface.TutorialStartState(this);
            }

            //Restart tutorial if language is updated
            if (SceneReferenceController.SR.persistantController.advisorLanguageUpdated == true)
            { 
                // Re-runs the start so the step rewrites its texts in the new language; clearing
                // the flag makes this happen once per change.
                currentStateInterface.TutorialStartState(this);
                SceneReferenceController.SR.persistantController.advisorLanguageUpdated = false;       
            }
            
            // Recorded before executing so the check below can tell whether the step handed over
            // to another one.
            previousStateInterface = currentStateInterface;
            // Objectives update before TutorialExecuteStep, so the step sees this tick's flags
            // when deciding whether to move on.
            CheckObjectives();
            currentStateInterface = currentStateInterface.TutorialExecuteStep(this);
            if (currentStateInterface != previousStateInterface)
            {
                // Only the exit runs now; the new step's start waits for the next tick's
                // comparison above.
                previousStateInterface.TutorialExitState(this);
            }
        }

        // Reschedules every 0.3 seconds in both branches; only the intro wait returns early with
        // its own 1-second reschedule.
        Invoker.InvokeDelayed(UpdateState, 0.3f);
    }

    public void SkipAdvisorSection()
    {
        // With no running section there is nothing to mark, so it logs and returns without
        // touching the completion map.
        if (currentTutorialSection == null)
        {
            Debug.LogError($"Trying to cancel current tutorial section when there is no current tutorial section.");
            return;
        }

        tutorialSectionCompletion[currentTutorialSection.section] = true;
        // Clearing the section makes the next UpdateState tick search for the next incomplete
        // section.
        currentTutorialSection = null;
    }

    public void CheckObjectives()
    {
        // Objective 1 runs first each tick, so any list it fills is ready when objectives 2 and 3
        // are checked.
        if (objective1Complete == false)
        {
            objective1Complete = currentStateInterface.TutorialExecuteObjetive1(this);
        }
        if (objective2Complete == false)
        {
            objective2Complete = currentStateInterface.TutorialExecuteObjective2(this);
        }
        if (objective3Complete == false)
        {
            objective3Complete = currentStateInterface.TutorialExecuteObjective3(this);
        }
    }

    public bool CheckAllObjectivesComplete()
    {
        if (objective1Complete && objective2Complete && objective3Complete)
        {
            return true;
        }
        return false;
    }

    public List<BuildingModule> GetBuildingModuleList(BuildingTypesEnum buildingTypes)
    {
       // Returns a new list of every module of the given building type, empty when none exist.
       return buildingManager.buildingModules.Where(x => x.buildingType == buildingTypes).ToList();
    }

    public List<ControllableUnit> GetListOfObjectiveControllableUnits(SubmarineType droneSubType)
    {
        return SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.submarineType == droneSubType).ToList();
    }

    public bool CheckForSuccesfulTunnelConnection()
    {
        BuildingModule centralHubModule = buildingManager.centralHubModule;

        // True as soon as any listed module has a tunnel while the central hub also has one; an
        // empty list gives false.
        for (int i = 0; i < listOfObjectiveBuildingModules.Count; i++)
        {
            if (listOfObjectiveBuildingModules[i].hasTunnelConnected == true && centralHubModule.hasTunnelConnected == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True if any listed module has at least one workplace crew member; an empty list gives false.
    /// </summary>
    public bool CheckIfCrewAssignedToBuilding()
    {
        for (int i = 0; i < listOfObjectiveBuildingModules.Count; i++)
        {
            if (listOfObjectiveBuildingModules[i].allWorkplaceCrew.Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when any listed module has power above zero; a module at exactly zero does not count,
    /// and an empty list gives false.
    /// </summary>
    public bool CheckIfBuildingsArePowered()
    {
        for (int i = 0; i < listOfObjectiveBuildingModules.Count; i++)
        {
            if (listOfObjectiveBuildingModules[i].CurrentPower > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same any-match rule as the power check, applied to oxygen above zero.
    /// </summary>
    public bool CheckIfBuildingsHaveOxygenSupply()
    {
        for (int i = 0; i < listOfObjectiveBuildingModules.Count; i++)
        {
            if (listOfObjectiveBuildingModules[i].CurrentOxygen > 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckCountOfExtractedGeneticSamples(int count)
    {
        return false;
    }

    #region Tutorial State Controllers
    /// <summary>
    /// Create tutorial step from class name. This is a dirty, although clean for our use case, way to process new states into our existing steps
    /// </summary>
    public void CreateCurrentStateFromClassName(string className)
    {
        try
        {
            // Finds a type by its simple name in the executing assembly; First throws when no type
            // matches, and that exception, like a failed cast or constructor, is caught below.
            Type t = Assembly.GetExecutingAssembly().GetTypes().First(t => t.Name == className);
            // Creates a new instance, so it is not reference-equal to the matching step field that
            // comparisons such as IsPlacingLight use.
            currentStateInterface = (ITutorialExecuteState)(Activator.CreateInstance(t));
        }
        catch (Exception e)
        {
            // On failure currentStateInterface keeps its previous value.
            Debug.LogError($"Failed to create current tutorial step for class '{className}'. Exception: {e.Message}");
        }
    }
    #endregion

    #region Clickable Event Controllers

    public void SetClickableObjectResourceHighlights(ResourceType resourceType, bool active)
    {
        // Only resources of the given type are considered, and of those only lit ones have their
        // highlight changed.
        var resources = SceneReferenceController.SR.resourceManager.resourceList.Where(x => x.resourceType == resourceType).ToList();
        
        for (int i = 0; i < resources.Count; i++)
        {
            if (resources[i].Lit)
            {
                // The lock is set after HoverEnter and cleared before HoverExit, so each hover
                // call runs while the lock is off.
                if (active)
                {
                    resources[i].HoverEnter();
                    resources[i].lockObjectHighlight = active;
                }
                else
                {
                    resources[i].lockObjectHighlight = active;
                    resources[i].HoverExit();
                }
            }
        }
    }
    #endregion

    #region Other Coroutine Timing Functions

    public bool EndTutorialTimer() 
    {
        // Each call starts another five-second coroutine and returns the flag as it stands, so a
        // step polling this every tick sees false until the first coroutine finishes.
        StartCoroutine(TimerFunction());
        return checkIfTimeReached;
    }

    public IEnumerator TimerFunction()
    {
        yield return new WaitForSeconds(5f);

		checkIfTimeReached = true;

		// After setting the flag, stops every coroutine running on this behaviour, including
		// timers started on later ticks.
		StopAllCoroutines();
    }

    #endregion

    public void PopulateStateList()
    {
        // Adds the step field instances themselves, so entries are reference-equal to the fields
        // that UpdateState compares.
        allTutorialStates.Add(tutorialTechTreeIntroductionStep);
        allTutorialStates.Add(tutorialBuildResearchBuildingStep);
        allTutorialStates.Add(tutorialOpenTechTreeStep);
        allTutorialStates.Add(tutorialResearchTaskStep);

        allTutorialStates.Add(tutorialWASDMovementStep);
        allTutorialStates.Add(tutorialRotateCameraStep);
        allTutorialStates.Add(tutorialPlaceTidalGeneratorStep);
        allTutorialStates.Add(tutorialConnectTunnelToPowerGeneratorStep);
        allTutorialStates.Add(tutorialAssignCrewToPowerGeneratorStep);
        allTutorialStates.Add(tutorialPlaceOxygenGeneratorStep);
        allTutorialStates.Add(tutorialConnectTunnelAndAssignCrewToOxygenGeneratorStep);
        allTutorialStates.Add(tutorialPlaceLivingQuartersStep);
        allTutorialStates.Add(tutorialOxygenAndPowerLensStep);
        allTutorialStates.Add(tutorialPlaceAndActivateSonarTower);
        allTutorialStates.Add(tutorialPlaceLightStep);
        allTutorialStates.Add(tutorialPlaceVehicleManufacturingAndGatherResourcesStep);
        allTutorialStates.Add(tutorialDamagedPowerGeneratorStep);

        allTutorialStates.Add(tutorialPlaceGeneticsBayStep);
        allTutorialStates.Add(tutorialCaptureGeneticSampleStep);
        allTutorialStates.Add(tutorialExtractGeneticSampleStep);

        allTutorialStates.Add(tutorialUnknownTranmissionStep);
        allTutorialStates.Add(tutorialEndStep);
    }

    public bool isLightPlacedOnEdgeOfLitArea = false;

    public const float TUTORIAL_LIGHT_PLACEMENT_MIN_DISTANCE = 25f;
    /// <summary>
    /// True only while the light placement step is current and its first objective has not yet
    /// latched.
    /// </summary>
    public bool IsPlacingLight() { return currentStateInterface == tutorialPlaceLightStep && !objective1Complete; }
}
