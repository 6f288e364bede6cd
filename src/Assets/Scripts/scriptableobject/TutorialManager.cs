/*
 * Shows queued tutorial pop-ups one at a time. Awake makes a runtime copy of each tutorial asset.
 * Requests join a FIFO queue, and each frame Update dequeues one when none is current and shows
 * its localised header. A countdown in unscaled time closes the pop-up after displayTime seconds.
 * Two editor context-menu commands rewrite IDs and localisation keys on the assets themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{

    public enum TutorialType
    {
        BuildingPlaced,
        Fullscreen,
        Trigger,
    }

    public List<Tutorial> tutorialsScriptableObjects;
    [HideInInspector] public List<Tutorial> tutorialsRuntimeInstances;

    public Tutorial mostRecentTutorial;
    public Tutorial currentTutorial;
    public Queue<Tutorial> tutorialPromptQueue = new Queue<Tutorial>();
    public bool isTutorialsAllowed = true;

    public float displayTime;
    public float timer;

    public void Awake()
    {
        for (int i = 0; i < tutorialsScriptableObjects.Count; i++)
        {
            // Copies are appended, so runtime changes stay off the assets, and the list order
            // matches tutorialsScriptableObjects.
            tutorialsRuntimeInstances.Add(BTBUtilities.CreateCopyScriptableObject<Tutorial>(tutorialsScriptableObjects[i]));
        }
    }

    [ContextMenu("Updates Tutorial Id's")]
    public void UpdateTutorialIDs()
    {
        for (int i = 0; i < tutorialsScriptableObjects.Count; i++)
        {
            // Edits the assets, not runtime copies: IDs become list indices and completion flags
            // are reset.
            tutorialsScriptableObjects[i].tutorialPromptInformation.id = i;
            tutorialsScriptableObjects[i].tutorialPromptInformation.hasTutorialCompleted = false;
        }
    }

    [ContextMenu("Set Localisation Keys")]

    public void UpdateLocalisationKeys()
    {
        for (int i = 0; i < tutorialsScriptableObjects.Count; i++)
        {
            tutorialsScriptableObjects[i].tutorialPromptInformation.tutorialHeaderKey = "_" + tutorialsScriptableObjects[i].name + "Header";
            tutorialsScriptableObjects[i].tutorialPromptInformation.tutorialDescriptionKey = "_" + tutorialsScriptableObjects[i].name + "Description";
            tutorialsScriptableObjects[i].tutorialPromptInformation.strategyDescriptionLocalisationKey = "_" + tutorialsScriptableObjects[i].name + "StrategyDescription";
            for (int j = 0; j < tutorialsScriptableObjects[i].tutorialPromptInformation.tutorialSteps.Count; j++)
            {
                // Steps are numbered from 1; for a tutorial named Camera, step index 0 gets the
                // key _CameraStep1Description.
                tutorialsScriptableObjects[i].tutorialPromptInformation.tutorialSteps[j].descriptionLocalisationKey = "_" + tutorialsScriptableObjects[i].name + "Step" + (j + 1).ToString() + "Description";
            }
        }
    }

    public void Update()
    {
        UpdateQueuedTutorials();
    }

    public void UpdateQueuedTutorials()
    {
        // A new tutorial is taken only while currentTutorial is null; the queue waits otherwise.
        if (currentTutorial == null && tutorialPromptQueue.Count > 0)
        {
            currentTutorial = tutorialPromptQueue.Dequeue();
            mostRecentTutorial = currentTutorial;
            SceneReferenceController.SR.menuController.menuControllerTutorialPrompt.ActivatePopUp(Assets.SimpleLocalization.LocalizationManager.Localize(currentTutorial.tutorialPromptInformation.tutorialHeaderKey));
        }
        if (currentTutorial != null)
        {
            // Unscaled time keeps the countdown running when Time.timeScale is 0.
            timer -= Time.unscaledDeltaTime;
        }
        if (timer <= 0.0f)
        {
            // The timer is reset to displayTime before the pop-up's close coroutine starts.
            timer = displayTime;
            StartCoroutine(SceneReferenceController.SR.menuController.menuControllerTutorialPrompt.DeactivePopUp());
        }

    }


    public void RequestTutorialPrompt(Tutorial tutorial)
    {
        // Duplicates are allowed; each request is shown in the order it arrived.
        tutorialPromptQueue.Enqueue(tutorial);
    }

    public void ActivateTutorialPrompt()
    {
        SceneReferenceController.SR.inputController.inputManager.Disable();
    }

}
