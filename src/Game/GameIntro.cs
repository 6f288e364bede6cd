/*
 * Plays the opening camera sequence for a new game, or goes straight to normal play. Initialise
 * chooses between them. The intro runs only when no skip flag is set and the game is not loaded
 * from a save. It sets time to 0, places the intro rig, swaps cameras and canvases, and starts
 * coroutines that fire title, camera and image animations at fixed real-time delays. After 118
 * seconds, or on SkipIntro, GenericEndIntro stops those coroutines and restores the player camera,
 * UI, input map and time. introOver is false only while the intro is running.
 */
using System.Collections;
using UnityEngine;

public class GameIntro : MonoBehaviour, IInitialise
{
    public SceneReferenceController sceneReference;

    [Header("Cameras")]
    public GameObject playerCamera;
    public GameObject introCamera;
    public bool introOver = true;
    public Transform introParent;
    public Animator introCameraAnimator;

    public void Initialise(bool isLoaded)
    {
        sceneReference = SceneReferenceController.SR;
        if (sceneReference is not null)
        {
            // The developer console flag is read only while the developer mode flag is false, so
            // either flag being set skips the intro.
            if (!DeveloperMode.DM.skipIntro)
            {
                DeveloperMode.DM.skipIntro = Scripts.Developer.DeveloperConsole.DeveloperConsoleBehaviour.DC.skipIntroDev;
            }

            // A loaded save never replays the intro; it takes the same end path as a skip.
            if (!DeveloperMode.DM.skipIntro && !isLoaded)
            {
                SceneReferenceController.SR.timeController.SetTime(0);

                Vector3 terrainCenter = SceneReferenceController.SR.terrainUtilities.GetCenterOfTerrain(SceneReferenceController.SR.objectPlacement.startingTerrain);

                // The rig sits at a fixed offset from the starting terrain's center. For a center
                // of (1000, 0, 2000), it is placed at (996, 135, 734).
                introParent.position = terrainCenter - new Vector3(4, -135, 1266);
                introOver = false;

                playerCamera.gameObject.SetActive(false);
                introCamera.gameObject.SetActive(true);
                sceneReference.menuController.menuControllerGameIntro.gameCanvas.gameObject.SetActive(false);
                sceneReference.menuController.menuControllerGameIntro.introCanvas.gameObject.SetActive(true);
                sceneReference.menuController.menuControllerAdvisor.adviserPanel.SetActive(false);
                sceneReference.menuController.menuControllerGameIntro.introTitleArea.SetActive(false);

                // All four waits use WaitForSecondsRealtime, so Unity's time scale does not affect
                // them.
                StartCoroutine(TitleFade());
                StartCoroutine(ImageFade());
                StartCoroutine(IntroCamera());

                // This delay, 118 seconds, ends the intro. It comes four seconds after the
                // 114-second image fade.
                StartCoroutine(SwitchToPlayerCamera());
            }
            else
            {
                // The setup is skipped, but GenericEndIntro still shows the player camera and UI
                // and sets time to 1.
                GenericEndIntro();
                return;
            }
        }
        else
        {
            // Logs the error and leaves cameras, canvases and time unchanged.
            Debug.LogError("sceneReference is null when trying to start the game intro.");
            return;
        }
    }
    IEnumerator TitleFade()
    {
        yield return new WaitForSecondsRealtime(0f);
        sceneReference.menuController.menuControllerGameIntro.gameTitleFadeAnimator.PlayAnim("TitleFade");
    }

    IEnumerator ImageFade()
    {
        yield return new WaitForSecondsRealtime(114f);
        sceneReference.menuController.menuControllerGameIntro.imageFadeAnimator.PlayAnim("ImageFade");
    }
    IEnumerator IntroCamera()
    {
        yield return new WaitForSecondsRealtime(2f);
        introCameraAnimator.PlayAnim("IntroCamera");
    }

    IEnumerator ImageFadeIn()
    {
        yield return new WaitForSecondsRealtime(114f);
        sceneReference.menuController.menuControllerGameIntro.imageFadeAnimator.PlayAnim("ImageFadeIn");
    }

    IEnumerator SwitchToPlayerCamera()
    {
        yield return new WaitForSecondsRealtime(118f);
        GenericEndIntro();
    }

    public void SkipIntro()
    {
        CancelInvoke(nameof(SwitchToPlayerCamera));
        // GenericEndIntro's StopAllCoroutines halts the pending 118-second switch and any
        // animation delays not yet reached.
        GenericEndIntro();
    }
    private void GenericEndIntro()
    {
        // Stops every coroutine on this component, so none of the timed intro steps can fire after
        // the intro has ended.
        StopAllCoroutines();
        introOver = true;
        playerCamera.gameObject.SetActive(true);
        sceneReference.menuController.menuControllerGameIntro.gameCanvas.gameObject.SetActive(true);
        sceneReference.menuController.menuControllerGameIntro.introCanvas.gameObject.SetActive(false);
        sceneReference.menuController.menuControllerClickableObject.sciencePointsUIObject.SetActive(true);
        introCamera.gameObject.SetActive(false);
        sceneReference.gameController.PostIntro();
        sceneReference.gameAudioController.PlayFirstMusicTrackAfterIntro();
        SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.PlayerControls);
        // Sets time back to 1, undoing the 0 set when the intro started.
        SceneReferenceController.SR.timeController.SetTime(1);
    }
}
