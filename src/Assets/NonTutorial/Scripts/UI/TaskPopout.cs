/*
 * Drives the animator's MiniUpdateSliderOpen bool for a slide-out panel.
 */
using UnityEngine;

public class TaskPopout : MonoBehaviour
{
    public Animator animator;
    public bool isSliderOpen = false;
    int miniUpdateSliderOpenHash = Animator.StringToHash("MiniUpdateSliderOpen");
    public void ToggleSlider()
    {
        isSliderOpen = !isSliderOpen;
        animator.SetBoolParam(miniUpdateSliderOpenHash, isSliderOpen);
    }
    /// <summary>
    /// Only ToggleSlider changes isSliderOpen; OpenSlider and CloseSlider set the animator without
    /// it, and this re-applies the stored value.
    /// </summary>
    public void SetSlider()
    {
        animator.SetBoolParam(miniUpdateSliderOpenHash, isSliderOpen);
    }
    public void OpenSlider()
    {
        animator.SetBoolParam(miniUpdateSliderOpenHash, true);
    }
    public void CloseSlider()
    {
        animator.SetBoolParam(miniUpdateSliderOpenHash, false);
    }
}
