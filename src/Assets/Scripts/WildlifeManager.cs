/*
 * Spawns wildlife, tracks it and runs each animal's state machine, and keeps a per-species fauna
 * record that is saved and loaded. Initialise starts two coroutines. One tries every 1.3 seconds
 * to generate an animal for the biome nearest the camera target and asks the pool manager for its
 * object. The other runs every 3 seconds, rebuilds the list of non-pooled animals and steps each
 * one through start, check-change and exit calls on its current state object. OnTargetReached runs
 * that same step at once when an animal arrives. The shared currentBiome field is overwritten by
 * GenerateNewAnimal and read by SpawnAnimal and SpawnSpecificFish.
 */
using Assets.Scripts.Unity_Utilities.MathsUtility;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
// using Habitat = Biome.BiomeSettings.Habitat;

public class WildlifeManager : MonoBehaviour, IInitialise , ISaveable 
{
    /// <summary>
    /// While true the SpawnAnimal loop keeps running; setting it false ends the loop at its next
    /// while check rather than immediately.
    /// </summary>
    [SerializeField]
    private bool spawningAnimals = true;
    /// <summary>
    /// Same role for the UpdateCurrentState loop, which checks it once per 3-second tick.
    /// </summary>
    [SerializeField]
    private bool updatingAnimalStates = true;
    [SerializeField]
    private int startAmount = 2;
    [SerializeField]
    private int maxActiveWildlife = 10;


    [Header("Wildlife Manager Scriptable Object")]
    public WildlifeSCManager wildlifeSCManager;

    [Header("Sub Managers")]
    public WildlifeNavigationManager wildlifeNavigationManager;
    public WildlifeObjectPoolManager wildlifeObjectPoolManager;

    [Header("General References")]
    public AreaLightManager areaLightManager;
    public ObjectPoolController objectPoolController;
    public Transform instantiatedAnimalsParent;
    [Header("Animal Prefab References")]
    public List<AnimalInstance> allAnimals = new List<AnimalInstance>();
    public List<AnimalInstance> spawnedAnimals;
    public List<ObjectToPool> animalPoolRef;

    [Header("User Interface")]
    public List<Sprite> fishIcons = new List<Sprite>();
    public Sprite unknownIcon;
    public string[] animalRarityLocalisationKeys = {"_BasicBaitKey","_WildlifeAbundantRarityText",
    "_WildlifeCommonRarityText",
    "_WildlifeUncommonRarityText",
    "_WildlifeRareRarityText" };

    [Header("Fauna Database")]
    public AnimalDefinition.FaunaDataEntry[] faunaDatabase;

    [Header("Animal States")]
    public AnimalEnterState animalEnterState = new AnimalEnterState();
    public AnimalWanderState animalWanderState = new AnimalWanderState();
    public AnimalLeaveState animalLeaveState = new AnimalLeaveState();
    public AnimalPooledState animalPooledState = new AnimalPooledState();
    public AnimalHuntedState animalHuntedState = new AnimalHuntedState();
    public AnimalCaughtState animalCaughtState = new AnimalCaughtState();

    /// <summary>
    /// Next instance ID that SetAnimalID hands out; Initialise seeds it from allAnimals.Count so
    /// new IDs follow the animals already in the list.
    /// </summary>
    [Header("Animal Properties")]
    public int highestAnimalID;
    public Biome currentBiome;

    public bool debugDiscoveredValue = true;

    /// <summary>
    /// Cached so each coroutine yield reuses one object; spawn attempts are 1.3 s apart and state
    /// ticks 3 s apart.
    /// </summary>
    WaitForSeconds spawnAnimalsDelay = new WaitForSeconds(1.3f);
    WaitForSeconds updateAnimalStateDelay = new WaitForSeconds(3f);
    /// <summary>
    /// Snapshot rebuilt each state tick from allAnimals minus pooled animals; FixedUpdate reads
    /// whatever the last tick produced.
    /// </summary>
    List<AnimalInstance> activeWildlife = new List<AnimalInstance>();

