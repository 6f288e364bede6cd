/*
 * Runs the developer console's input loop and command dispatch, and the static DC gives access to
 * it. Update toggles the panel on toggleKey and submits the input field's text on Return.
 * ProcessCommand strips the prefix, splits the rest on spaces, and runs the first command whose
 * word matches case-insensitively with the remaining words. Each line that reaches the lookup is
 * added to previousCommands and, when the prefab and parent are set, shown as a new row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Developer.DeveloperConsole
{
    // The developer console on the persistent controller: toggled with toggleKey in developer mode, a typed line
    // "<prefix><command word> <args…>" runs the matching ConsoleCommand.
    public class DeveloperConsoleBehaviour : MonoBehaviour
    {
        public static DeveloperConsoleBehaviour DC;

        public string prefix = string.Empty;
        public ConsoleCommand[] commands = new ConsoleCommand[0];
        public KeyCode toggleKey = KeyCode.BackQuote;
        public bool skipIntroDev;
        public SceneReferenceController sceneReferenceController;

        [Header("UI")]
        public GameObject uiCanvas;
        public InputField inputField;
        public Transform previousCommandParent;
        public PreviousConsoleCommandBehviour previousCommandPrefab;

        public List<string> previousCommands = new List<string>();

        private void Awake() => DC = this;

        private void Update()
        {
            // The toggle key is checked first, so in a frame where both keys are pressed the panel
            // toggles and nothing is submitted.
            if (Input.GetKeyDown(toggleKey)) Toggle();
            else if (uiCanvas != null && uiCanvas.activeSelf && inputField != null && Input.GetKeyDown(KeyCode.Return))
            {
                ProcessCommand(inputField.text);
                inputField.text = string.Empty;
            }
        }

        public void Toggle()
        {
            // Outside developer mode, or before DeveloperMode exists, the key neither opens nor
            // closes the panel.
            if (uiCanvas == null || DeveloperMode.DM == null || !DeveloperMode.DM.isDevMode) return;
            uiCanvas.SetActive(!uiCanvas.activeSelf);
            // Focuses the field on opening so typing goes straight into it.
            if (uiCanvas.activeSelf && inputField != null) inputField.ActivateInputField();
        }

        public bool ProcessCommand(string input)
        {
            // An empty prefix matches any line. Blank lines and lines without the prefix return
            // false and are not recorded.
            if (string.IsNullOrWhiteSpace(input) || !input.StartsWith(prefix)) return false;
            // For example, with prefix "/" the line "/anomalyspawn  3 x" gives anomalyspawn, 3 and
            // x; repeated spaces produce no empty words.
            string[] words = input.Substring(prefix.Length).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return false;
            ConsoleCommand command = commands.FirstOrDefault(x => x != null && string.Equals(x.CommandWord, words[0], StringComparison.OrdinalIgnoreCase));
            bool done = false;
            if (command == null) Debug.Log("Unknown console command: " + words[0]);
            else
            {
                // A command that throws is logged and counts as failed.
                try { done = command.Operation(words.Skip(1).ToArray()); }
                catch (Exception e) { Debug.LogException(e); }
            }
            // Unknown commands are recorded too, marked as failed.
            AddPreviousCommand(input + (done ? "" : " (failed)"));
            return done;
        }

        void AddPreviousCommand(string line)
        {
            previousCommands.Add(line);
            if (previousCommandPrefab == null || previousCommandParent == null) return;
            PreviousConsoleCommandBehviour item = Instantiate(previousCommandPrefab, previousCommandParent);
            if (item.previousCommandText != null) item.previousCommandText.text = line;
        }
    }
}
