/*
 * Manages save files under the application's persistent data path. Manual saves and quick saves go
 * to Saves; auto-saves and a game-finished marker go to AutoSave. RefreshSaveFiles and
 * LoadAutoSaveFile rescan those folders into FileInfo arrays sorted newest first.
 * SharedDisplayPreviousSaveFiles turns those arrays into button rows under the scroll view that
 * InitialiseSaveLoadMenu selected. Update counts down an auto-save timer once Initialise has armed
 * it, and saves only when IsAutoSaveAllowed passes. Per-entity state is written to and restored
 * from Game.current by SavableEntity unique id; the LoadObjectData methods expect
 * LoadInstantiatedPrefabs and CacheAllSceneObjects to have filled their lists first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Steamworks;

public class SaveGameController : MonoBehaviour, IInitialise
{
    /// <summary>
    /// InitialiseSaveLoadMenu indexes this array and scrollViewContentParents with the same int, so
    /// their entries must line up one to one; an index past either array's end throws.
    /// </summary>
    [SerializeField]
    private GameObject[] saveGameInventories;
    [SerializeField]
    private GameObject[] scrollViewContentParents;
    public PersistantController persistantController;
    /// <summary>
    /// Set only by InitialiseSaveLoadMenu. While it is unset, SharedDisplayPreviousSaveFiles still
    /// destroys the old rows but spawns none.
    /// </summary>
    private GameObject scrollViewContentParent;
    public enum SaveLoadMenuType
    {
        Save,
        Load
    };
    [SerializeField]
    private GameObject previousSavePrefab;
    [SerializeField]
    private GameObject noPreviousSavesPrefab;
    [SerializeField]
    private List<SavedGameButtonBehaviour> savedGameBehaviours;
    [SerializeField]
    public List<SavableEntity> instantiatedSavableEntities = new List<SavableEntity>();
    [SerializeField]
    public FileInfo[] saveFileInfo;
    [SerializeField]
    public FileInfo[] autoSaveFileInfo;
    [SerializeField]
    public FileInfo gameFinishedInfo;
    private GameObject noPreviousSavesObject;
    [SerializeField]
    private PersistantController mainController;

    [Header("Save/Load")]
    public Text headerText;
    [SerializeField]
    private string saveGameHeaderTextKey;
    [SerializeField]
    private string loadGameHeaderTextKey;

    [Header("Load File Preview")]
    public Image filePreviewImage;
    [SerializeField]
    private string filePreviewNameTextKey;
    public Text filePreviewNameText;
    [SerializeField]
    private string filePreviewSaveVersionTextKey;
    public Text filePreviewSaveVersionText;
    [SerializeField]
    private string filePreviewPlayTimeTextKey;
    public Text filePreviewPlayTimeText;


    [Header("AutoSave")]
    public bool isAutoSave = false;
    /// <summary>
    /// Countdown length in seconds. The default of 600 is ten minutes of unpaused play, counted in
    /// unscaled time.
    /// </summary>
    public float autoSaveTimer = 600f;
    /// <summary>
    /// Caps how many of the newest auto-saves appear in the Load menu; 0 lists none. This limits
    /// only the listing and deletes no file.
    /// </summary>
    public int numberOfAutoSavesAllowed;
    float remainingTimeUntilAutoSave;
    bool autoSaveTimerActive = false;
    const string AUTOSAVENAME = "AutoSave";
    const string QUICKSAVENAME = "QuickSave";
    public RenderTexture renderTextureThumbnail;

    [Header("Latest Save Version")]
    public bool outdatedSaveFilesAllowed = false;
    public int latestSaveVersion = 0;

    [SerializeField]
    private Text saveFileDisplayName;
    [SerializeField]
    private Text saveFileDisplayTimePlayed;
    [SerializeField]
    private Text saveFileDisplaySaveVersion;
    [SerializeField]
    private TMP_Text scenarioSelectedTMP;
    public Image saveFileDisplayPreviewImage;

    public Text saveLoadMenuHeaderText;

    private SavedGameButtonBehaviour currentlySelectedSaveFile;

    private List<SavableEntity> savableEntityCache;

    /// <summary>
    /// Refills the countdown and arms the timer. Until this is called, Update returns before
    /// touching the timer.
    /// </summary>
    public void Initialise(bool isLoaded){

        remainingTimeUntilAutoSave = autoSaveTimer;
        autoSaveTimerActive = true; 
    }

    /// <summary>
    /// Scans both folders on wake so the FileInfo arrays are filled before any menu opens.
    /// </summary>
    public void Awake(){
        RefreshSaveFiles();
    }

    public void Update(){
        if (!isAutoSave)
        {
            return;
        }

        if (!autoSaveTimerActive)
        {
            return;
        }

        // The timer advances only while unpaused, using unscaled time capped at 0.33333 s per
        // frame. A 2 s hitch therefore removes only about a third of a second.
        if(Time.timeScale > 0){
            remainingTimeUntilAutoSave -= Mathf.Min(Time.unscaledDeltaTime, 0.33333f);
        }

        //Auto-save at delta and reset delta timer
        if(remainingTimeUntilAutoSave <= 0 && IsAutoSaveAllowed()){
            AutoSaveGame();            
        }
    }

    /// <summary>
    /// Blocks auto-save when the scene references, menu or ending object are missing, when the
    /// endgame mission has started, while an object is being placed or a path drawn, and while
    /// paused.
    /// </summary>
    public bool IsAutoSaveAllowed(){
        if(!SceneReferenceController.SR) {
            return false;
        }
        if(SceneReferenceController.SR.menuController == null) {
            return false;
        }
        
        if(SceneReferenceController.SR.gameEnding == null){
            return false;
        }

        if (SceneReferenceController.SR.gameEnding.EndgameMissionStarted) {
            return false;
        }

        if (SceneReferenceController.SR.objectPlacement.ObjectToPlaceState == ObjectToPlaceState.ObjectToPlace) {
            return false;
        }

        if (SceneReferenceController.SR.pathController.isDrawingPath) {
            return false;
        }

        if (Time.timeScale == 0) {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Shows only the inventory panel at menuType and points scrollViewContentParent at the
    /// matching content parent. Call this before SharedDisplayPreviousSaveFiles so rows go under
    /// the right scroll view.
    /// </summary>
    public void InitialiseSaveLoadMenu(int menuType)
    {
        for (int i = 0; i < saveGameInventories.Length; i++)
        {
            saveGameInventories[i].SetActive(false);
        }
        saveGameInventories[menuType].SetActive(true);
        scrollViewContentParent = scrollViewContentParents[menuType];
    }

    public void RefreshSaveFiles()
    {
        // Nulls the previous entries before the folder is rescanned into a fresh array.
        if(saveFileInfo != null){
            System.Array.Clear(saveFileInfo, 0, saveFileInfo.Length);
        }
        if (!Directory.Exists(Application.persistentDataPath + @"/Saves"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/Saves");
        }

        DirectoryInfo saveDir = new DirectoryInfo(Application.persistentDataPath + "/Saves/");

        try{
            // Only *.gd files are listed, ordered newest creation time first.
            saveFileInfo = saveDir.GetFiles("*.gd").OrderByDescending(p => p.CreationTime).ToArray();
        }catch(System.InvalidOperationException){
        }

        LoadAutoSaveFile();
    }

    
    /// <summary>
    /// Makes sure both folders exist, then rescans AutoSave for .gd auto-saves and for the newest
    /// .gg marker.
    /// </summary>
    public void LoadAutoSaveFile()
    {
        if (!Directory.Exists(Application.persistentDataPath + @"/Saves"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/Saves");
        }
        if (!Directory.Exists(Application.persistentDataPath + @"/AutoSave"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/AutoSave");
        }
        if(autoSaveFileInfo != null){
            System.Array.Clear(autoSaveFileInfo, 0, autoSaveFileInfo.Length);

        }

        DirectoryInfo saveDir = new DirectoryInfo(Application.persistentDataPath + "/AutoSave");
        
        try{
            autoSaveFileInfo = saveDir.GetFiles("*.gd").OrderByDescending(p => p.CreationTime).ToArray();
        }catch(System.InvalidOperationException){
        }

        try{
            // First() throws InvalidOperationException on an empty sequence, and the catch turns
            // that into a null gameFinishedInfo.
            gameFinishedInfo = saveDir.GetFiles("*.gg").OrderByDescending(p => p.CreationTime).First();
        }catch(System.InvalidOperationException){
            gameFinishedInfo = null;
        }


    }


    // Create a save game and save it to a location
    //Create the gameSave with the information provided 

    public void OnClickConfirmNewSaveFile(string fileName){
        // Empty names are logged and ignored before anything is written.
        if(fileName == "" || fileName == string.Empty){
            Debug.LogError("No file name for save file");
            return; 
        }

        // Routes through the persistent controller's SaveGameController rather than calling this
        // instance directly.
        persistantController.saveGameController.CreateNewSaveGame(fileName, true);
    }

    public void OnClickConfirmOverwriteSaveFile(string oldFilePath, string fileName){
        if(fileName == "" || fileName == string.Empty){
            Debug.LogError("No file name for save file");
            return; 
        }

        // The new save is requested before the old file is deleted, so if creation throws, the old
        // file is kept. An exception from either call is caught and only its stack trace is
        // logged.
        try{
            persistantController.saveGameController.CreateNewSaveGame(fileName, true);
            persistantController.saveGameController.DeleteSave(oldFilePath);
        }catch(System.Exception e){
            Debug.Log(e.StackTrace);
        } 
    }


    /// <summary>
    /// Ensures the Saves and SavesThumbnails folders exist, hands Game.current to SaveLoadGame with
    /// the overwrite flag, then rescans and captures the thumbnail.
    /// </summary>
    public void CreateNewSaveGame(string gameName, bool isOverwritingSaveFile)
    {
        if (!Directory.Exists(Application.persistentDataPath + @"/Saves"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/Saves");
        }
        if (!Directory.Exists(Application.persistentDataPath + @"/SavesThumbnails"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/SavesThumbnails");
        }
        
        SaveLoadGame.CreateNewSaveAsync(gameName, Game.current, Application.persistentDataPath + @"/Saves", isOverwritingSaveFile);
        // Rescans so the FileInfo arrays reflect the folder after the write call.
        RefreshSaveFiles();
        CaptureThumbnail(gameName);

    }

    public void StartAutoSaveDisplayText()
    {
        SceneReferenceController.SR.menuController.menuControllerAlerts.ActivateAutoSaveIcon();
    }

    /// <summary>
    /// Cancels any building or drawing placement before the quick save. QuickSaveGame logs and
    /// shows the save icon again itself.
    /// </summary>
    public void QuickSaveAction(){
        Debug.Log("QuickSaved: " + Time.time);
        StartAutoSaveDisplayText();
        SceneReferenceController.SR.objectPlacement.CancelBuildingPlacement();
        SceneReferenceController.SR.objectPlacement.CancelDrawingPlacement();

        QuickSaveGame();
    }


    public void QuickSaveGame(){
        Debug.Log("QuickSaved: " + Time.time);

        StartAutoSaveDisplayText();

        if (!Directory.Exists(Application.persistentDataPath + @"/Saves"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/Saves");
        }
        // The name uses the long date in the current culture plus a time with underscores, so
        // 14:05:09 becomes "14_05_09"; colons are not allowed in Windows file names.
        string time = System.DateTime.Now.ToLongDateString() + " " + System.DateTime.Now.ToString("HH_mm_ss");
        SaveLoadGame.CreateNewSaveAsync("QUICKSAVE (" + time + ")", Game.current, Application.persistentDataPath + @"/Saves");

    }

    public void AutoSaveGame()
    {
        // The timer is refilled before the save is attempted, so a failed save waits a full
        // interval before the next try.
        remainingTimeUntilAutoSave = autoSaveTimer;

        //Start the DisplaySaveIcon() animation
        StartAutoSaveDisplayText();
        

        if (!Directory.Exists(Application.persistentDataPath + @"/AutoSave"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/AutoSave");
        }

        // A thrown exception is logged and the save icon is hidden again, so the icon does not
        // stay up after a failure.
        try{
            string time = System.DateTime.Now.ToLongDateString() + " " + System.DateTime.Now.ToString("HH_mm_ss");
            SaveLoadGame.CreateNewSaveAsync("AUTOSAVE (" + time + ")", Game.current, Application.persistentDataPath + @"/AutoSave");
        
        }catch(System.Exception e){
            Debug.LogError("Failed to Auto-save game. Stacktrace: " + e.StackTrace);
            //Deactivate the quick save icon if the autosave fails 
            SceneReferenceController.SR.menuController.menuControllerAlerts.DeactivateAutoSaveIcon();
        }



    }

    /// <summary>
    /// Writes a GameFinished file into AutoSave. It is skipped while gameFinishedInfo is set, which
    /// reflects only the last scan done by LoadAutoSaveFile or HasCompletedGame.
    /// </summary>
    public void CreateEndGameFile(){
        if(gameFinishedInfo != null){
            return;
        }

        if (!Directory.Exists(Application.persistentDataPath + @"/AutoSave"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/AutoSave");
        }

        try{
            SaveLoadGame.CreateGameFinishedFile("GameFinished", Application.persistentDataPath + @"/AutoSave", new GameFinishedData{GameFinished = true});
        }catch(System.Exception e){
            Debug.LogError("Failed to Create GameFinished file. Stacktrace: " + e.StackTrace);
        }
    }

    //Called from the button script
    public void LoadGame(string path)
    {
        // LoadPreviousGame is expected to set Game.current; a null Game.current afterwards is
        // treated as a load failure and raises the error panel.
        SaveLoadGame.LoadPreviousGame(path);

        if(Game.current == null){
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.LoadFileError);
            Debug.LogError("ERROR: Couldn't load save file");
            return;
        }

        //Don't allow outdated save files to be loaded
        if(!outdatedSaveFilesAllowed){
            int? saveFileSaveVersion = Game.current.SaveVersion;
            // This compares nullable ints. A null SaveVersion makes the comparison false, so such
            // a file passes. With latestSaveVersion 3, a version-2 file is rejected.
            if(saveFileSaveVersion < latestSaveVersion){
                persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.OutdatedSaveVersion);
                Debug.LogError("ERROR: outdated save file");
                return;
            }
        }

        //Set isLoadedGame to true for MenuGameController
        mainController.isLoadedGame = true;

        //Go to dimension scene to finish loading
        mainController.menuControllerGameStart.ToggleSharedPauseMenu(false);
        // The ScenesEnum value is cast to a scene build index.
        mainController.sceneController.LoadScene((int)ScenesEnum.DimensionScene);
    }

    //Set all buttons to be in their transparent state.
    public void ResetAllButtonHighlights(){
        // Unlocks and clears the highlight on every spawned row, so a newly selected row can be
        // the only highlighted one.
        for(int i = 0; i < savedGameBehaviours.Count; i++){
            savedGameBehaviours[i].sharedButtonBehaviour.DeactivateAndUnlockHighlight();
        }
    }

    /// <summary>
    /// Rescans both folders and destroys the old rows and the placeholder. It then spawns one row
    /// per manual save and, in Load mode only, rows for up to numberOfAutoSavesAllowed of the
    /// newest auto-saves.
    /// </summary>
    public void SharedDisplayPreviousSaveFiles(SaveLoadMenuType saveLoadMenuType)
    {
        RefreshSaveFiles(); //refresh
        if (!Directory.Exists(Application.persistentDataPath + @"/Saves/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/Saves/");
        }
        if (!Directory.Exists(Application.persistentDataPath + @"/AutoSave"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + @"/AutoSave");
        }

        //Destroy everything so that it doesn't duplicate/increase per count
        for(int i = 0; i < savedGameBehaviours.Count; i++){
            Destroy(savedGameBehaviours[i].gameObject);         
        }
        if (noPreviousSavesObject != null){
            Destroy(noPreviousSavesObject);
        }

        savedGameBehaviours.Clear();
        
        // The comparison uses Unity's object-to-bool conversion, so an unassigned or destroyed
        // parent ends the method here.
        if(scrollViewContentParent == false){
            return;
        }
        if (saveFileInfo.Length != 0)
        {
            // Each row is added as the last child, so manual saves are listed newest first.
            for (int i = 0; i < saveFileInfo.Length; i++)
            {
                GameObject spawnedSavedGameButton = Instantiate(previousSavePrefab, new Vector3(0, 0, 0), Quaternion.identity);
                spawnedSavedGameButton.transform.parent = scrollViewContentParent.transform;
                spawnedSavedGameButton.transform.localPosition = scrollViewContentParent.transform.localPosition;
                spawnedSavedGameButton.transform.localScale = new Vector3(1, 1, 1);
                spawnedSavedGameButton.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

                SavedGameButtonBehaviour spawnedSavedGameButtonBehaviour = spawnedSavedGameButton.GetComponent<SavedGameButtonBehaviour>();
                // Inserting at 0 keeps the list in reverse spawn order. The list is used only for
                // highlight resets and destruction; screen order comes from sibling order.
                savedGameBehaviours.Insert(0, spawnedSavedGameButtonBehaviour);
                spawnedSavedGameButtonBehaviour.saveGameController = this;
                spawnedSavedGameButtonBehaviour.saveFileInfo = saveFileInfo[i];
                spawnedSavedGameButtonBehaviour.savedGameNameText.text = spawnedSavedGameButtonBehaviour.saveFileInfo.Name;
            }
        }
        else if (saveFileInfo.Length == 0 && autoSaveFileInfo.Length == 0)
        {
            GameObject spawnedNoPreviousSavesMessage = Instantiate(noPreviousSavesPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            spawnedNoPreviousSavesMessage.transform.parent = scrollViewContentParent.transform;
            spawnedNoPreviousSavesMessage.transform.localPosition = scrollViewContentParent.transform.position;
            spawnedNoPreviousSavesMessage.transform.localRotation = Quaternion.Euler(0, 0, 0);
            spawnedNoPreviousSavesMessage.transform.localScale = new Vector3(0, 0, 0);
            noPreviousSavesObject = spawnedNoPreviousSavesMessage;
        }




        // Auto-saves are offered only for loading, never as overwrite targets.
        if (saveLoadMenuType == SaveLoadMenuType.Load)
        {
            for (int i = 0; i < autoSaveFileInfo.Length; i++)
            {
                if (i >= numberOfAutoSavesAllowed){                    
                    break;
                }

                GameObject spawnedSavedGameButton = Instantiate(previousSavePrefab, new Vector3(0, 0, 0), Quaternion.identity);
                spawnedSavedGameButton.transform.parent = scrollViewContentParent.transform;
                spawnedSavedGameButton.transform.localPosition = scrollViewContentParent.transform.localPosition;
                spawnedSavedGameButton.transform.localScale = new Vector3(1, 1, 1);
                spawnedSavedGameButton.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

                SavedGameButtonBehaviour spawnedSavedGameButtonBehaviour = spawnedSavedGameButton.GetComponent<SavedGameButtonBehaviour>();
                savedGameBehaviours.Insert(0, spawnedSavedGameButtonBehaviour);
                spawnedSavedGameButtonBehaviour.saveGameController = this;
                spawnedSavedGameButtonBehaviour.saveFileInfo = autoSaveFileInfo[i];
                // Index 0 is the newest auto-save, so it is labelled "AUTO-SAVE 1: " followed by
                // its file name.
                spawnedSavedGameButtonBehaviour.savedGameNameText.text = "AUTO-SAVE " + (i + 1).ToString() + ": " + spawnedSavedGameButtonBehaviour.saveFileInfo.Name;
                // Each auto-save row is moved to the top as it is spawned. With three allowed, the
                // order ends up as AUTO-SAVE 3, 2, 1, then the manual saves.
                spawnedSavedGameButtonBehaviour.transform.SetSiblingIndex(0);
            }
        }
    }

    /// <summary>
    /// Rescans AutoSave on every call, so a marker written since the last scan is detected.
    /// </summary>
    public bool HasCompletedGame(){
        LoadAutoSaveFile();
        if(gameFinishedInfo == null){
            return false;
        }
        
        return true;               

    }


    /// <summary>
    /// Reads the whole save file to build a Game for the preview. A null result is handled by
    /// SetSaveFileDisplayInfo, which shows error values.
    /// </summary>
    public void LoadSaveFileInfo(SavedGameButtonBehaviour savedGameBehaviour){
        //Quickly load the file and get the Game object, then pass it to the game object
        Game loadSaveFile = SaveFileDisplayInfo(savedGameBehaviour.saveFileInfo.FullName);

        savedGameBehaviour.SetSaveFileDisplayInfo(loadSaveFile);
    }


    /// <summary>
    /// True opens the Load view and false the Save view. The save button's active state set here is
    /// what CheckMenuItems later reads to redisplay the same view.
    /// </summary>
    public void OnClickDisplayPreviousSaves(bool b)
    {
        SaveLoadMenuType saveLoadMenuType = SaveLoadMenuType.Save;

        if (b) { 
            saveLoadMenuType = SaveLoadMenuType.Load; 
        }
        else
        {
            saveLoadMenuType = SaveLoadMenuType.Save;
        }

        SharedDisplayPreviousSaveFiles(saveLoadMenuType);

        if(saveLoadMenuType == SaveLoadMenuType.Load){
            saveLoadMenuHeaderText.text = "LOAD GAME";

            //Turn off save game button
            persistantController.menuControllerGameStart.saveGameButton.SetActive(false);

        }else if(saveLoadMenuType == SaveLoadMenuType.Save){
            saveLoadMenuHeaderText.text = "SAVE GAME";            

            //Turn on save game button
            persistantController.menuControllerGameStart.saveGameButton.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the preview panel and remembers the selection, which OnClickLoadGame and
    /// OnClickSaveGame act on.
    /// </summary>
    public void StageLoadGame(SavedGameButtonBehaviour savedGameButtonBehaviour){
        LoadSaveFileInfo(savedGameButtonBehaviour);
        currentlySelectedSaveFile = savedGameButtonBehaviour;

        saveFileDisplayName.text = savedGameButtonBehaviour.saveFileDisplayInformation.name;

        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(savedGameButtonBehaviour.saveFileDisplayInformation.playtime);
        // "hh" is the hours component, 0 to 23, so 90061 seconds (one day, 1 h, 1 min, 1 s) shows
        // as "01:01:01".
        saveFileDisplayTimePlayed.text = timeSpan.ToString(@"hh\:mm\:ss");

        // A null version prints as an empty string; a file that failed to load shows -1.
        saveFileDisplaySaveVersion.text = savedGameButtonBehaviour.saveFileDisplayInformation.saveVersion.ToString();
        scenarioSelectedTMP.text = savedGameButtonBehaviour.saveFileDisplayInformation.scenarioSelected;
    }

    public void OnClickLoadGame(){
        if(currentlySelectedSaveFile == null) {
            return;
        }
        persistantController.saveGameController.LoadGame(currentlySelectedSaveFile.saveFileInfo.FullName);
    }

    public void OnClickSaveGame(){
        if(currentlySelectedSaveFile == null) {
            return;
        }
        currentlySelectedSaveFile.OnClickOverwriteSave();
    }


    public Game SaveFileDisplayInfo(string path)
    {
        return (Game)SaveLoadGame.LoadPreviousSaveFile(path);
    }


    /// <summary>
    /// Converts to backslashes because explorer.exe needs them. The "/select," argument opens
    /// Explorer with the Saves folder selected; this works only where explorer.exe exists.
    /// </summary>
    public void ShowInExplorer()
    {
        string path = Application.persistentDataPath + "/Saves/";
        path = path.Replace(@"/", @"\");   // explorer doesn't like front slashes
        System.Diagnostics.Process.Start("explorer.exe", "/select," + path);
    }

    /// <summary>
    /// After deleting, the list is rebuilt in whichever view is currently open.
    /// </summary>
    public void DeleteSave(string gamePath)
    {
        SaveLoadGame.DeleteSave(gamePath);
        CheckMenuItems();
    }

    public void DeleteSaveConfirmation(string filePath){
        DeleteSave(filePath);
    }

    public void LoadSaveFileConfirmation(string filePath){
        LoadGame(filePath); 
    }

    public void DeleteAllSavesConfirmation(){
        persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.DeleteAllSaves);

    }

    public void DeleteAllSaves(){   
    }

    /// <summary>
    /// Uses the save button's active state as the record of the current view: active means Save,
    /// inactive means Load.
    /// </summary>
    public void CheckMenuItems()
    {
        if (persistantController.menuControllerGameStart.saveGameButton.activeSelf)
        {
            OnClickDisplayPreviousSaves(false);
        }
        else
        {
            OnClickDisplayPreviousSaves(true);
        }
    }

    //Saving instantiated prefabs 
    public void SaveInstantiatedPrefabs(){

        // Maps uniqueId to prefabId for each instantiated entity that is ready to save, replacing
        // Game.current.savedPrefabData. If two entities share an id, the last one found wins.
        Dictionary<string, string> savedPrefabData = new Dictionary<string, string>();
        SavableEntity[] savableEntities = FindObjectsOfType<SavableEntity>();

        foreach(SavableEntity savableEntity in savableEntities){
            if(savableEntity.isInstantiated && savableEntity.isReadyToSave){
                savedPrefabData[savableEntity.uniqueId] = savableEntity.prefabId;
            }
        }

        Game.current.savedPrefabData = savedPrefabData;

    }

    public void LoadInstantiatedPrefabs(){

        // Clears the list first, so a second load does not keep entities from the previous one.
        instantiatedSavableEntities.Clear();
        foreach(KeyValuePair<string, string> item in Game.current.savedPrefabData){

            if(Game.current.savedPrefabData.TryGetValue(item.Key, out var savedData)){
                // int.Parse throws on a non-numeric stored id. Negative ids are skipped without
                // spawning anything.
                int savedPrefabID = int.Parse(savedData);

                if(savedPrefabID >= 0){

                   GameObject go = Instantiate(SceneReferenceController.SR.prefabManager.GetPrefab(savedPrefabID), Vector3.zero, Quaternion.identity);

                    // Unity appends "(Clone)" to instantiated copies. These four creatures are
                    // destroyed immediately and get no saved state back.
                    if(go.name == "OarFish(Clone)" || go.name == "AtollaJellyfishOrange(Clone)" || go.name == "AtollaJellyfishPink(Clone)" || go.name == "FangtoothMoray(Clone)"){
                        Destroy(go);
                        continue; 
                    }

                    SavableEntity savableEntity = go.GetComponent<SavableEntity>();
                    // The saved key is assigned so the later lookups in LoadObjectData can find
                    // this entity's state.
                    savableEntity.uniqueID = item.Key;
                    savableEntity.isReadyToSave = true;

                    instantiatedSavableEntities.Add(savableEntity);                
                }

            }
        }
    }

    //Saving game data
    public void SaveGameData(){

        // Game.current must be non-null. Every capture replaces the previous data, and only
        // entities flagged ready to save are written.
        Game.current.savedGameData.Clear();
        SavableEntity[] savableEntities = FindObjectsOfType<SavableEntity>();

        foreach(SavableEntity savableEntity in savableEntities){

            if(savableEntity.isReadyToSave){
                Game.current.savedGameData[savableEntity.uniqueId] = savableEntity.CaptureState();
            }
        }
    }

    public void LoadGameData(){
        // Restores every entity in the scene that has saved state, without removing anything from
        // the cache lists.
        SavableEntity[] savableEntities = FindObjectsOfType<SavableEntity>();

        foreach(SavableEntity savableEntity in savableEntities){            
            if(Game.current.savedGameData.TryGetValue(savableEntity.uniqueId, out var savedData)){
                savableEntity.RestoreState(savedData);
            }
        }
    }

    public void LoadSceanrioSettings(){
        SceneReferenceController.SR.persistantController.scenarioManager.OnLoadConfirmScenarioSettings();
    }


    //Preload savable entity caches since FindObjectOfType is expensive
    public void CacheAllSceneObjects(){
        // A snapshot taken once: entities created after this call are not in it, and
        // RestoreFromCache shrinks it as it restores.
        savableEntityCache = new List<SavableEntity>(0);
        savableEntityCache.AddRange(FindObjectsOfType<SavableEntity>());
    }

    void RestoreFromCache(SavableType savableType){
        // The loop walks backwards so RemoveAt(i) does not skip the next entry. Restored entities
        // are removed, and those without saved data stay cached.
        for(int i = savableEntityCache.Count - 1; i >= 0; i--){
            if(savableEntityCache[i].savableType != savableType){
                continue;
            }

            if (Game.current.savedGameData.TryGetValue(savableEntityCache[i].uniqueId, out var savedData))
            {
                savableEntityCache[i].RestoreState(savedData);
                savableEntityCache.RemoveAt(i);
            }
        }
    }

    //Reload after instantiating prefabs
    public void LoadObjectData(SavableType savableType){
        // These five types are restored from the scene-wide cache, and every other type from the
        // instantiated-prefab list. For example, Terrain reads the cache.
        if(savableType == SavableType.Terrain || savableType == SavableType.Preinstantiated || savableType == SavableType.CrewManager || savableType == SavableType.GeneralManager || savableType == SavableType.EventManager){
            RestoreFromCache(savableType);
        }else{
            for(int i = instantiatedSavableEntities.Count - 1; i >= 0; i--){
                if(instantiatedSavableEntities[i].savableType != savableType){
                    continue;
                }

                if (Game.current.savedGameData.TryGetValue(instantiatedSavableEntities[i].uniqueId, out var savedData))
                {
                    instantiatedSavableEntities[i].RestoreState(savedData);
                    instantiatedSavableEntities.RemoveAt(i);
                }
            }
        }
    }

    //Reload after instantiating prefabs
    public void LoadObjectData(SavableType savableType, System.Action<List<TunnelConnectionPrefab>> callback){
        // Unlike the single-argument overload, this leaves entries in instantiatedSavableEntities.
        // It collects the TunnelConnectionPrefab components of restored entities and passes the
        // list, possibly empty, to the callback once at the end.
        List<TunnelConnectionPrefab> tunnelConnections = new List<TunnelConnectionPrefab>();
        foreach(SavableEntity savableEntity in instantiatedSavableEntities){
            if(savableEntity.savableType != savableType){
                continue;
            }

            if(Game.current.savedGameData.TryGetValue(savableEntity.uniqueId, out var savedData)){
                savableEntity.RestoreState(savedData);
                TunnelConnectionPrefab tunnelConnectionPrefab = savableEntity.GetComponent<TunnelConnectionPrefab>();

                if(tunnelConnectionPrefab != null){
                    tunnelConnections.Add(tunnelConnectionPrefab);
                }
            }
        }

        callback.Invoke(tunnelConnections);
    }

    public void SavableSaveGame(){
        // The prefab map is written before the per-entity state, so both parts come from the same
        // moment.
        SaveInstantiatedPrefabs();
        SaveGameData();
    }

    //Thumbnail stuff
    public void CaptureThumbnail(string gameName){

    }
 
 
 
 
}
