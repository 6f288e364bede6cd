/*
 * Colours a crew specialist badge (icon sprite, background, text frame and label) from the shared
 * UIStyle palette according to CrewType. SetIcon paints the active look and runs from Start or
 * from SetCrewType; SetInactive paints a muted look and clears the label. The _inactive flag links
 * these: a badge dimmed before its first frame is not repainted by Start, while a later
 * SetCrewType makes it active again. The optional images and label are skipped when unassigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CrewIcon : MonoBehaviour
{
    public CrewSpecialistType CrewType;
    public bool blackIcon;
    public bool whiteText;
    [SerializeField]
    private Image icon;

    [SerializeField]
    private Image background;

    [SerializeField]
    private Image textFrame;

    [SerializeField]
    private TMP_Text text;

    /// <summary>
    /// Set by SetInactive and cleared by SetIcon, so it records which of the two looks was painted
    /// last.
    /// </summary>
    private bool _inactive;

    private void Start()
    {
        // Without this check, Start would overwrite a badge already dimmed by SetInactive, for
        // example one dimmed by SetCrewOutcomes on the same frame it was spawned, with active
        // colours.
        if (_inactive)
            return;

        SetIcon(UIStyle.Instance);
    }

    public void SetCrewType(CrewSpecialistType type)
    {
        CrewType = type;
        SetIcon(UIStyle.Instance);
    }

    public void SetText(string textValue)
    {
        text.text = textValue;
    }

    public void SetInactive()
    {
        _inactive = true;
        SetText(string.Empty);
        UIStyle uiStyle = UIStyle.Instance;

        if (icon != null)
        {
            icon.sprite = uiStyle.GetSpecialistSprite(CrewType);
        }

        if (background != null)
        {
            background.color = uiStyle.GetCrewSpecialistMutedColour(CrewType);
        }

        if (textFrame != null)
        {
            textFrame.color = uiStyle.GetCrewSpecialistMutedColour(CrewType);
        }

        if (text != null)
        {
            text.color = whiteText ? uiStyle.GetColour(UIColours.DAFFEA) : uiStyle.GetCrewSpecialistMutedColour(CrewType);
        }

        // When inactive, blackIcon changes only the icon colour, since the background and frame
        // are muted either way.
        if (blackIcon)
        {
            if (icon != null)
            {
                icon.color = uiStyle.GetColour(UIColours.Black);
            }
            return;
        }
        
        if (icon != null)
        {
            icon.color = uiStyle.GetCrewSpecialistColour(CrewType);
        }
    }

    private void SetIcon(UIStyle uistyle)
    {
        _inactive = false;

        if (icon != null)
        {
            icon.sprite = uistyle.GetSpecialistSprite(CrewType);
        }

        // In blackIcon style the badge is a black icon on a full-colour background. Otherwise the
        // icon takes the full colour and the background the muted one. The text frame is muted in
        // both styles.
        if (blackIcon)
        {
            if (icon != null)
            {
                icon.color = uistyle.GetColour(UIColours.Black);
            }

            if (background != null)
            {
                background.color = uistyle.GetCrewSpecialistColour(CrewType);
            }

            if (textFrame != null)
            {
                textFrame.color = uistyle.GetCrewSpecialistMutedColour(CrewType);
            }

            if (text != null)
            {
                text.color = whiteText ? uistyle.GetColour(UIColours.DAFFEA) : uistyle.GetCrewSpecialistColour(CrewType);
            }

            return;
        }

        if (icon != null)
        {
            icon.color = uistyle.GetCrewSpecialistColour(CrewType);
        }

        if (background != null)
        {
            background.color = uistyle.GetCrewSpecialistMutedColour(CrewType);
        }

        if (textFrame != null)
        {
            textFrame.color = uistyle.GetCrewSpecialistMutedColour(CrewType);
        }

        if (text != null)
        {
            text.color = whiteText ? uistyle.GetColour(UIColours.DAFFEA) : uistyle.GetCrewSpecialistColour(CrewType);
        }
    }
}
