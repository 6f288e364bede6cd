using UnityEngine;

namespace Scripts.Developer.DeveloperConsole
{
    // A developer console command: the console runs Operation with the words typed after CommandWord.
    public abstract class ConsoleCommand : ScriptableObject
    {
        public string commandWord = string.Empty;

        // Unset, the word is the class name without "Command", lower case (AnomalySpawnCommand → "anomalyspawn").
        public string CommandWord => string.IsNullOrEmpty(commandWord) ? GetType().Name.Replace("Command", "").ToLowerInvariant() : commandWord;

        public abstract bool Operation(string[] args);
    }
}
