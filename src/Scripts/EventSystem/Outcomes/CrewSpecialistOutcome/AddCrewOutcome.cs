/*
 * Adds outcomeAmount crew of the configured specialist type. It sets the reward text and
 * population sprite, then shows a positive alert whose localized text receives outcomeAmount.
 */
using Assets.SimpleLocalization;

public class AddCrewOutcome : EventOutcome
{
    public CrewSpecialistType crewTypeToAdd;
    
    public override void TriggerOutcome(string eventName)
    {
        outcomeDescription = Assets.SimpleLocalization.LocalizationManager.Localize("_CrewResupplyReward");
        defaultSpriteForMissionRewards = UIStyle.Instance.GetSprite(UISprites.Population);
        SceneReferenceController.SR.crewManager.AddCrew(outcomeAmount, crewTypeToAdd);
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(
            LocalizationManager.Localize("_AddCrewOutcomeMessageText", outcomeAmount), OutcomePanels.Positive);
    }
}
