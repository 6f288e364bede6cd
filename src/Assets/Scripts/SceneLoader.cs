/*
 * Runs a loading screen. It reads the target scene index from the persistent controller's scene
 * controller, then starts an asynchronous load after a short delayed start. Meanwhile a repeating
 * call cycles dots onto the localized loading text once a second. Unused assets are unloaded once
 * the load has completed.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.SimpleLocalization;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
    bool loadScene;
    [SerializeField] int sceneToLoad;

    [SerializeField] Text loadingText;

    int dotCount;

    string dot = ".";
    string loading;

    PersistantController persistantController;

    void Start()
    {
        Invoker.InvokeDelayed(DelayedStart, .2f);

        persistantController = FindObjectOfType<PersistantController>();

        // The target index is read from the scene controller, which stored it before this scene
        // was loaded.
        sceneToLoad = persistantController.sceneController.sceneToLoad;
    }

    private void DelayedStart()
    {
        loadScene = true;
        loading = LocalizationManager.Localize("_LoadingMenuLoadingText");
        StartCoroutine(LoadNewScene());

        // Dots are first added one second after the delayed start and then every second after
        // that.
        InvokeRepeating("LoadingDots", 1f, 1f);
    }

    void Update()
    {
        //Lerp between Opaque and Transparent

        if (loadScene)
        {
            loadingText.color = new Color(loadingText.color.r, loadingText.color.g, loadingText.color.b, Mathf.PingPong(Time.time, 2));
        }
    }

    IEnumerator LoadNewScene()
    {
        //Start to load the Scene asynchronously
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneToLoad);

        loadScene = false;

        Debug.Log("Loading Loop");

        //Wait while the load is still in progress
        while (!async.isDone)
        {
            yield return null;
        }

        // Unused assets are released only after the new scene has fully loaded.
        Resources.UnloadUnusedAssets();
    }

    public void LoadingDots()
    {
        // Cycles the text through the plain text followed by one, two and three dots. With
        // dotCount at 3 it resets to the plain localized text, so four ticks give ".", "..", "..."
        // and then no dots.
        if (dotCount < 3)
        {
            loading += dot;
            dotCount++;
        }
        else
        {
            dotCount = 0;
            loading = LocalizationManager.Localize("_LoadingMenuLoadingText");
        }

        loadingText.text = loading;
    }
}
