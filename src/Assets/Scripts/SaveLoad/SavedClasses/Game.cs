/*
 * Serializable root of one save. It gathers tutorial, crew, resource, camera, skill tree and mod
 * records, terrain and pathfinding data, play time, the time mode, scenario settings and two
 * string-keyed dictionaries. The static current field exposes the loaded save across scenes. The
 * constructor and ClearAll fill five of the sub-records with empty defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Game
{
    public static Game current;//used to access save file outside of scene

    public int? saveVersion;
    public int? SaveVersion
    {
        // Reading the property while the field is null writes -1 into the field and returns it. A
        // save without a version therefore reads as -1, and the field holds -1 from then on.
        get { return (saveVersion == null) ? saveVersion = -1 : saveVersion; }
        set { saveVersion = value; }
    }

    public TutorialInfo tutorialInfo;
    public List<CrewInfo> crewInfo;
    public ResourceInfo resourceInfo;
    public CameraInfo cameraInfo;
    public SkillTreeHandlerInfo skillTreeHandlerInfo; //Saves skills and the points

    public ModActivationInfo modActivationInfo;

    public float[,,] savedSplatmap;
    public float[,] savedHeights;
    public byte[] savedAstarGraph;

    //Game end and duration info
    public bool gameOver;
    public TimeSpan timeSpan;
    public float scaledPlayTime;
    public float unscaledPlayTime;

    //Game state Info
    public GameTimeState gameTimeState; //whether game is run in realtime or turn based
    public Dictionary<string, string> savedPrefabData = new Dictionary<string, string>();
    public Dictionary<string, object> savedGameData = new Dictionary<string, object>();



    [Header("Scenario")]
    public CustomScenarioSettings scenarioSettings;

    public Game()
    {
        tutorialInfo = new TutorialInfo(TutorialSectionEnum.None, null, "",false, false, false);
        crewInfo = new List<CrewInfo>();
        resourceInfo = new ResourceInfo(null);
        // The default camera parent starts at (200, 200, 200) with zero rotation and the orbit
        // points at the origin.
        cameraInfo = new CameraInfo(new Vector3(200f, 200f, 200f), Vector3.zero, Vector3.zero, Vector3.zero);
        skillTreeHandlerInfo = new SkillTreeHandlerInfo(new List<int>());
    }
    /// <summary>
    /// Resets only the five records the constructor sets. Terrain arrays, the dictionaries, play
    /// times, the game over flag, time mode, mods and scenario settings keep their values.
    /// </summary>
    public void ClearAll()
    {
        tutorialInfo = new TutorialInfo(TutorialSectionEnum.None, null, "",false, false, false);
        crewInfo = new List<CrewInfo>();
        resourceInfo = new ResourceInfo(null);
        cameraInfo = new CameraInfo(new Vector3(200f, 200f, 200f), Vector3.zero, Vector3.zero, Vector3.zero);
        skillTreeHandlerInfo = new SkillTreeHandlerInfo(new List<int>());
    }
    public void SetGameTimeState(GameTimeState newGameTimeState)
    {
        this.gameTimeState = newGameTimeState;
    }
}