    /// <summary>
    /// Definitions marked via AddAnimalToBeDiscoveredOnLoad while faunaDatabase was null or empty;
    /// LoadData flags them discovered and captured.
    /// </summary>
    List<AnimalDefinition> animalsToBeSetDiscovered = new List<AnimalDefinition>(0);

    public void Initialise(bool isLoaded)
    {
        // Both coroutines start here, so a second Initialise call would start a second copy of
        // each loop.
        ToggleSpawnAnimalsCoroutines(true);
        ToggleUpdateAnimalsStatesCoroutine(true);

        highestAnimalID = allAnimals.Count;

        if (!isLoaded)
        {
            // A fresh game gets one default entry per definition, in definition order; a loaded
            // game keeps what LoadData set.
            faunaDatabase = new AnimalDefinition.FaunaDataEntry[wildlifeSCManager.animalDefinitions.Count];
            for (int i = 0; i < faunaDatabase.Length; i++)
            {
                faunaDatabase[i] = wildlifeSCManager.animalDefinitions[i].DefaultData();
            }
        }
    }

    public void FixedUpdate()
    {
        for (int i = activeWildlife.Count - 1; i >= 0; i--)
        {
            if (activeWildlife[i].currentStateInterface != animalPooledState && activeWildlife[i].animalDefinition.objectPoolableType == ObjectPoolableType.LowSwiming || activeWildlife[i].animalDefinition.objectPoolableType == ObjectPoolableType.HighSwiming)
            {
                if (activeWildlife[i].clickableObject != null)
                {
                    // Lerps only the y value toward terrainHeight plus heightAboveTerrain, by
                    // 0.001 of the remaining gap per fixed step; a 10-unit gap closes by 0.01 on
                    // the first step, so the height eases in slowly.
                    activeWildlife[i].clickableObject.transform.position = Vector3.Lerp(activeWildlife[i].clickableObject.transform.position, new Vector3(activeWildlife[i].clickableObject.transform.position.x, activeWildlife[i].terrainHeight + activeWildlife[i].heightAboveTerrain, activeWildlife[i].clickableObject.transform.position.z), 1 * 0.001f);

                }
            }
        }
    }

    public void ToggleSpawnAnimalsCoroutines(bool toggle)
    {
        // Passing false only stops the loop at its next check; each call with true starts another
        // coroutine instance.
        spawningAnimals = toggle;
        if (spawningAnimals)
        {
            StartCoroutine(SpawnAnimal());
        }
    }

    public void ToggleUpdateAnimalsStatesCoroutine(bool toggle)
    {
        updatingAnimalStates = toggle;
        if (updatingAnimalStates)
        {
            StartCoroutine(UpdateCurrentState());
        }
    }

    public IEnumerator SpawnAnimal()
    {
        while (spawningAnimals)
        {
            // Each call uses up an animal ID and overwrites currentBiome, even when the biome is
            // full and the animal is then dropped.
            AnimalInstance newSpawnAnimal = GenerateNewAnimal();
            if (newSpawnAnimal == null)
            {
                yield return spawnAnimalsDelay;
                continue;
            }

            // The cap is per biome, read from the biome just chosen by GenerateNewAnimal.
            if (currentBiome.activeAnimalsInBiome.Count < currentBiome.maxActiveAnimals)
            {
                wildlifeObjectPoolManager.GetAnimalObject(newSpawnAnimal);
                allAnimals.Add(newSpawnAnimal);
            }
            yield return spawnAnimalsDelay;
        }
    }

    public void RemoveAllAnimals()
    {
        // Returns every pooled object in animalPoolRef and then clears it and spawnedAnimals;
        // allAnimals and the biome lists are left as they are.
        for (int i = 0; i < animalPoolRef.Count; i++)
        {
            objectPoolController.ReturnObject(animalPoolRef[i], objectPoolController.wildlifeObjectPoolFunctionality);
        }
        spawnedAnimals.Clear();
        animalPoolRef.Clear();
    }

