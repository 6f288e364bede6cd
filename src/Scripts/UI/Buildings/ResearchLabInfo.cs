/*
 * Fills one row of a research building's info panel, either for the research lab itself or for one
 * of its attachments. SetResearchLabInfo stores the lab and shows its output.
 * SetResearchresearchAttachmentModuleInfo then reuses that stored lab to show how much research
 * data the attachment adds, and picks an icon and colours for it.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResearchLabInfo : MonoBehaviour
{
    public ResearchModuleInfoDisplay researchModuleInfoDisplay;
    public GameObject parentGameObject;
    public Image iconImage, iconBackgroundImage;
    public TextMeshProUGUI researchLabNameText, researchLabRDOutputText, researchLabEffectorText;

    [HideInInspector]
    public ResearchModule researchModule;
    [HideInInspector]
    public ResearchAttachmentModule attachmentModule;

    public void SetResearchLabInfo(ResearchModule _researchModule)
    {
        researchModule = _researchModule;
        researchLabNameText.text = LocalizationManager.Localize(researchModule.buildingModule.objectName); ;
        // Output shown is the base research per day scaled by the building score, rounded to a
        // whole number.
        researchLabRDOutputText.text = "+" + Mathf.Round(researchModule.BaseSciencePerDay * researchModule.BuildingScoreMultiplier());            
    }

    public void SetResearchresearchAttachmentModuleInfo(ResearchAttachmentModule _attachmentModule)
    {
        attachmentModule = _attachmentModule;
        researchLabNameText.text = LocalizationManager.Localize(attachmentModule.attachmentBuildingModule.objectName); ;

        // Reads the stored researchModule, so SetResearchLabInfo must have been called on this
        // instance first.
        float baseRDOutput = researchModule.BaseSciencePerDay * researchModule.BuildingScoreMultiplier();

        iconImage.sprite = UIStyle.Instance.GetSprite(UISprites.Research);
        iconImage.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
        iconBackgroundImage.color = UIStyle.Instance.GetColour(UIColours.Grey);

        // A non-zero multiplier wins over flatRate. If both are zero, both texts keep whatever
        // they showed before.
        if (attachmentModule.baseResearchMultiplier != 0)
        {
            researchLabEffectorText.text = "x" + attachmentModule.baseResearchMultiplier;
            // Only the extra output is shown, with each side rounded on its own. For example, base
            // 10 and multiplier 0.5 give round(15) - round(10) = +5.
            float outputChange = Mathf.Round(baseRDOutput * (1f + attachmentModule.baseResearchMultiplier)) - Mathf.Round(baseRDOutput);
            researchLabRDOutputText.text = "+" + outputChange;
        }
        else if(attachmentModule.flatRate != 0)
        {
            researchLabEffectorText.text = "+" + attachmentModule.flatRate;
            // The flat rate is scaled by the same building score as the lab's own output.
            researchLabRDOutputText.text = "+" + Mathf.Round(attachmentModule.flatRate * researchModule.BuildingScoreMultiplier());
        }

        // An effector replaces the research icon and overwrites the effector text set above. Other
        // categories keep the research styling.
        if (attachmentModule.effectorAttachmentModule != null)
        {
            switch (attachmentModule.effectorAttachmentModule.researchAttachmentEffectorCategory)
            {
                case EffectorAttachmentModule.ResearchAttachmentEffectorCategory.Power:
                    iconImage.sprite = UIStyle.Instance.GetSprite(UISprites.Power);
                    iconImage.color = UIStyle.Instance.GetColour(UIColours.PowerYellow);
                    iconBackgroundImage.color = UIStyle.Instance.GetColour(UIColours.DarkPowerYellow);
                    // multiplierValue is a fraction, so 0.2 shows as "-20%".
                    researchLabEffectorText.text = "-" + attachmentModule.effectorAttachmentModule.multiplierValue * 100f + "%";
                    break;
                case EffectorAttachmentModule.ResearchAttachmentEffectorCategory.CaptureRate:
                    iconImage.sprite = UIStyle.Instance.GetSprite(UISprites.Fauna);
                    iconImage.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                    iconBackgroundImage.color = UIStyle.Instance.GetColour(UIColours.DarkGreen);
                    researchLabEffectorText.text = "+" + attachmentModule.effectorAttachmentModule.multiplierValue * 100f + "%";
                    break;
            }
        }
    }
}
