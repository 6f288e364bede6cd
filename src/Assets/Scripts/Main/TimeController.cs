/*
 * Sets Unity's global Time.timeScale to fixed game speeds of 0 (paused), 1, 2 or 4 through
 * SetTime. Increase and Decrease step through these speeds and highlight the matching pause-menu
 * button, with speed 4 mapped to highlight 3. Menus and prompts save the current speed before they
 * pause and restore it when they resume. Update sends unscaled time to shaders and holds a
 * developer shortcut to speed 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeController : MonoBehaviour
{
    public PersistantController mainController;
    public SceneReferenceController sceneReferenceController;

    float t = 0f;

    bool shiftTime = false;

    public int currentTimeSpeed = 1;
    public int previousTimeSpeed = 1;
    public int timeBeforePause = 1;
    public int timeBeforePrompt = 1;
    public bool paused = false;

    public AudioSource speedUpTime;
    public AudioSource slowDownTime;

    [Header("UI Digital Clock")]
    public Text digitalClockText;

    public bool canChangeTimeStep = false;

    public Image pauseTimeImage;
    public Image playTimeImage;
    public Image fastForwardTimeImage;

    private void Awake()
    {
    }

    /// <summary>
    /// Starts play at normal speed and only then allows speed changes.
    /// </summary>
    public void DelayedStart()
    {
        SetTime(1);
        canChangeTimeStep = true;
    }

    void Update()
    {
        // This gives shaders a clock that keeps running while Time.timeScale is 0.
        Shader.SetGlobalFloat("UnityUnscaledTime", Time.unscaledTime);

        //Triage code for devs
        if (sceneReferenceController != null && sceneReferenceController.gameController.gameIntro.introOver == true)
        {
            // Both keys must register GetKeyDown in the same frame, and only in dev mode while the
            // game is not paused.
            if (mainController.menuControllerGameStart.gamePaused == false && Input.GetKeyDown(KeyCode.Alpha9) && Input.GetKeyDown(KeyCode.Alpha0) && DeveloperMode.DM.isDevMode == true)
            {
                SetTime(10);
            }
        }
    }

    public void SetTime(int timeScale)
    {
        t = 0;
        shiftTime = true;
        // A pause keeps the last non-zero speed, so pausing twice does not overwrite it with 0.
        if (timeScale == 0)
        {
            paused = true;
            if (currentTimeSpeed != 0) timeBeforePause = currentTimeSpeed;
        }
        else paused = false;
        previousTimeSpeed = currentTimeSpeed;
        currentTimeSpeed = timeScale;
        // This changes scaled time for every system that uses Time.deltaTime or WaitForSeconds.
        Time.timeScale = (float)currentTimeSpeed;
    }

    public void PauseTimeFromMenuOrPrompt()
    {
        timeBeforePrompt = getCurrentTime();
        SetTime(0);
    }

    public void ResumeTimeFromMenuOrPrompt()
    {
        // The speed maps to a highlight index: 0 or less gives 0, 1 and 2 give themselves, and 4
        // or more (including the debug 10) gives 3.
        SetTime(timeBeforePrompt);
        if (timeBeforePrompt >= 4)
        {
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(3);
        }
        else if (timeBeforePrompt <= 0)
        {
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(0);
        }
        else
        {
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(timeBeforePrompt);
        }
    }

    public int getCurrentTime()
    {
        return currentTimeSpeed;
    }

    /// <summary>
    /// At speed 0 or 10 no branch matches, so nothing changes.
    /// </summary>
    public void DecreaseTimeScale()
    {
        if (currentTimeSpeed == 4)
        {
            SetTime(2);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(2);
        }
        else if (currentTimeSpeed == 2)
        {
            SetTime(1);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(1);
        }
        else if (currentTimeSpeed == 1)
        {
            SetTime(0);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(0);
        }
    }

    /// <summary>
    /// At speed 4 or 10 no branch matches, so nothing changes.
    /// </summary>
    public void IncreaseTimeScale()
    {
        if (currentTimeSpeed == 0)
        {
            SetTime(1);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(1);
        }
        else if (currentTimeSpeed == 1)
        {
            SetTime(2);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(2);
        }
        else if (currentTimeSpeed == 2)
        {
            SetTime(4);
            sceneReferenceController.menuController.menuControllerPause.ShowHightlight(3);
        }
    }
}
