/*
 * Fills the patch notes header and body from their localization keys whenever ChangePatchNotes is
 * called.
 */
using UnityEngine;
using Assets.SimpleLocalization;
using TMPro;

public class UpdatePatchNotes : MonoBehaviour
{
    public TextMeshProUGUI patchNotesText;
    public TextMeshProUGUI patchNotesHeader;

    public void ChangePatchNotes()
    {
        patchNotesHeader.text = LocalizationManager.Localize("_PatchNotesHeader");
        patchNotesText.text = LocalizationManager.Localize("_PatchNotes");
    }
}
