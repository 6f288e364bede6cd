/*
 * Runs random gameplay events against the base's buildings. StartEvent picks a random event asset,
 * queues it, takes the oldest queued event as current and branches on its type: one branch damages
 * a random undamaged tidal generator, and the other damages a steam generator that feeds a light
 * and raises a tentacle object beside that light. A coroutine then polls the light's power, and
 * once the light is powered, timed Invoke calls retract and hide the tentacle. Initialise must run
 * first, because it creates the single tentacle instance that the events reuse.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameplayEventManager : MonoBehaviour, IInitialise
{
    [Header("Main Event List Information")]
    public List<GameplayEvent> allGameplayEvent;
    public GameplayEvent currentGameplayEvent;

    public Queue<GameplayEvent> gameplayEventQueue = new Queue<GameplayEvent>();

    //Event Dependency
    public MenuControllerNotification MenuControllerAlerts;
    public BuildingManager buildingManager;
    public PowerManager powerManager;
    public GameAudioController soundEffectController;
    public MenuController menuController;
    [HideInInspector] public SceneReferenceController sceneReferenceController;

    public GameObject eventObject;

    private BuildingModule buildingModuleToDamage;
    private BuildingModule lightTower;
    /// <summary>
    /// Cached so that the polling loop reuses one wait object instead of allocating a new one each
    /// second.
    /// </summary>
    private WaitForSeconds checkEventDelay = new WaitForSeconds(1f);

    public GameObject tentacleObj;
    public float tentacleYOffset;
    public Animator eventObjectAnimator;
    private int hideTentacleHash = Animator.StringToHash("HideTentacle");

    /// <summary>
    /// The tentacle is instantiated once at the origin and kept hidden; each tentacle event moves
    /// and shows this same instance.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        tentacleYOffset = 0f;
        eventObject = Instantiate(tentacleObj, new Vector3(0f, 0f, 0f), Quaternion.identity);
        eventObjectAnimator = eventObject.GetComponentInChildren<Animator>();
        eventObject.SetActive(false);
    }

    public void StartEvent()
    {
        // Order matters: the random pick is enqueued before the dequeue, so if earlier events were
        // queued through GetGameplayEventEnqueue, the current event is the oldest of those and not
        // the fresh pick.
        SelectGameplayEvent();
        GetGameplayEventInQueue();
        CheckGameplayEvent();
        //Main way of initiating any Gameplay Events
    }

    public void SelectGameplayEvent()
    {
        // Integer Random.Range excludes the upper bound, so 4 events give indices 0 to 3; an empty
        // list gives 0, and the indexing then throws.
        int randomGameplayEvent = UnityEngine.Random.Range(0, allGameplayEvent.Count);
        GameplayEvent gameplaEvent = allGameplayEvent[randomGameplayEvent];
        gameplayEventQueue.Enqueue(gameplaEvent);
    }

    public void GetGameplayEventInQueue()
    {
        currentGameplayEvent = gameplayEventQueue.Dequeue();
    }

    public void GetGameplayEventEnqueue(GameplayEvent gameplayEvent)
    {
        gameplayEventQueue.Enqueue(gameplayEvent);
    }

    public void CheckGameplayEvent()
    {
        if (currentGameplayEvent.gameplayEventType == GameplayEvent.GameplayEventType.DamagedBuilding)
        {           
            DamagePowerGenerator();
        }

        if (currentGameplayEvent.gameplayEventType == GameplayEvent.GameplayEventType.TentacleEvent)
        {      
            DamagePowerGenWithLight();
        }
    }

    /// <summary>
    /// Used for random damage powergen
    /// </summary>
    public void DamagePowerGenerator()
    {
        //Check if building exisits
        if (buildingManager.buildingModules.Count > 0)
        {
            List<BuildingModule> PowerGenBuilding = new List<BuildingModule>();
            // Candidates are tidal generators that are fully built and not already damaged; if
            // there are none, the event ends without effect.
            PowerGenBuilding = buildingManager.buildingModules.Where(x => x.currentBuildingIntegrityState != BuildingModule.BuildingIntegrityState.Damaged && x.buildingType == BuildingTypesEnum.TidalGenerator 
            && x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete).ToList();

            if (PowerGenBuilding.Count == 0)
            {
                return;
            }

            int randBuildingIndex = UnityEngine.Random.Range(0, PowerGenBuilding.Count);
            BuildingModule selectedPowerGenerator = PowerGenBuilding[randBuildingIndex];
            SetBuildingToDamaged(selectedPowerGenerator);
        }

    }

    /// <summary>
    /// The damaged state is set before BuildingDamagedFunctionality runs, so that call already sees
    /// the building as damaged.
    /// </summary>
    public void SetBuildingToDamaged(BuildingModule currentModule)
    {
        currentModule.currentBuildingIntegrityState = BuildingModule.BuildingIntegrityState.Damaged;
        currentModule.BuildingDamagedFunctionality();
    }

    /// <summary>
    /// Used to damage Power Generator With Constant Power Gen
    /// </summary>
    public void DamagePowerGenWithLight()
    {
        List<BuildingModule> PowerGenThatHasLight = new List<BuildingModule>();
        List<BuildingModule> LightsToFind = new List<BuildingModule>();
        BuildingModule centralHubMod = buildingManager.centralHubModule;

        if (buildingManager.buildingModules.Count > 0)
        {
            List<BuildingModule> steamGenerator = new List<BuildingModule>();
            steamGenerator = buildingManager.buildingModules.Where(x => x.currentBuildingIntegrityState != BuildingModule.BuildingIntegrityState.Damaged && x.buildingType == BuildingTypesEnum.SteamGenerator
            && x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete).ToList();

            // Builds two parallel lists with matching indices: a steam generator, and each
            // light-bearing building in range of its power lines. A generator therefore appears
            // once for every light it reaches.
            for (int i = 0; i < steamGenerator.Count; i++)
            {
                for (int j = 0; j < steamGenerator[i].powerGeneratorModule.powerLineModules.Count; j++)
                {
                    for (int k = 0; k < steamGenerator[i].powerGeneratorModule.powerLineModules[j].inRangeBuildingModules.Count; k++)
                    {
                        if (steamGenerator[i].powerGeneratorModule.powerLineModules[j].inRangeBuildingModules[k].lightModule != null)
                        {
                            PowerGenThatHasLight.Add(steamGenerator[i]);
                            LightsToFind.Add(steamGenerator[i].powerGeneratorModule.powerLineModules[j].inRangeBuildingModules[k]);
                        }
                    }
                }

            }

            if (PowerGenThatHasLight.Count == 0)
            {
                return;
            }

            SceneReferenceController.SR.menuController.menuControllerPause.ShowHightlight(1);
            int randBuildingModuleIndex = UnityEngine.Random.Range(0, PowerGenThatHasLight.Count);
            int lightIndex = 0; //For now only 1 power gen has 1 light so the index should just be at 0

            // Takes the first collected pair, so the damaged generator is always the one whose
            // power lines reach that light.
            buildingModuleToDamage = PowerGenThatHasLight[lightIndex];
            lightTower = LightsToFind[lightIndex];

            //Tentacle Spawn Logic
            eventObject.transform.position = lightTower.gameObject.transform.position + new Vector3(0f, -2f, 0f);
            eventObject.transform.LookAt(centralHubMod.transform);

            // The coroutine runs on this manager rather than on the event object, so it runs
            // whether or not the event object is active yet.
            StartCoroutine(CheckEndEvent());

            eventObject.SetActive(true);
            eventObjectAnimator.SetBoolParam(hideTentacleHash, false);
            SetBuildingToDamaged(buildingModuleToDamage);
        }

        
    }

    /// <summary>
    /// Reads the shared lightTower field, so a later tentacle event that overwrites it changes
    /// which light this loop is watching.
    /// </summary>
    public IEnumerator CheckEndEvent()
    {
        // Polls once a second; the event ends only when the light's power rises above zero.
        while (lightTower.CurrentPower <= 0f)
        {
            yield return checkEventDelay;
        }

        // Timeline after power returns: the sound plays at 3 s, the hide animation starts at 4 s,
        // and deactivation follows 4.5 s after that, about 8.5 s in all.
        Invoke("PlayCreatureRetractSFX", 3);
        Invoke("RetractTentacle", 4);
    }

    public void RetractTentacle()
    {
        eventObjectAnimator.SetBoolParam(hideTentacleHash, true);
        Invoke("RemoveTentacle", 4.5f);
    }

    public void RemoveTentacle()
    {
        eventObject.SetActive(false);
    }
}
