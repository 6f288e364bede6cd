/*
 * Switches a defensive tower panel between its cooldown view and its main view, following the
 * tower's state, and covers the flash-bang controls while they are locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefensiveTowerUIPanel : MonoBehaviour
{
    [SerializeField] GameObject cooldownPanel;
    [SerializeField] GameObject mainPanel;
    [SerializeField] GameObject disableFlashBangs;
    [SerializeField] Slider cooldownSlider;

    public void UpdateUI(DefensiveTowerModule defTower)
    {
        // The cover only appears with the main view, so it stays hidden during cooldown even while
        // flash-bangs are locked.
        disableFlashBangs.SetActive(!SceneReferenceController.SR.upgradeController.isFlashBangsUnlocked && !defTower.onCooldown);
        cooldownPanel.SetActive(defTower.onCooldown);
        mainPanel.SetActive(!defTower.onCooldown);
        // Outside cooldown the slider is left at its last value.
        if (defTower.onCooldown)
            cooldownSlider.value = defTower.cooldown;
    }
}
