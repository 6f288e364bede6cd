// Description: Used to switch between cinematic and gameplay cameras.
using UnityEngine;
using Cinemachine;
using System.Collections;
using Assets.SimpleLocalization;
using TMPro;

/// <summary>
/// Holds the cinematic and gameplay camera references and spins the cinematic virtual camera while
/// it is active. It shows or hides the cinematic text canvas around cutscenes and saves whether the
/// first cloning lab event has fired.
/// </summary>
public class CineMachineManager : MonoBehaviour, IInitialise, ISaveable
{
    [Header("Cinematic Checks")]
    public bool firstCloningLabEventTriggered = false;

    public GameObject mainCamera;
    public GameObject cinematicCamera;
    
    public bool isCutscenesAllowed = true;

    public CinemachineVirtualCamera virtualCamera1;

    public CinemachineOrbitalTransposer vc1OrbitalTransposer;

    // Prevent player from skipping cutscene by checking this while coroutines are running
    [HideInInspector]
    public bool cutsceneActive;

    public void Initialise(bool isLoaded)
    {
        // Update reads this transposer whenever the cinematic camera is active, so Initialise has
        // to run first.
        vc1OrbitalTransposer = virtualCamera1.GetCinemachineComponent<CinemachineOrbitalTransposer>();
    }

    public void SkipCutscene()
    {
        // Stopping all coroutines also cancels a pending BuildingConstructedCinematic wait, so
        // that cutscene's text and sound never appear.
        StopAllCoroutines();
        SwitchToGameCamera();
        CutSceneEnd();

    }

    private void Update()
    {
        if (cinematicCamera.gameObject.activeSelf)
        {
            // Unscaled time keeps the orbit moving while the game is paused or slowed. The axis
            // grows by 50 per real second, so half a second adds 25.
            vc1OrbitalTransposer.m_XAxis.Value += Time.unscaledDeltaTime * 50;

        }
    }

    /// <summary>
    /// The delay uses scaled time, so a time scale of zero holds the cutscene back. The text and
    /// sound are still applied when cutscenes are disallowed; only the canvas then stays hidden.
    /// </summary>
    public IEnumerator BuildingConstructedCinematic(Transform targetTransform, Vector3 offSet, float delayTime, string discovyerText)
    {
        //Wait before starting the cutscene (to give the event a wee bit of time to happen)
        yield return new WaitForSeconds(delayTime);

        //Switch text
        SceneReferenceController.SR.menuController.menuControllerPhotoMode.cinematicDiscoveryText.text = LocalizationManager.Localize(discovyerText);

        SceneReferenceController.SR.gameAudioController.cinematicBiomeDiscovery.Play();
        CutSceneStart();
    }

    public void CutSceneStart()
    {
        //Disable if cutscenes disabled
        if(isCutscenesAllowed == false)
        {
            return;
        }

        //Set Up Text
        SceneReferenceController.SR.menuController.menuControllerPhotoMode.CinematicCanvas.gameObject.SetActive(true);
    }

    public void SwitchToCinematicCamera()
    {
    }

    public void SwitchToGameCamera()
    {
    }

    public void CutSceneEnd()
    {
        // This hides the canvas whether or not CutSceneStart showed it, so skipping when no
        // cutscene ran still just leaves it hidden.
        SceneReferenceController.SR.menuController.menuControllerPhotoMode.CinematicCanvas.gameObject.SetActive(false);

    }

    #region Save and Load
    [System.Serializable]
    public struct SaveableEntityData
    {
        public bool firstCloningLabEventTriggered;
    }

    public object SaveData()
    {
        var data = new SaveableEntityData()
        {
            firstCloningLabEventTriggered = firstCloningLabEventTriggered,
        };

        return data;
    }

    public void LoadData(object loadData)
    {
        // The cast throws if the object is not a SaveableEntityData.
        var data = (SaveableEntityData)loadData;
        firstCloningLabEventTriggered = data.firstCloningLabEventTriggered;
    }
    #endregion
}
