/*
 * Sets up the main menu scene. It finds the persistent controller or creates it, restores normal
 * time scale, and then picks a background and camera pose based on whether the save shows the game
 * as completed. On the first menu visit the splash animation plays after a delay before the game
 * UI appears. On later visits the splash is hidden and the UI is shown at once, and the background
 * is chosen only after the UI is up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuSceneController : MonoBehaviour
{
    public GameObject persistantControllerObj;
    private PersistantController persistantController;
    public Animator splashScreenAnimator;

    [SerializeField] private Transform cameraTransform;
    [SerializeField] private GameObject normalBackground;
    [SerializeField] private Transform normalCameraPosition;
    [SerializeField] private GameObject finishedBackground;
    [SerializeField] private Transform finishedCameraPosition;

    private bool gameFinished;

    public void Awake()
    {
        persistantController = FindObjectOfType<PersistantController>();

        if (!persistantController)
        {
            persistantController = Instantiate(persistantControllerObj, transform.position, Quaternion.identity).GetComponent<PersistantController>();
        }

        // WaitForSeconds in the splash coroutine uses scaled time, so a zero time scale would
        // stall the splash.
        Time.timeScale = 1.0f;

        if (!persistantController.gameStarted)
        {
            StartCoroutine(StartAfterSeconds());
            // Returning early leaves the background choice to the coroutine, which makes it after
            // the splash has run.
            return;
        }
        else
        {
            splashScreenAnimator.gameObject.SetActive(false);
            persistantController.menuControllerGameStart.SetGameUI(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }

        gameFinished = persistantController.saveGameController.HasCompletedGame();
        SetBackground();
    }

    private void SetBackground()
    {
        normalBackground.SetActive(!gameFinished);
        finishedBackground.SetActive(gameFinished);

        if (gameFinished)
            cameraTransform.SetPositionAndRotation(finishedCameraPosition.position, finishedCameraPosition.rotation);
        else
            cameraTransform.SetPositionAndRotation(normalCameraPosition.position, normalCameraPosition.rotation);
    }

    private IEnumerator StartAfterSeconds()
    {
        yield return new WaitForSeconds(1);
        splashScreenAnimator.SetTrigger("Play");
        yield return new WaitForSeconds(0.4f);
        persistantController.menuControllerGameStart.SetGameUI(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        // Once this is set, later loads of this scene take the path in Awake that skips the
        // splash.
        persistantController.gameStarted = true;

        gameFinished = persistantController.saveGameController.HasCompletedGame();
        SetBackground();
    }
}
