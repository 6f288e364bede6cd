/*
 * Drives the advisor panel, showing up to three localised objective rows with completion ticks, a
 * step description and a continue button, and switching highlight overlays on other UI. Step
 * progress lives on the scene's advisorController: this class writes its three objective flags and
 * its continueToNextStep flag, and calls its section skip. PromptContinueToNextStep hides every
 * objective row and tick and shows the continue button. ContinueToNextStep sets the controller's
 * continue flag, and ResetAdvisorUIAndVariables hides the button and clears that flag along with
 * the three objective flags.
 */
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuControllerAdvisor : MonoBehaviour
{
    [Header("General References")]
    public MenuController menuController;
    public GameObject adviserPanel;

    [Header("UI GameObjects")]
    [SerializeField] GameObject objective1Object;
    [SerializeField] GameObject objective2Object;
    [SerializeField] GameObject objective3Object;
    [SerializeField] GameObject objective1CompleteImage;
    [SerializeField] GameObject objective2CompleteImage;
    [SerializeField] GameObject objective3CompleteImage;
    [SerializeField] AudioSource objectiveCompleteSound;
    [SerializeField] GameObject advisorSectionSkipPanel;

    [Header("Text References")]
    [SerializeField] Text objective1Text;
    [SerializeField] Text objective2Text;
    [SerializeField] Text objective3Text;
    [SerializeField] Text stepDescriptionText;
    /// <summary>
    /// Shown by PromptContinueToNextStep and hidden again by ResetAdvisorUIAndVariables.
    /// </summary>
    [SerializeField] public Button moveOntoNextStepButton;


    [Header("Tutorial UI Highlight Objects")]
    [SerializeField] GameObject connectingTunnelHighlight;
    [SerializeField] GameObject addCrewButtonHighlight;
    [SerializeField] GameObject oxygenLensHighlight;
    [SerializeField] GameObject powerLensHighlight;
    [SerializeField] GameObject resourceLensHighlight;
    [SerializeField] GameObject sonarScanAreaHighlight;
    [SerializeField] GameObject spawnMiningDroneHighlight;
    [SerializeField] GameObject spawnHuntingDroneHighlight;
    [SerializeField] GameObject openGeneticsMenuHighlight;
    [SerializeField] GameObject openEmbryonicsMenuHighlight;
    [SerializeField] GameObject extractGenomeButtonHighlight;
    [SerializeField] GameObject compileSequenceButtonHighlight;
    [SerializeField] GameObject createHumanBatchHighlight;
    [SerializeField] GameObject buildSubmarineButtonHighlight;
    [SerializeField] GameObject concreteExtractorPatchHighlighticon;
    [SerializeField] GameObject powerLineButtionHighlight;

    public void ToggleAdviserPanel(bool toggle)
    {
        adviserPanel.SetActive(toggle);
    }

    /// <summary>
    /// Shows the row and replaces its text, so a later call with another key simply overwrites the
    /// earlier objective.
    /// </summary>
    public void SetObjective1(string objective1DescriptionKey)
    {
        objective1Object.SetActive(true);
        objective1Text.text = LocalizationManager.Localize(objective1DescriptionKey);
    }

    public void SetObjective2(string objective2DescriptionKey)
    {
        objective2Object.SetActive(true);
        objective2Text.text = LocalizationManager.Localize(objective2DescriptionKey);
    }

    public void SetObjective3(string objective3DescriptionKey)
    {
        objective3Object.SetActive(true);
        objective3Text.text = LocalizationManager.Localize(objective3DescriptionKey);
    }

    /// <summary>
    /// Only shows the tick; the controller's objective1Complete flag is not set here, although
    /// ResetAdvisorUIAndVariables clears it.
    /// </summary>
    public void Objective1Complete()
    {
        objective1CompleteImage.SetActive(true);
    }

    public void Objective2Complete()
    {
        objective2CompleteImage.SetActive(true);
    }

    public void Objective3Complete()
    {
        objective3CompleteImage.SetActive(true);
    }

    public void SetStateDescription(string stateDescriptionKey)
    {
        stepDescriptionText.text = LocalizationManager.Localize(stateDescriptionKey);
    }

    /// <summary>
    /// Hides the continue button and clears the controller flags, but leaves the objective rows,
    /// ticks and description as they are.
    /// </summary>
    public void ResetAdvisorUIAndVariables()
    {
        moveOntoNextStepButton.gameObject.SetActive(false);
        SceneReferenceController.SR.advisorController.objective1Complete = false;
        SceneReferenceController.SR.advisorController.objective2Complete = false;
        SceneReferenceController.SR.advisorController.objective3Complete = false;
        SceneReferenceController.SR.advisorController.continueToNextStep = false;
    }

    /// <summary>
    /// The panel ends up showing only the stepCompleteKey text and the continue button until the
    /// next SetObjectiveN call brings a row back.
    /// </summary>
    public void PromptContinueToNextStep(string stepCompleteKey)
    {
        objective1Object.SetActive(false);
        objective2Object.SetActive(false);
        objective3Object.SetActive(false);
        objective1CompleteImage.SetActive(false);
        objective2CompleteImage.SetActive(false);
        objective3CompleteImage.SetActive(false);
        SetStateDescription(stepCompleteKey);
        moveOntoNextStepButton.gameObject.SetActive(true);
    }

    public void ToggleSectionSkipPrompt(bool active)
    {
        advisorSectionSkipPanel.SetActive(active);
    }

    /// <summary>
    /// Hides the confirm prompt, asks advisorController to skip the section, then closes the whole
    /// adviser panel.
    /// </summary>
    public void ConfirmSkipAdvisorSection()
    {
        ToggleSectionSkipPrompt(false);
        SceneReferenceController.SR.advisorController.SkipAdvisorSection();
        ToggleAdviserPanel(false);
    }

    /// <summary>
    /// Only raises the flag; it stays true until ResetAdvisorUIAndVariables clears it.
    /// </summary>
    public void ContinueToNextStep()
    {
        SceneReferenceController.SR.advisorController.continueToNextStep = true;
    }

    /// <summary>
    /// The category index goes unchanged to the building menu, which does the highlighting.
    /// </summary>
    public void ToggleBuildingCategoryHighlight(int category, bool active)
    {
        SceneReferenceController.SR.menuController.menuControllerBuilding.HighlightCategoryForAdvisor(category, active);
    }

    public void ToggleConnectingTunnelHighlight(bool active)
    {
        connectingTunnelHighlight.SetActive(active);
    }

    public void ToggleAddCrewButtonHighlight(bool active)
    {
        addCrewButtonHighlight.SetActive(active);
    }

    /// <summary>
    /// A generated selection behaviour for buildingTypesEnum must already exist, because List.Find
    /// yields null when none matches.
    /// </summary>
    public void ToggleBuildingSelectionHighlight(BuildingTypesEnum buildingTypesEnum, bool active)
    {
        SceneReferenceController.SR.menuController.menuGenerator.generatedBuildingSelectionBehaviourList.Find(x => x.buildingType == buildingTypesEnum).ActivateAdvisorImage(active);
    }

    /// <summary>
    /// Drives the power line button overlay.
    /// </summary>
    public void TogglePowerGeneratorConnectionHighlights(bool active)
    {
        powerLineButtionHighlight.SetActive(active);
    }

    public void ToggleOxygenLensHighlight(bool active)
    {
        oxygenLensHighlight.SetActive(active);
    }

    public void TogglePowerLensHighlight(bool active)
    {
        powerLensHighlight.SetActive(active);
    }

    public void ToggleResourceLensHighlight(bool active)
    {
        resourceLensHighlight.SetActive(active);
    }

    public void ToggleSonarScanHighlight(bool active)
    {
        sonarScanAreaHighlight.SetActive(active);
    }

    public void ToggleSpawnMiningDroneHighlight(bool active)
    {
        spawnMiningDroneHighlight.SetActive(active);
    }

    public void ToggleSpawnHuntingDroneHighlight(bool active)
    {
        spawnHuntingDroneHighlight.SetActive(active);
    }

    /// <summary>
    /// Drives the build submarine button overlay.
    /// </summary>
    public void ToggleSpawnSubmarinHighlight(bool active)
    {
        buildSubmarineButtonHighlight.SetActive(active);
    }

    public void ToggleOpenGeneticsMenuHighlight(bool active)
    {
    }

    public void ToggleFishInventoryHighlight(bool active)
    {
    }

    public void ToggleOpenEmbryonicsMenuHighlight(bool active)
    {
        openEmbryonicsMenuHighlight.SetActive(active);
    }

    /// <summary>
    /// Only the cloning lab panel is checked; every other building type gives false.
    /// </summary>
    public bool IsFullScreenPanelOpen(BuildingTypesEnum buildingType)
    {
        if (buildingType == BuildingTypesEnum.CloningLab)
        {
            return menuController.menuControllerCloning.cloningLabPanel.activeSelf;
        }
        return false;
    }

    public void ToggleGenomeInventroyHighlights(bool active)
    {
    }

    public void ToggleCompileGeneticSequenceButtonHighlight(bool active)
    {
        compileSequenceButtonHighlight.SetActive(active);
    }
}