    public IEnumerator UpdateCurrentState()
    {
        // Real elapsed time is measured, not assumed to be 3 s, so frame hitches still count fully
        // against each animal's stateTime.
        float lastStateUpdateTime = Time.time;
        yield return updateAnimalStateDelay;
        while (updatingAnimalStates)
        {
            float elapsedStateTime = Time.time - lastStateUpdateTime;
            lastStateUpdateTime = Time.time;
            // Pooled animals are skipped for the whole tick; once an animal leaves the pooled
            // state it rejoins on the next rebuild.
            activeWildlife = allAnimals.Where(x => x.currentStateInterface != animalPooledState).ToList();
            for (int i = 0; i < activeWildlife.Count; i++)
            {
                if (activeWildlife[i].animalObject == null)
                {
                    // The object must have been pooled, no point in continuing this iteration
                    continue;
                }

                activeWildlife[i].terrainHeight = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(activeWildlife[i].animalObject.transform.position);

                // stateTime counts down by real time between ticks; e.g. with ticks 3.1 s apart, a
                // stateTime of 5 drops to 1.9.
                activeWildlife[i].stateTime -= elapsedStateTime;

                // AnimalStartState runs on the first tick after a state change, because
                // previousStateInterface still holds the state seen on the last tick.
                if (activeWildlife[i].currentStateInterface != activeWildlife[i].previousStateInterface)
                {
                    activeWildlife[i].currentStateInterface.AnimalStartState(this, activeWildlife[i]);
                }

                if (activeWildlife[i].animalObject != null)
                {
                    SetAnimalStateString(activeWildlife[i].animalObject,
                  activeWildlife[i].currentStateInterface.ToString());
                }

                // A missing state falls back to the leave state before the check below, so
                // AnimalCheckChangeState always has a state object to call.
                if (activeWildlife[i].currentStateInterface == null)
                {
                    activeWildlife[i].currentStateInterface = animalLeaveState;
                }

                // Order matters: previous is saved first so that AnimalExitState below runs on the
                // old state only when the check returned a different one.
                activeWildlife[i].previousStateInterface = activeWildlife[i].currentStateInterface;
                activeWildlife[i].currentStateInterface = activeWildlife[i].currentStateInterface.AnimalCheckChangeState(this, activeWildlife[i]);
                activeWildlife[i].currentStateString = activeWildlife[i].currentStateInterface.ToString();

                if (activeWildlife[i].currentStateInterface != activeWildlife[i].previousStateInterface)
                {
                    activeWildlife[i].previousStateInterface.AnimalExitState(this, activeWildlife[i]);
                }
            }
            yield return updateAnimalStateDelay;
        }
   
    }

    public void OnTargetReached(AnimalInstance currentAnimal)
    {
        // Stored so the pool manager can put a reused object back where the animal was last seen.
        currentAnimal.lastViewedPosition = currentAnimal.animalObject.transform.position;


        // Same start, check and exit sequence as one tick of UpdateCurrentState, but run right
        // away instead of waiting for the next tick.
        if (currentAnimal.currentStateInterface != currentAnimal.previousStateInterface)
        {
            currentAnimal.currentStateInterface.AnimalStartState(this, currentAnimal);
        }

        SetAnimalStateString(currentAnimal.animalObject,
        currentAnimal.currentStateInterface.ToString());

        currentAnimal.previousStateInterface = currentAnimal.currentStateInterface;
        currentAnimal.currentStateInterface = currentAnimal.currentStateInterface.AnimalCheckChangeState(this, currentAnimal);

        if (currentAnimal.currentStateInterface != currentAnimal.previousStateInterface)
        {
            currentAnimal.previousStateInterface.AnimalExitState(this, currentAnimal);
        }
    }

