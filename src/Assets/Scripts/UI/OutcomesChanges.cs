/*
 * Writes an event outcome into an inventory item's text and image slots. Positive amounts get an
 * explicit plus sign, and zero or negative amounts are shown as they are.
 */
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OutcomesChanges : MonoBehaviour
{
    public void OutcomeStyleUpdates(InventoryItem outcome, EventOutcome decisionOutcomes)
    {
        // Text slot 0 holds the localized description, text slot 1 the amount and image slot 1 the
        // sprite, so the item needs at least two of each.
        outcome.textItemsTMP[0].text = LocalizationManager.Localize(decisionOutcomes.outcomeDescription);

        if (decisionOutcomes.outcomeAmount > 0)
        {
            // Example: 5 becomes "+5", -3 stays "-3", and 0 stays "0".
            outcome.textItemsTMP[1].text = $"+{decisionOutcomes.outcomeAmount}";
        }
        else
        {
            outcome.textItemsTMP[1].text = $"{decisionOutcomes.outcomeAmount}";
        }

        outcome.imagesItems[1].sprite = decisionOutcomes.defaultSpriteForMissionRewards;
    }

    public void PopulateResearchOutcome(InventoryItem item, EventOutcome eventOutcome)
    {
        if(eventOutcome.outcomeAmount > 0)
        {
            item.textItemsTMP[0].text = "+" + eventOutcome.outcomeAmount;
        }
        else
        {
            item.textItemsTMP[0].text = eventOutcome.outcomeAmount.ToString();
        }
    }
}
