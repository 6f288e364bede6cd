/*
 * Boots a gameplay scene and keeps it running. Awake loads the UI scene additively, finds or
 * creates the persistent controller and cross-wires its subsystems with the scene reference
 * controller. When Game.current already exists, Awake also restores scenario settings and terrain
 * from the save. Once the menu controller arrives through StartAfterAdditiveSceneLoad, the code
 * either creates a fresh Game or rebuilds saved objects in a fixed order by savable type. It then
 * runs InitialiseGame over every manager, passing the shared loadedFromSaveFile flag. Update
 * advances play time and the game phase each frame, and PauseGame decides whether the escape key
 * closes something, pauses or unpauses.
 */
using Pathfinding.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    [Header("General References")]
    [SerializeField] SceneReferenceController sceneReferenceController;

    [SerializeField] GameObject persistantControllerPrefab;

    [SerializeField] ObjectPlacement objectPlacement;

    public GameIntro gameIntro;

    PersistantController persistantController;

    /// <summary>
    /// True from the moment a save starts rebuilding in StartAfterAdditiveSceneLoad until PostIntro
    /// clears it.
    /// </summary>
    public bool loadingSaveFile;
    /// <summary>
    /// Set once in Awake from whether Game.current existed, then handed to every Initialise call so
    /// each system can choose between restoring saved state and fresh setup.
    /// </summary>
    public bool loadedFromSaveFile;

    /// <summary>
    /// False through Awake and start-up; set true only after InitialiseGame has finished in
    /// StartAfterAdditiveSceneLoad.
    /// </summary>
    public bool isGameLoopReady;

    public GameObject startOfGameCanvas;
    public Animator startOfGameCanvasAnimator;

    /// <summary>
    /// One cached hash serves as both the state name passed to Play and the bool parameter cleared
    /// in PostIntro.
    /// </summary>
    int onHash = Animator.StringToHash("On");

    /// <summary>
    /// Holds the time speed captured when pausing; unpausing restores it and uses it to pick the
    /// highlighted speed button.
    /// </summary>
    int timeSpeedBeforePause;

    /// <summary>
    /// Thresholds are in seconds of scaled play time, and Update moves the phase from Intro to
    /// Early to Mid to Late as each one is crossed.
    /// </summary>
    public float earlyGameTimeThreshold = 800;
    public float midGameTimeThresold = 1800;
    public float lateGameTimeThresold = 3800;

    /// <summary>
    /// The persistent controller is wired before the save branch runs, because that branch reaches
    /// the save game controller through the persistent controller.
    /// </summary>
    private void Awake()
    {
        isGameLoopReady = false;

        LoadAdditiveScenes();

        SetUpPersistantController();

        // A non-null Game.current here is treated as a save to load. Terrain object data is
        // restored now, before StartAfterAdditiveSceneLoad rebuilds the remaining savable types.
        if (Game.current == null)
        {
            loadedFromSaveFile = false;
        }
        else
        {
            loadedFromSaveFile = true;

            // Both the new-game and the load paths set up grid spacing before any object or
            // terrain data is produced.
            objectPlacement.SetUpGridSpacing();

            SceneReferenceController.SR.persistantController.saveGameController.LoadSceanrioSettings();

            SceneReferenceController.SR.persistantController.saveGameController.CacheAllSceneObjects();

            SceneReferenceController.SR.persistantController.saveGameController.LoadObjectData(SavableType.Terrain);
        }

        // Runs for as long as this component's coroutines live, logging the unscaled play time
        // every 30 real seconds.
        StartCoroutine(TimeStampDebug());

        Debug.LogError("Application Version : " + Application.version);
    }

    // Typically the Persistent Controller will instantiate after the Game Controller, so the GameController must Assign and set up the Persistent Controller
    void SetUpPersistantController()
    {
        // Any PersistantController already present in the loaded scenes is reused; only when none
        // is found is one instantiated from the prefab at this object's position.
        persistantController = FindObjectOfType<PersistantController>();

        if (persistantController)
        {
            persistantController.gameController = this;
        }
        else
        {
            persistantController = Instantiate(persistantControllerPrefab, transform.position, Quaternion.identity).GetComponent<PersistantController>();

            persistantController.gameController = this;
        }

        // The active scene's build index selects which game UI the start menu controller sets up.
        persistantController.menuControllerGameStart.SetGameUI(SceneManager.GetActiveScene().buildIndex);

        // From here on, the scene reference controller receives the persistent subsystems and
        // several of them get a reference back. Later code, including every Initialise call,
        // reaches these subsystems through the scene reference controller.
        sceneReferenceController.persistantController = persistantController;
        sceneReferenceController.persistentAudioController = persistantController.audioController;
        sceneReferenceController.menuControllerGameStart = persistantController.menuControllerGameStart;
        sceneReferenceController.sceneController = persistantController.sceneController;
        persistantController.menuControllerGameStart.gameController = this;
        persistantController.menuControllerGameStart.menuController = sceneReferenceController.menuController;

        sceneReferenceController.modLoader = persistantController.modLoader;

        sceneReferenceController.timeController = persistantController.timeController;
        persistantController.timeController.sceneReferenceController = sceneReferenceController;

        sceneReferenceController.developerConsoleBehaviour = persistantController.developerConsoleBehaviour;
        persistantController.developerConsoleBehaviour.sceneReferenceController = sceneReferenceController;
    }

    public void LoadAdditiveScenes()
    {
        // Unity completes a LoadScene call on a later frame rather than during this call, so the
        // UI scene's menu controller does not exist yet in Awake. The rest of start-up waits for
        // StartAfterAdditiveSceneLoad.
        SceneManager.LoadScene("UIScene", LoadSceneMode.Additive);
    }

    public void StartAfterAdditiveSceneLoad(MenuController menuController)
    {
        startOfGameCanvas.SetActive(false);

        sceneReferenceController.menuController = menuController;

        // The static save/load helper receives its scene references before any save data is read
        // below.
        SaveLoadGame.sceneReferenceController = sceneReferenceController;

        // Lua scripts from activated mods run before a new Game is created or a save is rebuilt.
        LuaController.LoadActivatedModScripts();

        // Start-up always begins unpaused at time speed 1, with the shared pause menu hidden.
        sceneReferenceController.menuControllerGameStart.gamePaused = false;
        sceneReferenceController.timeController.SetTime(1);
        persistantController.menuControllerGameStart.ToggleSharedPauseMenu(false);

        // New game: a fresh Game is stamped with the latest save version, takes the selected
        // scenario settings and starts in the Intro phase. Its settings are marked not yet
        // activated, so the activation check at the end of this method runs.
        if (Game.current == null)
        {
            Debug.Log("No Load");

            Game.current = new Game();
            Game.current.SaveVersion = SceneReferenceController.SR.persistantController.GetLatestSaveVersion();

            Game.current.scenarioSettings = persistantController.scenarioManager.selectedScenarioSettings;
            Game.current.scenarioSettings.hasBeenActivated = false;
            Game.current.SetGameTimeState(GameTimeState.Intro);

            objectPlacement.SetUpGridSpacing();

            sceneReferenceController.terrainGenerator.Initialise(false);
        }
        else
        {
            Debug.Log("Load From File");

            loadingSaveFile = true;

            // Load path: saved objects are rebuilt here, and crew and event data follow later,
            // once the nav mesh update completes.
            RebuildGameStart();
        }

        InitialiseGame();

        isGameLoopReady = true;

        // This check runs last, after every system is initialised. A new game always passes it
        // because hasBeenActivated was cleared above, while a loaded game passes only if its saved
        // settings are not yet marked activated.
        if (Game.current.scenarioSettings != null && !Game.current.scenarioSettings.hasBeenActivated)
        {
            Game.current.scenarioSettings.ActivateCustomScenario();
        }
    }

    public void ApplyUserSettings()
    {
        sceneReferenceController.persistantController.settingsManager.ApplySettings();
    }

    /// <summary>
    /// Gets called when we initiate/Load a new level.
    /// </summary>
    public void InitialiseGame()
    {
        // Every system gets the same flag, so each one decides for itself whether to restore saved
        // state or set up fresh.
        sceneReferenceController.inputController.Initialise(loadedFromSaveFile);

        sceneReferenceController.gameIntro.Initialise(loadedFromSaveFile);

        sceneReferenceController.biomeController.Initialise(loadedFromSaveFile);

        sceneReferenceController.wheelSelectionController.Initialise(loadedFromSaveFile);

        sceneReferenceController.objectPlacement.Initialise(loadedFromSaveFile);

        sceneReferenceController.techTreeController.Initialise(loadedFromSaveFile);

        sceneReferenceController.dayCycleController.Initialise(loadedFromSaveFile);

        sceneReferenceController.wildlifeManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.criticalCrewController.Initialise(loadedFromSaveFile);

        sceneReferenceController.statusTagController.Initialise(loadedFromSaveFile);

        sceneReferenceController.crewManager.crewAssignmentManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerClickableObject.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerBuilding.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerCloning.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuGenerator.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerConsole.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerPause.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerCrewRelations.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerTechTree.Initialise(loadedFromSaveFile);

        sceneReferenceController.threatManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.powerPriorityManager.Initialise(loadedFromSaveFile);

        //The controllable unit manager has to be loaded before anything else that might need drones for post-load/game start setup.
        sceneReferenceController.controllableUnitManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.areaLightManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.productionManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.gameplayEventManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.cloningManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.buildingManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.oxygenManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.explorationManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.crewRelationsManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.sonarTowerManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.eventTriggerManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.resourceManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.pointOfInterestController.Initialise(loadedFromSaveFile);

        sceneReferenceController.cineMachineManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.recreationManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.oxygenGridManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.powerGridManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.coolingManager.Initialise(loadedFromSaveFile);

        // Terrain start-up runs after the managers above and before culling, starting buildings
        // and camera setup.
        sceneReferenceController.terrainGenerator.InitialiseAfterGameStart();

        sceneReferenceController.terrainCameraCulling.Initialise(loadedFromSaveFile);

        // Starting buildings are generated on both new and loaded games.
        objectPlacement.GenerateStartingBuildings(objectPlacement.startingTerrain);

        sceneReferenceController.clickController.Initialise(loadedFromSaveFile);

        sceneReferenceController.cameraController.Initialise(loadedFromSaveFile);

        sceneReferenceController.crewManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.resourceController.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerHUD.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerToolTip.toolTipManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.buildingRepairManager.Initialise(loadedFromSaveFile);

        sceneReferenceController.menuController.menuControllerMessagingSystem.Initialise(loadedFromSaveFile);

        Game.current.scenarioSettings.Initialise(loadedFromSaveFile);

        sceneReferenceController.persistantController.saveGameController.Initialise(loadedFromSaveFile);

        //This should always be at the end of this sequence so that the units have everything they need to start the frame and not wait in whatever state on the first frame.
        if (!loadedFromSaveFile)
        {
            sceneReferenceController.controllableUnitManager.SpawnStartingDrones();
        }

        // Reparenting moves the main gameplay canvas from the UI scene into this controller's
        // hierarchy.
        sceneReferenceController.menuController.mainGameplayCanvas.transform.parent = transform;

        //Time to attach of the cameras

        for (int i = 0; i < sceneReferenceController.menuController.UICanvasesMainCamera.Length; i++)
        {
            // Canvases are split into two lists. One group renders against the main camera and the
            // other against the intro camera.
            sceneReferenceController.menuController.UICanvasesMainCamera[i].worldCamera = sceneReferenceController.mainCamera;
        }

        for (int i = 0; i < sceneReferenceController.menuController.UICanvasesIntroCamera.Length; i++)
        {
            sceneReferenceController.menuController.UICanvasesIntroCamera[i].worldCamera = sceneReferenceController.introCamera;
        }

        // PostIntro runs here only when the intro is already over.
        if (gameIntro.introOver)
        {
            PostIntro();
        }

        // User settings are applied last, after every system has been initialised.
        ApplyUserSettings();
    }

    public void PostIntro()
    {
        // The adviser panel is switched on first. The branch below then keeps it on with the
        // advisor initialised when introduction objectives are active, or disables the advisor and
        // hides the panel when they are not.
        sceneReferenceController.menuController.menuControllerAdvisor.ToggleAdviserPanel(true);

        // Terrain culling is re-initialised with false whether or not the game came from a save.
        sceneReferenceController.terrainCameraCulling.Initialise(false);

        if (Game.current.scenarioSettings.isIntroductionObjectivesActive)
        {
            sceneReferenceController.menuController.menuControllerAdvisor.ToggleAdviserPanel(true);

            sceneReferenceController.advisorController.Initialise(loadedFromSaveFile);

            sceneReferenceController.menuController.menuControllerTutorial.ToggleTutorialButtonHighLight(true);
        }
        else
        {
            sceneReferenceController.advisorController.gameObject.SetActive(false);

            sceneReferenceController.menuController.menuControllerAdvisor.ToggleAdviserPanel(false);
        }

        sceneReferenceController.menuController.menuControllerHUD.GameStart();

        // Clearing this flag marks the end of the load sequence that StartAfterAdditiveSceneLoad
        // began.
        loadingSaveFile = false;

        startOfGameCanvas.SetActive(true);
        // The banner plays from the "On" state with its "On" bool cleared, and the coroutine hides
        // it after three seconds.
        startOfGameCanvasAnimator.Play(onHash);
        startOfGameCanvasAnimator.SetBoolParam(onHash, false);
        StartCoroutine(TurnOffStartOfGameCanvas());
    }

    IEnumerator TurnOffStartOfGameCanvas()
    {
        // This waits in real time, so a changed Time.timeScale does not stretch or stall the
        // banner.
        yield return new WaitForSecondsRealtime(3f);

        startOfGameCanvas.SetActive(false);
    }

    /// <summary>
    /// This function is called when we are loading a save file and should just start the game, rather than generating lots of things at random.
    /// </summary>
    public void RebuildGameStart()
    {
        // The order matters: prefabs are instantiated, then A* graphs are restored, then data is
        // loaded per savable type. Tunnels load after buildings and submarines, and unit states
        // are restored last, once their owners exist.
        SceneReferenceController.SR.persistantController.saveGameController.LoadInstantiatedPrefabs();

        LoadAStarGraphs();

        SceneReferenceController.SR.persistantController.saveGameController.LoadObjectData(SavableType.Preinstantiated);

        sceneReferenceController.cameraController.SetFromCameraInfo(Game.current.cameraInfo);

        RebuildTutorial();

        SceneReferenceController.SR.persistantController.saveGameController.LoadObjectData(SavableType.Resource);

        SceneReferenceController.SR.persistantController.saveGameController.LoadObjectData(SavableType.Building);

        SceneReferenceController.SR.persistantController.saveGameController.LoadObjectData(SavableType.Submarine);

        // RebuildTunnels is passed as the callback; it receives the loaded tunnel connection
        // prefabs and rebuilds their links.
        SceneReferenceController.SR.persistantController.saveGameController.LoadObjectData(SavableType.Tunnel, RebuildTunnels);

        //We can now restore the state of the units that should be owned by now. Any units who where supposed to be active but aren't yet in their proper spots will still break. Just a reminder to future me.
        SceneReferenceController.SR.controllableUnitManager.OnLoadGameControllableUnitStates();

        // Crew and event manager data are deferred until the nav mesh has been rebuilt, in
        // WaitForNavMeshUpdate.
        StartCoroutine(DelayedCalculateNav());
    }

    public IEnumerator DelayedCalculateNav()
    {
        // The bake waits until the current frame ends, after the saved objects above have been
        // placed.
        yield return new WaitForEndOfFrame();

        sceneReferenceController.objectPlacement.clickController.navMeshSurface.BuildNavMesh();

        // BuildNavMesh bakes synchronously. UpdateNavMesh then returns an AsyncOperation that the
        // next coroutine polls.
        AsyncOperation result = sceneReferenceController.objectPlacement.clickController.navMeshSurface.UpdateNavMesh(sceneReferenceController.pathController.clickController.navMeshSurface.navMeshData);

        StartCoroutine(WaitForNavMeshUpdate(result));
    }

    IEnumerator WaitForNavMeshUpdate(AsyncOperation asyncOperation)
    {
        // Yields one frame at a time until the asynchronous nav mesh update reports done.
        while (!asyncOperation.isDone)
        {
            yield return null;
        }

        // Crew data loads first, then event manager data, then the saved mod activation state.
        SceneReferenceController.SR.persistantController.saveGameController.LoadObjectData(SavableType.CrewManager);

        SceneReferenceController.SR.persistantController.saveGameController.LoadObjectData(SavableType.EventManager);

        ReloadModActivation();
    }

    public void SaveAStarGraphs()
    {
        SerializeSettings settings = new SerializeSettings();
        // Node data is included, so the serialized bytes carry the scanned graph and not only its
        // settings.
        settings.nodes = true;

        Game.current.savedAstarGraph = SceneReferenceController.SR.astarPath.data.SerializeGraphs(settings);
    }

    public void LoadAStarGraphs()
    {
        // Restores the bytes that SaveAStarGraphs stored on the Game.
        SceneReferenceController.SR.astarPath.data.DeserializeGraphs(Game.current.savedAstarGraph);
    }

    public void RebuildTunnels(List<TunnelConnectionPrefab> tunnelConnectionPrefabs)
    {
        for (int i = 0; i < tunnelConnectionPrefabs.Count; i++)
        {
            tunnelConnectionPrefabs[i].RebuildConnections(sceneReferenceController.pathController.buildingVolumeAndTunnelLayerMask);
        }
    }

    public void LoadAStarPath()
    {
        // Disabling and then re-enabling the component runs its OnDisable and OnEnable handlers
        // before the full rescan.
        sceneReferenceController.astarPath.enabled = false;
        sceneReferenceController.astarPath.enabled = true;

        sceneReferenceController.astarPath.Scan();
    }

    public void RebuildTutorial()
    {
        // FirstOrDefault yields null when no section matches the saved one. In that case only the
        // section completion data is restored and the method returns.
        sceneReferenceController.advisorController.currentTutorialSection = sceneReferenceController.advisorController.tutorialSections.FirstOrDefault(ts => ts.section == Game.current.tutorialInfo.currentTutorialSection);

        sceneReferenceController.advisorController.tutorialSectionCompletion = Game.current.tutorialInfo.tutorialSectionCompletion;

        if (sceneReferenceController.advisorController.currentTutorialSection == null)
        {
            return;
        }

        sceneReferenceController.advisorController.objective1Complete = Game.current.tutorialInfo.objective1Complete;
        sceneReferenceController.advisorController.objective2Complete = Game.current.tutorialInfo.objective2Complete;
        sceneReferenceController.advisorController.objective3Complete = Game.current.tutorialInfo.objective3Complete;

        sceneReferenceController.advisorController.PopulateStateList();
        // An empty saved class name is logged and stops the method before any tutorial state is
        // created.
        if (Game.current.tutorialInfo.currentTutorialStepClassName == "")
        {
            Debug.LogError("Game state has tutorial info with currentTutorialStepClassName not set.");
            return;
        }
        sceneReferenceController.advisorController.CreateCurrentStateFromClassName(Game.current.tutorialInfo.currentTutorialStepClassName);
    }

    private void ReloadModActivation()
    {
        // The loader's mod lists are replaced with the saved ones. The loop then stops at the
        // shorter of the two lists: with 5 toggles and 3 saved mods, only the first 3 toggles are
        // updated.
        sceneReferenceController.modLoader.allMods = Game.current.modActivationInfo.mods;
        sceneReferenceController.modLoader.buildingMods = Game.current.modActivationInfo.buildingMods;

        for (int i = 0; i < sceneReferenceController.modLoader.modToggles.Count && i < sceneReferenceController.modLoader.allMods.Count(); i++)
        {
            sceneReferenceController.modLoader.modToggles[i].toggle.isOn = sceneReferenceController.modLoader.allMods[i].active;
        }
    }

    /// <summary>
    /// While a game scene exists, escape does nothing after game over. Otherwise, when unpaused it
    /// first closes a full-screen panel or deselects a clicked object, and only otherwise pauses.
    /// When paused, it backs out of a sub menu or unpauses. In the mod editor it only toggles the
    /// pause menu and flag.
    /// </summary>
    public void PauseGame()
    {
        //Code for the escape key being pressed
        if (SceneReferenceController.SR)
        {
            if (Game.current != null && Game.current.gameOver)
            {
                //There's no pausing on the game over screen. A lot of code got hacked just so the player can quit.
                //Removing this condition from the ESC key entirely is a bad idea however.
                return;
            }

            if (!SceneReferenceController.SR.menuController)
            {
                Debug.LogError("menuController is null when trying to process OnEscape");
            }
            else if (!sceneReferenceController.menuControllerGameStart.gamePaused)
            {
                //If a full screen menu is open
                if (SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.fullScreenPanelOpen)
                {
                    //Close it
                    SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.CloseFullScreenPanels();

                    //Return the HUD
                    SceneReferenceController.SR.menuController.HUDCanvas.SetActive(true);
                    return;
                }
                //Else if we have a panel open for a building that can be paused, don't pause but deselect it
                else if (SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate != null)
                {
                    objectPlacement.clickController.DeselectClickedObject();
                    return;
                }
                //Else if we are building something and have activated the hover panel, close it
                else if (SceneReferenceController.SR.menuController.menuControllerBuilding.hoverPanel.activeInHierarchy)
                {
                    // There is no return here, so hiding the building cost panel also falls
                    // through into pausing.
                    SceneReferenceController.SR.menuController.menuControllerBuilding.HideBuildingCost();
                }

                //Time to pause?
                {
                    sceneReferenceController.menuControllerGameStart.ToggleSharedPauseMenu(true);

                    sceneReferenceController.menuControllerGameStart.gamePaused = true;

                    // The current speed is captured before being set to 0, so unpausing can
                    // restore it.
                    timeSpeedBeforePause = sceneReferenceController.timeController.getCurrentTime();

                    sceneReferenceController.timeController.SetTime(0);

                    SceneReferenceController.SR.menuController.mainGameplayCanvas.SetActive(false);

                    SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.UIEvents.Get());
                }
            }
            else //We are unpausing the game
            {
                //If the user activated the escape key while in a sub menu, go back to the pause menu panel
                if (sceneReferenceController.menuControllerGameStart.secondLevelMenuSharedObject.activeSelf)
                {
                    if (persistantController.settingsManager.GetSettingsModified())
                    {
                        persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.ChangedSettingsConfirmation);
                    }
                    else if (persistantController.settingsManager.GetKeyBindingsModified())
                    {
                        persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.KeyBindingsConfirmation);
                    }
                    else
                    {
                        sceneReferenceController.menuControllerGameStart.CloseSecondaryMenus();
                    }
                }
                else
                {
                    sceneReferenceController.menuControllerGameStart.ToggleSharedPauseMenu(false);

                    sceneReferenceController.menuControllerGameStart.gamePaused = false;

                    sceneReferenceController.timeController.SetTime(timeSpeedBeforePause);

                    SceneReferenceController.SR.menuController.mainGameplayCanvas.SetActive(true);

                    // Maps the restored speed to a button index: 20 gives 3, 2 gives 2, and 0 or
                    // anything negative gives 0.
                    if (timeSpeedBeforePause >= 4) //May need more case statements for any future skip higher than the max three. Currently, it's only for 20x
                    {
                        SceneReferenceController.SR.menuController.menuControllerPause.ShowHightlight(3);
                    }
                    else if (timeSpeedBeforePause <= 0)
                    {
                        SceneReferenceController.SR.menuController.menuControllerPause.ShowHightlight(0);
                    }
                    else
                    {
                        SceneReferenceController.SR.menuController.menuControllerPause.ShowHightlight(timeSpeedBeforePause);
                    }

                    // Gameplay input is restored only on a full unpause; the sub menu path above
                    // keeps the UI action map.
                    SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.PlayerControls);
                }
            }
        }
        else if (ModEditorSceneReferenceController.SR)
        {
            // In the mod editor only the pause menu and the paused flag change; time speed and the
            // input map stay as they are.
            if (!sceneReferenceController.menuControllerGameStart.gamePaused)
            {
                //Not sure how but we are pausing the game

                //Pause the menu
                sceneReferenceController.menuControllerGameStart.ToggleSharedPauseMenu(true);

                //This returns a bool that can be checked externally to share if the game is paused, or the menu stays on the screen.
                sceneReferenceController.menuControllerGameStart.gamePaused = true;
            }
            else //We are unpausing the game
            {
                //Turn off pause menu
                sceneReferenceController.menuControllerGameStart.ToggleSharedPauseMenu(false);

                //This returns a bool that can be checked externally to share if the game is paused, or the menu stays on the screen.
                sceneReferenceController.menuControllerGameStart.gamePaused = false;
            }
        }
    }

    public void TutorialComplete()
    {
        // Clearing the section and state and hiding the adviser panel ends the tutorial.
        sceneReferenceController.advisorController.currentTutorialSection = null;
        sceneReferenceController.advisorController.currentStateInterface = null;
        sceneReferenceController.menuController.menuControllerAdvisor.adviserPanel.SetActive(false);
    }

    public void Update()
    {
        if (Game.current != null)
        {
            // Scaled time follows Time.timeScale and drives the phase changes below. Unscaled time
            // feeds the hh:mm:ss play time.
            Game.current.scaledPlayTime += Time.deltaTime;
            Game.current.unscaledPlayTime += Time.unscaledDeltaTime;

            // The checks run in sequence, so a single frame can advance more than one phase. If
            // scaled time jumps from 700 to 1900 while in Intro, the game becomes Early and then
            // Mid in the same frame.
            if(Game.current.scaledPlayTime > earlyGameTimeThreshold && Game.current.gameTimeState == GameTimeState.Intro)
            {
                Game.current.SetGameTimeState(GameTimeState.Early);
            }

            if (Game.current.scaledPlayTime > midGameTimeThresold && Game.current.gameTimeState == GameTimeState.Early)
            {
                Game.current.SetGameTimeState(GameTimeState.Mid);
            }

            if (Game.current.scaledPlayTime > lateGameTimeThresold && Game.current.gameTimeState == GameTimeState.Mid)
            {
                Game.current.SetGameTimeState(GameTimeState.Late);
            }

            //Time is stored as a unscaled float in seconds, but needs to be stored as a TimeSpan
            //This allows the time that is shown to the user to be represented as hours:mins:seconds
            Game.current.timeSpan = TimeSpan.FromSeconds(Game.current.unscaledPlayTime);

            // The play-time text is updated only in developer mode.
            if (DeveloperMode.DM.isDevMode)
            {
                //The formatted is a TimeSpan can now be used to display the time
                SceneReferenceController.SR.menuControllerGameStart.playTimeText.text = Game.current.timeSpan.ToString(@"hh\:mm\:ss");
            }

            if (Game.current.scenarioSettings != null)
            {
                // The scenario gets a per-frame update whenever settings are present.
                Game.current.scenarioSettings.ScenarioUpdate();
            }
        }

    }

    IEnumerator TimeStampDebug()
    {
        // The loop never ends on its own; it stops only when Unity stops this component's
        // coroutines.
        while (true)
        {
            yield return new WaitForSecondsRealtime(30f);

            Debug.Log("Current Unscaled Time Since Start: " + Game.current.unscaledPlayTime.ToString());
        }
    }
}
