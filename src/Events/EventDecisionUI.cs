/*
 * Recolours two groups of UI graphics between a normal and a disabled palette: every graphic in
 * the muted list takes the muted colour of the chosen state, and every graphic in the full list
 * takes the full colour. Nothing is stored, so the last call decides the look.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventDecisionUI : MonoBehaviour
{
    [SerializeField] private List<Graphic> mutedColorGraphics = null;
    [SerializeField] private List<Graphic> fullColorGraphics = null;

    [SerializeField] private Color mutedColorNormal;
    [SerializeField] private Color fullColorNormal;
    [SerializeField] private Color mutedColorDisabled;
    [SerializeField] private Color fullColorDisabled;

    public void SetToNormalColors()
    {
        foreach (Graphic graphic in mutedColorGraphics)
        {
            graphic.color = mutedColorNormal;
        }

        foreach (Graphic graphic in fullColorGraphics)
        {
            graphic.color = fullColorNormal;
        }
    }

    public void SetToDisabledColors()
    {
        foreach (Graphic graphic in mutedColorGraphics)
        {
            graphic.color = mutedColorDisabled;
        }

        foreach (Graphic graphic in fullColorGraphics)
        {
            graphic.color = fullColorDisabled;
        }
    }
}
