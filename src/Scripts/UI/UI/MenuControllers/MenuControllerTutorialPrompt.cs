/*
 * Builds and fills the tutorial log screen. Start creates one selection button per tutorial asset
 * and tags it with that tutorial's id and header key. Selecting a tutorial highlights its button
 * and calls SetupCurrentTutorialUI, which hides every step panel, localizes the texts, then fills
 * one panel per step with that step's videos and images, sized by how many of each the step has.
 * OnClickActivateTutorial opens a tutorial at most once and marks it completed first. A pop-up
 * announces new tutorials, and DeactivePopUp turns it off and clears the manager's current
 * tutorial.
 */
using Assets.SimpleLocalization;
using EPOOutline;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class MenuControllerTutorialPrompt : MonoBehaviour
{
    public MenuController menuController;
    /// <summary>
    /// Filled in Start in the same order as the tutorial manager's asset list;
    /// SetTutorialButtonHighlight matches buttons by tutorialID.
    /// </summary>
    private List<TutorialSelectionItem> tutorialButtons = new List<TutorialSelectionItem>();

    public TutorialStepUIObject overviewStepUIObject;
    public List<TutorialStepUIObject> tutorialStepUIObjects;
    public Canvas tutorialPromptCanvas;
    public RectTransform contentParentRectTransform;

    private bool disableTutorial;
    /// <summary>
    /// The setter also writes the inverse to the manager's isTutorialsAllowed, which
    /// OnClickActivateTutorial checks before opening anything.
    /// </summary>
    public bool DisableTutorial
    {
        get => disableTutorial;
        set
        {
            disableTutorial = value;
            SceneReferenceController.SR.tutorialManager.isTutorialsAllowed = !value;
        }
    }

    public Vector2 videoSizeMedium;
    public Vector2 videoSizeLarge;
    public Vector2 imageSizeSmall;
    public Vector2 imageSizeMedium;
    public Vector2 imageSizeLarge;

    /// <summary>
    /// SetupCurrentTutorialUI hands these out in order, small ones to steps with two videos and
    /// large ones to steps with one video.
    /// </summary>
    public List<RenderTexture> renderTextureSmall;
    public List<RenderTexture> renderTextureLarge;

    public Animator tutorialPopUpAnimator;
    public Text tutorialPopUpText;

    /// <summary>
    /// The hash is computed once here, so setting the animator parameter needs no string lookup.
    /// </summary>
    int activeHash = Animator.StringToHash("Active");
    public Text tutorialHeaderText;
    public Text overallTutorialDescriptionText;
    public Text overallTutorialStrategyDescriptionText;
    public GameObject tutorialSelectionButtonParent;
    public GameObject TutorialSelectionButtonPrefab;

    #region Unity Editor Exposed Variables

    /// <summary>
    /// These heights go to SetRectTransforms: the tutorial pair for every step panel, and the large
    /// or small overview pair depending on longOverviewText.
    /// </summary>
    [SerializeField][Header("Tutorial Size Presets")] float tutorialBodyHeightPresetOuter;
    [SerializeField] float tutorialBodyHeightPresetInner;
    [SerializeField][Header("Overview Size Presets")] float overviewLargeHightPresetOuter;
    [SerializeField] float overviewLargeHightPresetInner;
    [SerializeField] float overviewSmallHightPresetOuter;
    [SerializeField] float overviewSmallHightPresetInner;

    #endregion


    void Start()
    {
        List<Tutorial> tutorials = SceneReferenceController.SR.tutorialManager.tutorialsScriptableObjects;
        for (int i = 0; i < tutorials.Count; i++)
        {
            GameObject instantiatedButton = GameObject.Instantiate(TutorialSelectionButtonPrefab, tutorialSelectionButtonParent.transform);
            tutorialButtons.Add(instantiatedButton.GetComponent<TutorialSelectionItem>());
            instantiatedButton.name = string.Format("TutorialSelection ({0}) ({1})", tutorials[i].name, tutorials[i].tutorialPromptInformation.id);
            // The list starts empty and gains one entry per pass, so tutorialButtons[i] is the
            // button created just above.
            tutorialButtons[i].tutorialID = tutorials[i].tutorialPromptInformation.id;
            tutorialButtons[i].labelText = tutorials[i].tutorialPromptInformation.tutorialHeaderKey;
        }
    }

    /// <summary>
    /// Chooses what to show in this order: the current tutorial, then the most recent one, then the
    /// first runtime instance, which must exist when neither of the others is set.
    /// </summary>
    public void OpenTutorialLogScreen()
    {
        tutorialPromptCanvas.gameObject.SetActive(true);
        if (SceneReferenceController.SR.tutorialManager.currentTutorial != null)
        {
            SetSelectedTutorial(SceneReferenceController.SR.tutorialManager.currentTutorial);
        }
        else if (SceneReferenceController.SR.tutorialManager.mostRecentTutorial)
        {
            SetSelectedTutorial(SceneReferenceController.SR.tutorialManager.mostRecentTutorial);
        }
        else
        {
            SetSelectedTutorial(SceneReferenceController.SR.tutorialManager.tutorialsRuntimeInstances[0]);
        }
    }

    public void CloseTutorialLogScreen()
    {
        // Only switches input back to the PlayerControls action map; the canvas is not hidden
        // here.
        SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.PlayerControls);
    }

    /// <summary>
    /// images and videoClipRawImages share the index j, so each panel needs at least as many raw
    /// images as images.
    /// </summary>
    public void ResetTutorialUIObjects()
    {
        for (int i = 0; i < tutorialStepUIObjects.Count; i++)
        {
            for (int j = 0; j < tutorialStepUIObjects[i].images.Count; j++)
            {
                tutorialStepUIObjects[i].images[j].gameObject.SetActive(false);
                tutorialStepUIObjects[i].videoClipRawImages[j].gameObject.SetActive(false);
            }
            tutorialStepUIObjects[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Asks the manager for the prompt, clears the panels, selects the matching button, then fills
    /// the panels.
    /// </summary>
    public void ActivateTutorialPromptUI(Tutorial tutorial)
    {
        SceneReferenceController.SR.tutorialManager.RequestTutorialPrompt(tutorial);
        ResetTutorialUIObjects();
        SetTutorialButtonHighlight(tutorial.tutorialPromptInformation.id);
        SetupCurrentTutorialUI(tutorial.tutorialPromptInformation);
    }

    public void OnClickActivateTutorial(int value)
    {
        // -1 means no tutorial, and nothing opens while tutorials are disallowed.
        if (value == -1) return;

        if (!SceneReferenceController.SR.tutorialManager.isTutorialsAllowed) return;

        // Only a tutorial with this id that has not yet been completed matches; the flag is set
        // before showing it, so a second click with the same id finds nothing.
        Tutorial tutorial = SceneReferenceController.SR.tutorialManager.tutorialsRuntimeInstances.FirstOrDefault(x => x.tutorialPromptInformation.id == value && !x.tutorialPromptInformation.hasTutorialCompleted);
        if (tutorial == null) return;

        tutorial.tutorialPromptInformation.hasTutorialCompleted = true;
        ActivateTutorialPromptUI(tutorial);
    }

    public void OnClickTutorialSelection(int value)
    {
        SetTutorialButtonHighlight(value);
        // FirstOrDefault can return null, which SetSelectedTutorial ignores, but the button
        // highlight has already moved.
        SetSelectedTutorial(SceneReferenceController.SR.tutorialManager.tutorialsRuntimeInstances.FirstOrDefault(x => x.tutorialPromptInformation.id == value));
    }

    /// <summary>
    /// Selects only buttons whose tutorialID equals value and deselects the rest; an id with no
    /// button deselects all.
    /// </summary>
    private void SetTutorialButtonHighlight(int value)
    {
        for (int i = 0; i < tutorialButtons.Count; i++)
        {
            if (value == tutorialButtons[i].tutorialID)
            {
                tutorialButtons[i].ActivateSelectedState();
            }
            else
            {
               tutorialButtons[i].DeactivateSelectedState();
            }
        }
    }

    public void SetSelectedTutorial(Tutorial selectedTutorial)
    {
        if (selectedTutorial == null) return;

        SceneReferenceController.SR.tutorialManager.ActivateTutorialPrompt();
        SetupCurrentTutorialUI(selectedTutorial.tutorialPromptInformation);
    }

    public void SetupCurrentTutorialUI(TutorialPromptInformation tutorialPromptInformation)
    {
        ResetTutorialUIObjects();
        // The localized header is passed as a format argument into the localized main-header
        // string.
        tutorialHeaderText.text = LocalizationManager.Localize("_TutorialMainHeader", LocalizationManager.Localize(tutorialPromptInformation.tutorialHeaderKey));
        overallTutorialDescriptionText.text = LocalizationManager.Localize(tutorialPromptInformation.tutorialDescriptionKey);
        overallTutorialStrategyDescriptionText.text = LocalizationManager.Localize(tutorialPromptInformation.strategyDescriptionLocalisationKey);

        // These counters live outside the step loop, so they keep counting across steps; two steps
        // with two videos each use small textures 0 to 3.
        int smallRenderTextureIndex = 0;
        int largeRenderTextureIndex = 0;

        if (tutorialPromptInformation.longOverviewText)
        {
            overviewStepUIObject.SetRectTransforms(overviewLargeHightPresetOuter, overviewLargeHightPresetInner);
        }
        else
        {
            overviewStepUIObject.SetRectTransforms(overviewSmallHightPresetOuter, overviewSmallHightPresetInner);
        }
        // Step i fills panel i, so a tutorial cannot have more steps than there are panels.
        for (int i = 0; i < tutorialPromptInformation.tutorialSteps.Count; i++)
        {
            tutorialStepUIObjects[i].gameObject.SetActive(true);
            tutorialStepUIObjects[i].descriptionText.text = LocalizationManager.Localize(tutorialPromptInformation.tutorialSteps[i].descriptionLocalisationKey);

            // Calculates the number of videos and images in the tutorial step.
            int numberOfVideos = tutorialPromptInformation.tutorialSteps[i].tutorialMedia.Count(x => x.videoClip != null);
            int numberOfImages = tutorialPromptInformation.tutorialSteps[i].tutorialMedia.Count(x => x.sprite != null);

            tutorialStepUIObjects[i].SetRectTransforms(tutorialBodyHeightPresetOuter, tutorialBodyHeightPresetInner);

            // Displays the medias associated with this step.
            for (int j = 0; j < tutorialPromptInformation.tutorialSteps[i].tutorialMedia.Count; j++)
            {
                if (tutorialPromptInformation.tutorialSteps[i].tutorialMedia[j].videoClip != null)
                {
                    tutorialStepUIObjects[i].videoClipRawImages[j].gameObject.SetActive(true);
                    tutorialStepUIObjects[i].videoClipRawImages[j].GetComponent<UnityEngine.Video.VideoPlayer>().clip = tutorialPromptInformation.tutorialSteps[i].tutorialMedia[j].videoClip;
                    tutorialStepUIObjects[i].videoClipRawImages[j].GetComponent<UnityEngine.Video.VideoPlayer>().Play();
                    // A step with two videos gets medium sizing and small textures, one video gets
                    // large sizing and a large texture; with three or more, neither branch runs
                    // and the raw image keeps its previous texture and size.
                    if (numberOfVideos == 2)
                    {
                        tutorialStepUIObjects[i].videoClipRawImages[j].texture = renderTextureSmall[smallRenderTextureIndex];
                        tutorialStepUIObjects[i].videoClipRawImages[j].GetComponent<UnityEngine.Video.VideoPlayer>().targetTexture = renderTextureSmall[smallRenderTextureIndex];
                        smallRenderTextureIndex++;
                        tutorialStepUIObjects[i].videoClipRawImages[j].rectTransform.sizeDelta = videoSizeMedium;
                    }
                    else if (numberOfVideos == 1)
                    {
                        tutorialStepUIObjects[i].videoClipRawImages[j].texture = renderTextureLarge[largeRenderTextureIndex];
                        tutorialStepUIObjects[i].videoClipRawImages[j].GetComponent<UnityEngine.Video.VideoPlayer>().targetTexture = renderTextureLarge[largeRenderTextureIndex];
                        largeRenderTextureIndex++;
                        tutorialStepUIObjects[i].videoClipRawImages[j].rectTransform.sizeDelta = videoSizeLarge;
                    }

                    // The large frame is used only when the step has one video not flagged
                    // smallVideo; two videos, or a single video with smallVideo set, get the small
                    // frame.
                    if (numberOfVideos == 1 && !tutorialPromptInformation.tutorialSteps[i].tutorialMedia[j].smallVideo)
                    {
                        tutorialStepUIObjects[i].SetVideoFrameLarge();
                    }
                    else
                    {
                        tutorialStepUIObjects[i].SetVideoFrameSmall();
                    }
                }

                if (tutorialPromptInformation.tutorialSteps[i].tutorialMedia[j].sprite != null)
                {
                    tutorialStepUIObjects[i].images[j].gameObject.SetActive(true);
                    tutorialStepUIObjects[i].images[j].sprite = tutorialPromptInformation.tutorialSteps[i].tutorialMedia[j].sprite;
                    // Three or more images use the small size, two use medium, one uses large.
                    if (numberOfImages >= 3)
                    {
                        tutorialStepUIObjects[i].images[j].rectTransform.sizeDelta = imageSizeSmall;
                    }
                    else if (numberOfImages == 2)
                    {
                        tutorialStepUIObjects[i].images[j].rectTransform.sizeDelta = imageSizeMedium;
                    }
                    else if (numberOfImages == 1)
                    {
                        tutorialStepUIObjects[i].images[j].rectTransform.sizeDelta = imageSizeLarge;
                    }
                }
            }
        }
        // Forces layout to recompute now, after the content and sizes above have changed; indexes
        // 0 to 2 require at least three step panels.
        LayoutRebuilder.ForceRebuildLayoutImmediate(tutorialStepUIObjects[0].parentRectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(tutorialStepUIObjects[1].parentRectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(tutorialStepUIObjects[2].parentRectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentParentRectTransform);
    }

    public void ActivatePopUp(string popupText)
    {
        tutorialPopUpAnimator.gameObject.SetActive(true);
        // The header text is shown as given here, without going through localization.
        tutorialPopUpText.text = string.Format("New Tutorial Available: {0}", popupText);
        tutorialPopUpAnimator.SetBoolParam(activeHash, true);
    }

    /// <summary>
    /// Must be run with StartCoroutine; the realtime wait ignores timeScale. Clearing
    /// currentTutorial afterwards makes OpenTutorialLogScreen fall back to mostRecentTutorial.
    /// </summary>
    public System.Collections.IEnumerator DeactivePopUp()
    {
        tutorialPopUpAnimator.SetBoolParam(activeHash, false);
        yield return new WaitForSecondsRealtime(2);
        SceneReferenceController.SR.tutorialManager.currentTutorial = null;
    }
}
