/*
 * Adds or removes research data by the signed outcomeAmount. IsRequirementsMet gates only negative
 * amounts and updates optionAvailabilityText. TriggerOutcome picks the positive or negative reward
 * text.
 */
using Assets.SimpleLocalization;

public class ResearchDataOutcome : EventOutcome
{
    public override bool IsRequirementsMet()
    {
        optionAvailabilityText = LocalizationManager.Localize("_IsSelectableOutcomes");
        if (outcomeAmount < 0)
        {
            // E.g. outcomeAmount -50 needs TotalResearchData of 50 or more.
            if (SceneReferenceController.SR.techTreeController.TotalResearchData >= outcomeAmount * -1)
                return true;

            optionAvailabilityText = LocalizationManager.Localize("_FailedRequirementDefaultText");
            return false;
        }

        return true;
    }

    public override void TriggerOutcome(string eventName)
    {
        isResearchOutcome = true;
        defaultSpriteForMissionRewards = UIStyle.Instance.GetSprite(UISprites.Research);
        if (outcomeAmount >= 0)
        {
            outcomeDescription = LocalizationManager.Localize("_ResearchDataMissionReward");
        }
        else
        {
            outcomeDescription = LocalizationManager.Localize("_ResearchDataNegativeMissionReward");
        }

        SceneReferenceController.SR.techTreeController.AddResearchData(outcomeAmount);
    }
}
