/*
 * Runs the ending cutscene. PlayEndingCutscene hides the gameplay canvas, shows the ending canvas,
 * starts the image fade one frame later, and listens for the video player reaching its end. At
 * that point CutsceneFinished removes the listener and returns to the main menu. CutsceneFinished
 * is public, so it can also end the sequence early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public class GameEnding : MonoBehaviour
{
    [Header("Canvas")]
    public GameObject endingCanvas;
    
    [Header("Animators")]
    public Animator imageFadeAnimator;

    [Header("Video")]
    public VideoPlayer videoPlayer;

    public void PlayEndingCutscene()
    {
        SceneReferenceController.SR.menuController.mainGameplayCanvas.SetActive(false);
        endingCanvas.SetActive(true);
        StartCoroutine(StartFadeAnimation());
        videoPlayer.loopPointReached += VideoPlayerOnloopPointReached;
    }

    private IEnumerator StartFadeAnimation()
    {
        // Waits one frame after the ending canvas is switched on before playing the fade on its
        // animator.
        yield return null;
        imageFadeAnimator.PlayAnim("ImageFade");
    }

    private void VideoPlayerOnloopPointReached(VideoPlayer source)
    {
        CutsceneFinished();
    }

    public void CutsceneFinished()
    {
        // Removes the handler that PlayEndingCutscene added, so a later ending does not run this
        // twice.
        videoPlayer.loopPointReached -= VideoPlayerOnloopPointReached;
        SceneReferenceController.SR.persistantController.ReturnToMainMenu();
    }
}
