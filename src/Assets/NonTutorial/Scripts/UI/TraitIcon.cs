/*
 * Colours a trait's icon, background and frame from crewTraitManager and shows a percentage,
 * treating each Image as optional. With blackIcon set, the icon is drawn black and only the
 * background and frame take the trait colour; otherwise all three take it. SetInactive clears the
 * text and mutes the background and frame but leaves the icon's sprite and colour as they were.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TraitIcon : MonoBehaviour
{
    public ECATrait Trait;
    [SerializeField] private Image icon;
    [SerializeField] private Image background;
    [SerializeField] private Image frame;
    [SerializeField] private TMP_Text text;
    public bool blackIcon;

    public  void SetTrait(ECATrait trait)
    {
        if (icon != null)
        {
            icon.sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(trait);
        }

        if (blackIcon)
        {
            if (icon != null)
            {
                icon.color = UIStyle.Instance.GetColour(UIColours.Black);
            }

            if (background != null)
            {
                background.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(trait);
            }

            if (frame != null)
            {
                frame.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(trait);
            }
        }
        else
        {
            if (icon != null)
            {
                icon.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(trait);
            }

            if (background != null)
            {
                background.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(trait);
            }

            if (frame != null)
            {
                frame.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(trait);
            }
        }
    }

    public void SetValue(int value)
    {
        // Values below 1, including zero and negatives, show "< 1%"; for example 0 displays "< 1%"
        // and 37 displays "37%".
        if (value < 1)
        {
            text.text = "< 1%";
        }
        else
        {
            text.text = $"{value}%";
        }
    }

    /// <summary>
    /// The trait argument only picks the muted colour.
    /// </summary>
    public void SetInactive(ECATrait trait)
    {
        text.text = string.Empty;
        if (background != null)
        {
            background.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(trait);
        }

        if (frame != null)
        {
            frame.color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(trait);
        }
    }
}
