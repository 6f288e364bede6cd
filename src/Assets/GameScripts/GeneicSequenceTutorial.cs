/*
 * Walks the player through the cloning panel one serialized step at a time, storing the step index
 * on the cloning manager so progress resumes on re-enable. Each CloneTutorialStep shows its object
 * and highlights, and subscribes to the event picked by its completion action. When that event
 * fires, the step disables itself and calls CompleteStep, which saves and starts the next index. A
 * step that needs a genome in the sequence waits in a coroutine. Passing the last step, or
 * skipping, marks the tutorial finished and asks the cloning menu to re-evaluate its panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GeneicSequenceTutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject skipButton;
    [SerializeField]
    private List<CloneTutorialStep> tutorialSteps;

    public Action onClickOK;

    /// <summary>
    /// Steps are plain serialized objects, so each needs this back-reference before it can start or
    /// complete.
    /// </summary>
    void Awake()
    {
        foreach(CloneTutorialStep step in tutorialSteps)
        {
            step.Setup(this);
        }
    }

    /// <summary>
    /// Resumes only when introduction objectives are on and the tutorial is unfinished; the saved
    /// index picks the step.
    /// </summary>
    public void OnEnable()
    {
        if (!Game.current.scenarioSettings.isIntroductionObjectivesActive)
        {
            return;
        }
        if (SceneReferenceController.SR.cloningManager.CloningTutorialFinished)
        {
            return;
        }

        SetTutorialStep(SceneReferenceController.SR.cloningManager.CloningTutorialStep);
    }

    /// <summary>
    /// Every step is disabled, not just the current one, so all handlers and highlight materials
    /// are dropped whenever the panel hides.
    /// </summary>
    public void OnDisable()
    {
        foreach(CloneTutorialStep step in tutorialSteps)
        {
            step.Disable();
        }
    }

    public void CompleteStep(CloneTutorialStep step)
    {
        // IndexOf plus one is the next step; a step missing from the list gives -1 + 1 = 0 and
        // restarts at the first.
        int stepIndex = tutorialSteps.IndexOf(step) + 1;
        SceneReferenceController.SR.cloningManager.CloningTutorialStep = stepIndex;

        SetTutorialStep(stepIndex);
    }

    private void SetTutorialStep(int index)
    {
        // An index past the end means every step is done: hide skip, record completion and refresh
        // the cloning panel state.
        if (index >= tutorialSteps.Count)
        {
            skipButton.SetActive(false);
            SceneReferenceController.SR.cloningManager.CloningTutorialFinished = true;
            SceneReferenceController.SR.menuController.menuControllerCloning.EvaluateCloningPanelState();
            return;
        }

        skipButton.SetActive(true);

        if (tutorialSteps[index].CanStartStep())
        {
            tutorialSteps[index].StartStep();
        }
        else
        {
            StartCoroutine(EnableStepWhenAble(tutorialSteps[index]));
        }
    }

    /// <summary>
    /// Checks once per frame until the step's condition holds, then starts it.
    /// </summary>
    IEnumerator EnableStepWhenAble(CloneTutorialStep step)
    {
        while(!step.CanStartStep())
        {
            yield return null;
        }

        step.StartStep();
    }

    public void ClickOK()
    {
        onClickOK?.Invoke();
    }

    public void SkipTutorial()
    {
        foreach (CloneTutorialStep step in tutorialSteps)
        {
            step.Disable();
        }
        SceneReferenceController.SR.cloningManager.CloningTutorialFinished = true;
        SceneReferenceController.SR.menuController.menuControllerCloning.EvaluateCloningPanelState();
        skipButton.SetActive(false);
    }
}

/// <summary>
/// One tutorial step: its panel object, the graphics it highlights and the event that completes it.
/// </summary>
[Serializable]
public class CloneTutorialStep
{
    [SerializeField]
    private GameObject gameObject;
    [SerializeField]
    private CloneTutorialCompleteAction completeAction;
    [SerializeField]
    private bool requireAtLeastOneGenomeInSequence;
    [SerializeField]
    private List<Graphic> highlightObjs;

    private GeneicSequenceTutorial _tutorial;

    public void Setup(GeneicSequenceTutorial tutorial)
    {
        _tutorial = tutorial;
    }

    public bool CanStartStep()
    {
        return !requireAtLeastOneGenomeInSequence || HasGenomeInSequence();
    }

    public void StartStep()
    {
        gameObject.SetActive(true);

        foreach (Graphic graphic in highlightObjs)
        {
            graphic.material = SceneReferenceController.SR.menuController.menuControllerTutorial.highlightMaterial;
		}

        // OnComplete is attached to one event chosen by completeAction; Disable detaches from the
        // same one, so the two switches must stay matched.
        switch (completeAction)
        {
            case CloneTutorialCompleteAction.ClickOK:
                _tutorial.onClickOK += OnComplete;
                break;
            case CloneTutorialCompleteAction.StartCloning:
                SceneReferenceController.SR.menuController.menuControllerCloning.SequenceStarted += OnComplete;
                break;
            case CloneTutorialCompleteAction.AddGenome:
                SceneReferenceController.SR.menuController.menuControllerCloning.GenomeAddedToSequence += OnComplete;
                break;
        }
    }

    public void Disable()
    {
        gameObject.SetActive(false);

        foreach (Graphic graphic in highlightObjs)
        {
            graphic.material = SceneReferenceController.SR.menuController.menuControllerTutorial.defaultMaterial;
		}

		switch (completeAction)
		{
			case CloneTutorialCompleteAction.ClickOK:
				_tutorial.onClickOK -= OnComplete;
				break;
			case CloneTutorialCompleteAction.StartCloning:
				SceneReferenceController.SR.menuController.menuControllerCloning.SequenceStarted -= OnComplete;
				break;
			case CloneTutorialCompleteAction.AddGenome:
				SceneReferenceController.SR.menuController.menuControllerCloning.GenomeAddedToSequence -= OnComplete;
				break;
		}
    }

    /// <summary>
    /// Disabling first removes this handler before CompleteStep starts the next step, so the event
    /// that just fired stops calling this step.
    /// </summary>
    void OnComplete()
    {
        Disable();
        _tutorial.CompleteStep(this);
    }

    bool HasGenomeInSequence()
    {
        return SceneReferenceController.SR.cloningManager.GenomeSpecialistEffect(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule).Count > 0;
    }
}