    public AnimalInstance GenerateNewAnimal()
    {
        AnimalInstance tempAnimal = new AnimalInstance();
        GetRandomAnimalRarity();
        // Searches within 200 units of the camera orbit target; an index of -1 means no biome was
        // found, and the method returns null.
        int searchBiomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(SceneReferenceController.SR.cameraController.cameraOrbitTarget.transform.position, 200f, null);
        if (searchBiomeIndex != -1 && SceneReferenceController.SR.biomeController.generatedBiomes[searchBiomeIndex] != null)
        {

            currentBiome = SceneReferenceController.SR.biomeController.generatedBiomes[searchBiomeIndex];

            // This is to ignore animal definitions without art assets.
            List<AnimalDefinition> tmpAnimalDefinitions = currentBiome.animalSpecies.Where(x => x.hasArtAsset == true).ToList();
            if (tmpAnimalDefinitions.Count == 0)
                return null;
            int rand = Random.Range(0, tmpAnimalDefinitions.Count);

            tempAnimal = SetAnimalDefinition(tempAnimal, tmpAnimalDefinitions[rand]);

            tempAnimal.currentBiome = currentBiome;

            // The ID is taken only on success, so failed attempts leave highestAnimalID unchanged.
            SetAnimalID(tempAnimal);

            return tempAnimal;
        }
        else
        {
            return null;
        }
    }

    public AnimalInstance SetAnimalDefinition(AnimalInstance animalInstance, AnimalDefinition currentAnimalDefinition)
    {
        animalInstance.animalDefinition = currentAnimalDefinition;
        animalInstance.animalDefinition.animalRarity = currentAnimalDefinition.animalRarity;
        animalInstance.animalDefinition.objectPoolableType = currentAnimalDefinition.objectPoolableType;
        animalInstance.animalDefinition.preferredBiome = currentAnimalDefinition.preferredBiome;
        animalInstance.maxAnimalSpeed = currentAnimalDefinition.maxAnimalSpeed;
        animalInstance.animalDefinition.animalSprite = currentAnimalDefinition.animalSprite;
        animalInstance.animalDefinition.baseCaptureTime = currentAnimalDefinition.baseCaptureTime;

        return animalInstance;
    }

    public Vector3 GetLightLocation(ObjectToPool currentObject)
    {
        return new Vector3(areaLightManager.areaLightBuildingModules[UnityEngine.Random.Range(0, areaLightManager.areaLightBuildingModules.Count)].transform.position.x, currentObject.transform.position.y, areaLightManager.areaLightBuildingModules[0].transform.position.z);
    }

    // Iterative process, this sets the animals based on the number of global animals
    public void SetAnimalID(AnimalInstance currentAnimal)
    {
        // IDs only grow and are never reused; removing animals leaves gaps.
        currentAnimal.animalInstanceID = highestAnimalID;
        highestAnimalID++;
    }

    // Picks a random rarity for an animal.
    public AnimalRarity GetRandomAnimalRarity()
    {
        // The int overload of Range gives 0 to 99. Values 97 to 99 are Rare (3 in 100), 91 to 96
        // are Uncommon (6 in 100), and 0 to 90 are Common (91 in 100).
        float randomRarity = Random.Range(0, 100);
        if (randomRarity > 96f)
        {
            return AnimalRarity.Rare;
        }
        else if (randomRarity > 90f)
        {
            return AnimalRarity.Uncommon;
        }
        else
        {
            return AnimalRarity.Common;
        }
    }

    public void SetAnimalStateString(ObjectToPool objectToPool, string newState)
    {
        objectToPool.animalClickableObject.currentStateString = newState;
    }

    public void RemoveAnimal(AnimalInstance animalToRemove)
    {
        // Removes the animal from both the global list and its biome's active list; List.Remove
        // just returns false when the item is absent.
        allAnimals.Remove(animalToRemove);
        animalToRemove.currentBiome.activeAnimalsInBiome.Remove(animalToRemove);
    }

