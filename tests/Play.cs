using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, in a folder of its own, and types the user's lines.</summary>
public static class Play
{
    public static string Start()
    {
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "colony-tests", Guid.NewGuid().ToString("N"));
        Scenes.Boot();
        return Engine.PersistentDataPath;
    }

    public static void Type(params string[] lines) { foreach (var line in lines) Program.Run(line); }

    public static T Print<T>(string path) => (T)Program.Print(path);

    /// <summary>From the main menu into a new game, run until the game loop is ready, and skip the intro.</summary>
    public static void NewGame() => Type("wait 3", "call PersistantController.NewGame", "wait 10", "key Space", "wait 1");
}
