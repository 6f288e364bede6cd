/*
 * Switches between cloning result tabs with a repeat toggle: false shows tab 0, true shows tab 1,
 * and the toggle animator's On flag follows the same value. A tab is enabled only when its index
 * matches, which recolours its header and shows its panel.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CloningExpectedResultsUI : MonoBehaviour
{
    [SerializeField]
    private List<CloningLabTabInfo> tabs;
    [SerializeField] 
    private Animator toggleAnimator;

    [SerializeField] private Color onTabColour;
    [SerializeField] private Color offTabColour;
    
    private static readonly int On = Animator.StringToHash("On");
    
    public void SetRepeat(bool repeat)
    {
        SetTab(repeat ? 1 : 0);
        toggleAnimator.SetBool(On, repeat);
    }

    private void SetTab(int tabIndex)
    {
        for (int i = 0; i < tabs.Count; ++i)
        {
            SetTabEnabled(tabs[i], tabIndex == i);
        }
    }

    private void SetTabEnabled(CloningLabTabInfo tab, bool enabled)
    {
        tab.headerImage.color = enabled ? onTabColour : offTabColour;
        tab.panel.SetActive(enabled);
    }
}