    public int GetCaptureTime(Habitat.Habitant animal)
    {
        // God mode gives a flat time of 10 whatever the species.
        if (DeveloperMode.DM.godMode)
        {
            return 10;
        }
        int time = animal.AnimalDefinition.baseCaptureTime;
        // Integer division rounds down, so a base time of 15 becomes 7 once the species has any
        // population.
        if (animal.Population > 0)
            time /= 2; //We want animals we can spam fishing to be capturable much faster

        return time;
    }

    public void SpawnSpecificFish(AnimalDefinition animalDefinition)
    {
        AnimalInstance newSpawnAnimal = new AnimalInstance();
        newSpawnAnimal = SetAnimalDefinition(newSpawnAnimal, animalDefinition);

        // Uses the biome last chosen by GenerateNewAnimal, so currentBiome must already have been
        // set by a spawn attempt.
        newSpawnAnimal.currentBiome = currentBiome;
        SetAnimalID(newSpawnAnimal);
        wildlifeObjectPoolManager.GetAnimalObject(newSpawnAnimal);
        allAnimals.Add(newSpawnAnimal);

        // Camera Position offset so it's in player's view
        Vector3 spawnPoint = Vector3.zero;
        // Places the fish 100 units along the camera's forward direction, then sets its height
        // from the terrain sample plus its height above terrain.
        spawnPoint = SceneReferenceController.SR.cameraController.cameraChild.transform.position + (SceneReferenceController.SR.cameraController.cameraChild.transform.forward * 100);
        newSpawnAnimal.terrainHeight = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(spawnPoint);
        spawnPoint = new Vector3(spawnPoint.x, newSpawnAnimal.animalObject.animal.terrainHeight + newSpawnAnimal.animalObject.animal.heightAboveTerrain, spawnPoint.z);
        newSpawnAnimal.animalObject.transform.position = spawnPoint;
        // Starting in the leave state makes the fish head for its pathfinding destination, which
        // the LookAt below faces.
        newSpawnAnimal.currentStateInterface = animalLeaveState;

        // Rotating fish to look at target so it's reasonably pointing the correct way when spawned
        newSpawnAnimal.animalObject.transform.LookAt(newSpawnAnimal.animalObject.animalClickableObject.movingObjectPathfinding.destination);
    }

    /// <summary>
    ///  This overload doesnt take terrain into account but is significantly faster
    /// </summary>
    public Vector3 GetUnlitAnimalTargetPositionInBiome(AnimalInstance currentAnimal)
    {
        Vector3 position = new Vector3(UnityEngine.Random.Range(currentAnimal.currentBiome.bounds.min.x, currentAnimal.currentBiome.bounds.max.x), UnityEngine.Random.Range(0, 0), UnityEngine.Random.Range(currentAnimal.currentBiome.bounds.min.z, currentAnimal.currentBiome.bounds.max.z));
        // Up to 10 samples are tested and the first unlit one is kept; if all are lit, the last
        // sample is returned anyway. The y value is always 0.
        for (int i = 0; i < 10; i++)
        {
            position = new Vector3(UnityEngine.Random.Range(currentAnimal.currentBiome.bounds.min.x, currentAnimal.currentBiome.bounds.max.x), UnityEngine.Random.Range(0, 0), UnityEngine.Random.Range(currentAnimal.currentBiome.bounds.min.z, currentAnimal.currentBiome.bounds.max.z));
            if (!areaLightManager.IsLitPosition(position, false))
                break;
        }
        return position;
    }

    /// <summary>
    /// This overload doesnt take terrain into account but is significantly faster
    /// </summary>
    public Vector3 GetUnlitAnimalTargetPositionInAnnulus(AnimalInstance currentAnimal)
    {
        // Same sampling rule as the biome version, but around the biome position with the
        // arguments 30 and 200.
        Vector3 position = MathUtilities.RandomPointInAnnulus(currentAnimal.currentBiome.Position, 30f, 200f);
        for (int i = 0; i < 10; i++)
        {
            position = MathUtilities.RandomPointInAnnulus(currentAnimal.currentBiome.Position, 30f, 200f);
            if (!areaLightManager.IsLitPosition(position, false))
                break;
        }
        return position;
    }

