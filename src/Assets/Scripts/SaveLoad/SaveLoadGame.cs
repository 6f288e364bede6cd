/*
 * Copies the scene's state into a Game, serializes it to bytes at once and writes them to a free
 * .gd path. The write runs in SaveGameController's end-of-frame coroutine when that controller is
 * active, and happens immediately otherwise. Loading deserializes through SaveSerializationBinder
 * and gives null for a missing or unreadable file. The static sceneReferenceController must be set
 * for the scene capture and the deferred write to happen.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

//Writes and reads the save files (<folder>/<name>.gd) that SaveGameController lists
public static class SaveLoadGame
{
    /// <summary>
    /// When null, nothing from the scene is captured and the file is written at once, with no
    /// refresh of the save list.
    /// </summary>
    public static SceneReferenceController sceneReferenceController;

    //Collects the scene's state into the game, serializes it now and writes the file at the end of the frame
    //(so an overwrite's delete of the old file, which follows this call, happens before the write)
    public static void CreateNewSaveAsync(string name, Game game, string folder, bool isOverwritingSaveFile = false)
    {
        CaptureSceneState(game);

        MemoryStream memoryStream = new MemoryStream();
        new BinaryFormatter().Serialize(memoryStream, game);
        // The bytes are fixed here, so changes made to game before the deferred write don't reach
        // the file.
        byte[] data = memoryStream.ToArray();

        string path = folder + "/" + name + ".gd";
        // With Colony.gd and Colony (1).gd present, the loop ends at Colony (2).gd; an overwrite
        // skips the loop and keeps the plain name.
        for (int i = 1; !isOverwritingSaveFile && File.Exists(path); i++)
        {
            path = folder + "/" + name + " (" + i + ").gd";
        }

        SaveGameController saveGameController = sceneReferenceController != null ? sceneReferenceController.persistantController.saveGameController : null;
        // isActiveAndEnabled gates the coroutine; otherwise the bytes are written straight away
        // and the list is not refreshed.
        if (saveGameController != null && saveGameController.isActiveAndEnabled)
        {
            saveGameController.StartCoroutine(WriteSaveFile(path, data, saveGameController));
        }
        else
        {
            File.WriteAllBytes(path, data);
        }
    }

    static IEnumerator WriteSaveFile(string path, byte[] data, SaveGameController saveGameController)
    {
        yield return new WaitForEndOfFrame();

        File.WriteAllBytes(path, data);
        // Refreshed after the write so that the new file is listed.
        saveGameController.RefreshSaveFiles();
    }

    //What the scene holds outside Game.current: savable entities, A* graphs, camera, tutorial and mods
    static void CaptureSceneState(Game game)
    {
        SceneReferenceController sr = sceneReferenceController;
        if (sr == null)
        {
            return;
        }

        sr.persistantController.saveGameController.SavableSaveGame();
        if (sr.astarPath != null)
        {
            sr.gameController.SaveAStarGraphs();
        }
        if (sr.cameraController != null)
        {
            game.cameraInfo = new CameraInfo();
        }

        AdvisorController advisor = sr.advisorController;
        if (advisor != null)
        {
            // With no current section the section is None, and with no state interface the state
            // name is an empty string.
            game.tutorialInfo = new TutorialInfo(advisor.currentTutorialSection != null ? advisor.currentTutorialSection.section : TutorialSectionEnum.None, advisor.tutorialSectionCompletion,
                advisor.currentStateInterface != null ? advisor.currentStateInterface.GetType().Name : "", advisor.objective1Complete, advisor.objective2Complete, advisor.objective3Complete);
        }
        if (sr.modLoader != null)
        {
            game.modActivationInfo = new ModActivationInfo(sr.modLoader.allMods, sr.modLoader.buildingMods);
        }
    }

    public static void LoadPreviousGame(string path)
    {
        // A failed load, or a file holding something other than a Game, sets Game.current to null.
        Game.current = LoadPreviousSaveFile(path) as Game;
    }

    public static object LoadPreviousSaveFile(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("Save file not found: " + path);
            return null;
        }

        FileStream fileStream = File.Open(path, FileMode.Open);
        try
        {
            // A type the binder refuses throws, and the catch below turns that into a logged null.
            return new BinaryFormatter { Binder = new SaveSerializationBinder() }.Deserialize(fileStream);
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't read save file " + path + ": " + e.Message);
            return null;
        }
        finally
        {
            fileStream.Close();
        }
    }

    public static void DeleteSave(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public static void CreateGameFinishedFile(string name, string folder, GameFinishedData gameFinishedData)
    {
        // File.Create replaces an earlier .gg of the same name; unlike saves, no numbered name is
        // sought.
        FileStream fileStream = File.Create(folder + "/" + name + ".gg");
        new BinaryFormatter().Serialize(fileStream, gameFinishedData);
        fileStream.Close();
    }
}
