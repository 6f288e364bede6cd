/*
 * Drives building panel animations through Animator bool parameters, and moves a dissolve level on
 * the engineering panel's material every frame. ActivateMaskedUIPanel reacts only to the
 * engineering panel type: it resets the step size and picks the direction. LateUpdate then shifts
 * the level between 0.48 and about 0 and writes it to the material's _Level property. Start must
 * run first so that the material reference exists.
 */
using UnityEngine;
using PrimeTween;
using UnityEngine.UI;

public class CanvasAnimController : MonoBehaviour
{
    private float pyramidDissolveFloat = 0.48f;
    private float dissolveShifter = 0.005f;
    public Animator buildingCanvasAnim;
    public Animator individualBuildingCanvasAnim;
    int onHash = Animator.StringToHash("On");
    int buildingChildPanelOnHash = Animator.StringToHash("BuildingChildPanelOn");
    int individualBuildingPanelOnHash = Animator.StringToHash("IndividualBuildingPanelOn");
    bool showPyramidDissolve = false;
    private Material pyramidEngineeringPanelDissolve;
    public Image pyramidEngineeringPanel;

    void Start()
    {
        pyramidEngineeringPanelDissolve = pyramidEngineeringPanel.materialForRendering;
    }

    public void ActivateMaskedUIPanel(UIPanelsEnum currentUIPanelType, bool onOff)
    {
        switch (currentUIPanelType)
        {
            case UIPanelsEnum.BuildingUI_Engineering:
                dissolveShifter = 0.005f;
                showPyramidDissolve = onOff;
                break;
        }
    }

    void LateUpdate()
    {
        if (showPyramidDissolve)
        {
            // While showing, the level drops by the step each frame until it is no longer above 0.
            // The step shrinks slowly, so the last step can take the level slightly below 0.
            if (pyramidDissolveFloat > 0)
            {
                pyramidDissolveFloat -= dissolveShifter;
                if (dissolveShifter > 0.001f) dissolveShifter -= 0.000001f;
            }
        }
        else
        {
            // While hiding, the level climbs back toward 0.48 with a step that grows each frame,
            // so the level can end slightly above 0.48.
            if (pyramidDissolveFloat < 0.48f)
            {
                pyramidDissolveFloat += dissolveShifter;
                dissolveShifter += 0.00001f;
            }
        }
        pyramidEngineeringPanelDissolve.SetFloat("_Level", pyramidDissolveFloat);
    }

    public void ToggleBuilidngCanvas(bool on)
    {
        if (on)
        {
            buildingCanvasAnim.SetBoolParam(onHash, true);
        }
        else
        {
            // Closing the main canvas also clears the child-panel flag, so the child panel is not
            // left flagged on.
            buildingCanvasAnim.SetBoolParam(onHash, false);
            buildingCanvasAnim.SetBoolParam(buildingChildPanelOnHash, false);
        }
    }

    public void ToggleBuilidngChildCanvas(bool on)
    {
        if (on)
        {
            buildingCanvasAnim.SetBoolParam(buildingChildPanelOnHash, true);
        }
        else
        {
            buildingCanvasAnim.SetBoolParam(buildingChildPanelOnHash, false);
        }
    }

    public void ToggleIndividualBuildingCanvas(bool on)
    {
        if (on)
        {
            individualBuildingCanvasAnim.SetBoolParam(individualBuildingPanelOnHash, true);
        }
        else
        {
            individualBuildingCanvasAnim.SetBoolParam(individualBuildingPanelOnHash, false);
        }
    }
}