    /// <summary>
    /// Get general info for Animal (Discovered, Captured etc) from the animalDatabase
    /// </summary>
    public AnimalDefinition.FaunaDataEntry GetFaunaEntry(int animalID)
    {
        // Linear search that returns the first entry with a matching ID.
        for (int i = 0; i < faunaDatabase.Length; i++)
        {
            if (faunaDatabase[i].animalID == animalID)
            {
                return faunaDatabase[i];
            }
        }
        Debug.LogError("Couldn't find database entry for animalID: " + animalID);
        // Return empty datastruct to indicate failure
        return new AnimalDefinition.FaunaDataEntry() { animalID = -1, isDiscovered = false, hasBeenCaptured = false };
    }

    /// <summary>
    /// Modify animal info from the databases
    /// </summary>
    public void SetFaunaEntry(int animalID, AnimalDefinition.FaunaDataEntry? faunaDataEntry)
    {
        // Every entry with the ID is overwritten. With no match, nothing changes; passing null
        // throws, because Value is read on an empty nullable.
        for (int i = 0; i < faunaDatabase.Length; i++)
        {
            if (faunaDatabase[i].animalID == animalID)
            {
                faunaDatabase[i] = faunaDataEntry.Value;
            }
        }
    }
    public object SaveData()
    {
        // The array is stored by reference, so later edits to faunaDatabase also show in the
        // returned object.
        return new SavableEntityData()
        {
            faunaDataEntries = faunaDatabase
        };
    }

    /// <summary>
    /// Copies the faunaDatabase from another save load
    /// </summary>
    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;
        // A changed definition count rebuilds in current definition order: defaults first, then
        // each saved entry matched by animalID. Saved IDs with no definition are dropped.
        if (wildlifeSCManager.animalDefinitions.Count != data.faunaDataEntries.Length)
        {
            faunaDatabase = new AnimalDefinition.FaunaDataEntry[wildlifeSCManager.animalDefinitions.Count];
            for (int i = 0; i < faunaDatabase.Length; i++)
            {
                faunaDatabase[i] = wildlifeSCManager.animalDefinitions[i].DefaultData();
                for (int j = 0; j < data.faunaDataEntries.Length; j++)
                {
                    if (wildlifeSCManager.animalDefinitions[i].animalID == data.faunaDataEntries[j].animalID){
                        faunaDatabase[i] = data.faunaDataEntries[j];
                        break;
                    }
                }
            }
        }
        else
        {
            // With equal counts, the saved array is used as it is, without matching by ID.
            faunaDatabase = data.faunaDataEntries;
        }

        // Applies discoveries deferred while the database was empty; these animals are also marked
        // captured.
        for (int i = 0; i < animalsToBeSetDiscovered.Count; i++)
        {
            animalsToBeSetDiscovered[i].SetDiscovered(true);
            animalsToBeSetDiscovered[i].SetHasBeenCaptured(true);
        }
    }

    /// <summary>
    /// Save wrapper holding only the fauna entries, kept serializable for the save system.
    /// </summary>
    [System.Serializable]
    public struct SavableEntityData
    {
        public AnimalDefinition.FaunaDataEntry[] faunaDataEntries;
    }

    public void AddAnimalToBeDiscoveredOnLoad(AnimalDefinition animalDefinition)
    {
        // Before the database exists, the definition is queued for LoadData; otherwise it is
        // marked discovered at once, but not captured.
        if (faunaDatabase == null)
        {
            animalsToBeSetDiscovered.Add(animalDefinition);
            return;
        }
        if (faunaDatabase.Length == 0)
        {
            animalsToBeSetDiscovered.Add(animalDefinition);
            return;
        }
        animalDefinition.SetDiscovered(true);
    }
}
