/*
 * Fills the text, colour and sprite slots of notification and outcome-panel items from game data,
 * then scrolls long messages sideways. PopulateOutcomePanel casts its object argument to a type
 * chosen by the panel type and writes into fixed indices of the item's text and image arrays. The
 * invalid-action and alert methods share one pattern: they set a localized header and icon, then
 * either start the scrolling coroutine or reset the text's x position. Each slot index used must
 * exist on the item, and the object passed must match the panel type.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PopulateNotification : MonoBehaviour
{
    /// <summary>
    /// Indexed by the rarity value worked out in the Habitat case (0 to 3), so it needs at least
    /// four sprites.
    /// </summary>
    [SerializeField] private Sprite[] rarityIcons;
    [SerializeField] private Color[] notificationColours;
    [SerializeField] private NotificationUIItem notificationUI;

    private int rarity;
    [SerializeField] private Sprite[] buildingImages;
    /// <summary>
    /// Character count at or above which alert text is scrolled rather than left still.
    /// </summary>
    private const int rightTextLimit = 34;

    [Header("Burn Time")]
    private float burnTimeRemaining;

    private InventoryItem inventoryItem;

    /// <summary>
    /// Casts o with "as", so the object must match panelType. A mismatched type gives null and
    /// fails when its members are read.
    /// </summary>
    public void PopulateOutcomePanel(InventoryItem item, OutcomePanels panelType, System.Object o)
    {
        switch (panelType)
        {
            case OutcomePanels.Fauna:

                AnimalDefinition ac = o as AnimalDefinition;
                // The fauna item reads the animal definition itself, through its
                // FaunaInventoryItem component.
                item.GetComponent<FaunaInventoryItem>().SetGenome(ac);

                break;
            case OutcomePanels.Habitat:

                Habitat.Habitant ad = o as Habitat.Habitant;

                item.textItemsTMP[0].text = Assets.SimpleLocalization.LocalizationManager.Localize(ad.AnimalDefinition.animalNameLocalisationKey); // Name
                item.textItemsTMP[1].text = ad.Population.ToString(); // Number of Animals Left
                item.textItemsTMP[2].text = Assets.SimpleLocalization.LocalizationManager.Localize(SceneReferenceController.SR.menuController.menuControllerClickableObject.FaunaRarityStrings[(int)ad.AnimalDefinition.animalRarity]); // Rarity

                // A population of zero or less marks the habitat entry in the red palette. Any
                // other count uses turquoise.
                if (ad.Population <= 0)
                {
                    item.imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.DarkRed);
                    item.imagesItems[1].color = UIStyle.Instance.GetColour(UIColours.Red);
                }
                else
                {
                    item.imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.DarkTurquoise);
                    item.imagesItems[1].color = UIStyle.Instance.GetColour(UIColours.Turquoise);
                }

                // Maps rarity to an icon index: Abundant 0, Common 1, Uncommon 2, Rare 3. Any
                // other value falls back to 0, so it shares the Abundant icon.
                switch (ad.AnimalDefinition.animalRarity)
                {
                    case AnimalRarity.Abundant:
                        rarity = 0;
                        break;

                    case AnimalRarity.Common:
                        rarity = 1;
                        break;

                    case AnimalRarity.Uncommon:
                        rarity = 2;
                        break;

                    case AnimalRarity.Rare:
                        rarity = 3;
                        break;

                    default:
                        rarity = 0;
                        break;
                }
                item.imagesItems[2].sprite = rarityIcons[rarity];
                break;

            case OutcomePanels.Cloning:

                Crew cb = o as Crew;

                // A lifespan of -1 or lower is shown as the localized "∞". Any lifespan from 0 up
                // is printed as a number.
                if (cb.crewLifespan > -1)
                {
                    item.textItems[1].text = $"{cb.crewLifespan}";
                }
                else
                {
                    item.textItems[1].text = Assets.SimpleLocalization.LocalizationManager.Localize("∞");
                }
                item.gameObjects[0].SetActive(true);

                item.textItems[0].text = $"{cb.crewFirstName} {cb.crewLastName}";
                // Slots 0 and 8 both take the specialist colour. Slot 5, slot 7 and trait text 2
                // take the trait colour, so one quality colour tints all three.
                item.imagesItems[0].color = UIStyle.Instance.GetCrewSpecialistColour(cb.crewSpecialistType);
                item.imagesItems[8].color = UIStyle.Instance.GetCrewSpecialistColour(cb.crewSpecialistType);
                item.imagesItems[1].sprite = UIStyle.Instance.GetSpecialistSprite(cb.crewSpecialistType);

                Color crewQualityColour = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(cb.trait); // quaility colours
                item.imagesItems[5].color = crewQualityColour;
                item.imagesItems[7].color = crewQualityColour;
                item.imagesItems[6].sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(cb.trait);

                item.textItems[2].text = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitText(cb.trait);
                item.textItems[2].color = crewQualityColour;
                break;

            // Both cases share the same layout. Only the second text line differs between a
            // departure and a death.
            case OutcomePanels.CrewDeath:
            case OutcomePanels.CrewLeft:
                Crew cc = o as Crew;

                // A crew member with a submarine role is reported as being on the submarine.
                // Otherwise the name of their current building module is shown.
                if (cc.crewSubmarineRole != null)
                {
                    item.textItemsTMP[0].text = Assets.SimpleLocalization.LocalizationManager.Localize("_SubmarineTechTreeNameText");
                }
                else
                {
                    item.textItemsTMP[0].text = Assets.SimpleLocalization.LocalizationManager.Localize(cc.currentBuildingModule.objectName);
                }

                if (panelType == OutcomePanels.CrewLeft)
                {
                    item.textItemsTMP[1].text = Assets.SimpleLocalization.LocalizationManager.Localize("_CrewReturned");
                }
                else
                {
                    item.textItemsTMP[1].text = Assets.SimpleLocalization.LocalizationManager.Localize("_CrewDeathLocation");
                }

                // The building sprite changes only when a module is set. With no module, image
                // slot 1 keeps whatever sprite it already had.
                if (cc.currentBuildingModule != null)
                {
                    item.imagesItems[1].sprite = SceneReferenceController.SR.prefabManager.GetBuildingSprite(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(cc.currentBuildingModule.buildingType));
                }
                break;
            case OutcomePanels.EmergencyLowFuel:

                // Ignores o and asks the power manager for the fuel days left. The value is kept
                // in a field and printed with the default float format.
                burnTimeRemaining = SceneReferenceController.SR.powerPriorityManager.GetFuelDaysRemaining();
                item.textItemsTMP[0].text = burnTimeRemaining.ToString();

                break;
            case OutcomePanels.CloningStopped:

                BuildingModule bm = o as BuildingModule;
                CloningLabModule cm = bm.cloningLabModule;
                item.textItemsTMP[0].text = Assets.SimpleLocalization.LocalizationManager.Localize(cm.GetCloneStopReason());
                // Shows the localized building name followed by its number from the building
                // manager, joined by one space.
                item.textItemsTMP[1].text = string.Format("{0} {1}", Assets.SimpleLocalization.LocalizationManager.Localize(bm.objectName), SceneReferenceController.SR.buildingManager.GetBuildingNumber(bm));

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only TypeOfInvalid.Warning gets the warning header and icon. Placement, the default, and
    /// every other value get the placement header and cancel icon.
    /// </summary>
    public void PopulateInvalid(InventoryItem item, string message, TypeOfInvalid type = TypeOfInvalid.Placement)
    {
        // Background and Icon Panel
        if (type == TypeOfInvalid.Warning)
        {
            item.textItemsTMP[0].text = Assets.SimpleLocalization.LocalizationManager.Localize("_InvalidActionNotification");
            item.imagesItems[0].sprite = UIStyle.Instance.GetSprite(UISprites.Warning);
        }
        else
        {
            item.textItemsTMP[0].text = Assets.SimpleLocalization.LocalizationManager.Localize("_InvalidPlacementNotification");
            item.imagesItems[0].sprite = UIStyle.Instance.GetSprite(UISprites.Cancel);
        }

        item.textItemsTMP[1].text = Assets.SimpleLocalization.LocalizationManager.Localize(message);

        // The length is measured after localization, so a short key can still turn into long,
        // scrolling text.
        if (item.textItemsTMP[1].text.Length >= rightTextLimit)
        {
            StartCoroutine(ScrollTextBoxHorizontally(item.textItemsTMP[1]));
        }
        else
        {
            // Puts the text back at local x 0 so a box shifted by earlier scrolling is positioned
            // normally again.
            item.textItemsTMP[1].rectTransform.localPosition = new Vector3(0, item.textItemsTMP[1].rectTransform.localPosition.y, item.textItemsTMP[1].rectTransform.localPosition.z);
        }
    }

    /// <summary>
    /// Uses the same header, icon and scroll-or-reset steps as PopulateInvalid, with the warning
    /// sprite.
    /// </summary>
    public void PopulateNegativeAlert(InventoryItem item, string message)
    {
        item.textItemsTMP[0].text = Assets.SimpleLocalization.LocalizationManager.Localize("_NegativeAlertNotification");
        item.imagesItems[0].sprite = UIStyle.Instance.GetSprite(UISprites.Warning);

        item.textItemsTMP[1].text = Assets.SimpleLocalization.LocalizationManager.Localize(message);

        if (item.textItemsTMP[1].text.Length >= rightTextLimit)
        {
            StartCoroutine(ScrollTextBoxHorizontally(item.textItemsTMP[1]));
        }
        else
        {
            item.textItemsTMP[1].rectTransform.localPosition = new Vector3(0, item.textItemsTMP[1].rectTransform.localPosition.y, item.textItemsTMP[1].rectTransform.localPosition.z);
        }
    }

    public void PopulatePositiveAlert(InventoryItem item, string message)
    {
        // Same layout as the negative alert. The icon is the checkmark sprite.
        item.textItemsTMP[0].text = Assets.SimpleLocalization.LocalizationManager.Localize("_NegativeAlertNotification");
        item.imagesItems[0].sprite = UIStyle.Instance.GetSprite(UISprites.Checkmark);
        item.textItemsTMP[1].text = Assets.SimpleLocalization.LocalizationManager.Localize(message);

        if (item.textItemsTMP[1].text.Length >= rightTextLimit)
        {
            StartCoroutine(ScrollTextBoxHorizontally(item.textItemsTMP[1]));
        }
        else
        {
            item.textItemsTMP[1].rectTransform.localPosition = new Vector3(0, item.textItemsTMP[1].rectTransform.localPosition.y, item.textItemsTMP[1].rectTransform.localPosition.z);
        }
    }

    /// <summary>
    /// Writes the message as given, with no localization and no scrolling check.
    /// </summary>
    public void PopulateThreatAlert(InventoryItem item, string message)
    {
        item.textItemsTMP[0].text = message;
    }
    /// <summary>
    /// Scrolls the text to a maximum padding of half its width on BOTH sides, resulting in maximum padding of its full width.
    /// </summary>
    private IEnumerator ScrollTextBoxHorizontally(TextMeshProUGUI notification)
    {
        // Waits so that TextMeshPro has laid out the text before its size is read below.
        yield return new WaitForFixedUpdate(); // Wait for Text Mesh to finish calculating

        // The text moves from half its width right of centre to half its width left. For a width
        // of 400 it goes from x 200 to x -200.
        Vector3 startingPos = new Vector3(notification.rectTransform.sizeDelta.x / 2, notification.transform.localPosition.y, notification.transform.localPosition.z);
        Vector3 finalPos = new Vector3(-(notification.rectTransform.sizeDelta.x / 2), notification.transform.localPosition.y, notification.transform.localPosition.z);
        notification.transform.localPosition = startingPos;

        yield return new WaitForSecondsRealtime(1.5f);
        float speed = 25f;

        // Step is the fraction of the path covered per iteration. For example, 25 / 400 × 0.02
        // (with a fixed delta of 0.02) is 0.00125, so the loop runs about 800 times.
        float step = speed / (startingPos - finalPos).magnitude * Time.fixedDeltaTime;
        float t = 0;

        while (t <= 1.0f)
        {
            // On the last pass t can pass 1. Vector3.Lerp clamps t, so the text never goes past
            // finalPos.
            t += step; // Goes from 0 to 1, incrementing by step each time
            notification.transform.localPosition = Vector3.Lerp(startingPos, finalPos, t); // Move text
            // Waits step seconds of real time, so timescale changes do not pause the scroll. Each
            // wait still takes at least one frame.
            yield return new WaitForSecondsRealtime(step); // Wait for a bit
        }

        notification.transform.localPosition = finalPos; // Make sure it reaches the exact destination and nothing funky happens

        yield return new WaitForSecondsRealtime(1.5f);

        // Starts a fresh copy of this routine after the pause. The text jumps back to the right
        // and scrolls again for as long as this component keeps running coroutines.
        StartCoroutine(ScrollTextBoxHorizontally(notification));
    }
}
