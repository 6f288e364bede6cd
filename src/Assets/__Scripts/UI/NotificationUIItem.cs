/*
 * Shows one pooled notification card. PopulateNotification resets the panels, then runs the branch
 * for the given OutcomePanels kind: it sets the title and detail texts, tints the accent images,
 * picks an icon, and may enable one outcome panel and fill it through the PopulateNotification
 * component. The payload's type depends on the kind, such as AnimalDefinition for Fauna, Habitat
 * for Habitat, Crew for crew deaths, List<string> for Beacon and string for alerts. Ten seconds
 * later the card returns itself to the pool set by SetPool, and ThreatAttackingAlert shows a
 * separate threat variant under its own pool key.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Assets.SimpleLocalization;
using TMPro;

public class NotificationUIItem : MonoBehaviour
{
    /// <summary>
    /// Cached from UIStyle.Instance at the start of each PopulateNotification call, so every branch
    /// reads the same style object.
    /// </summary>
    private UIStyle uiStyle;
    /// <summary>
    /// Indexed by an OutcomePanels value cast to int, as the Fauna, Habitat and emergency branches
    /// do. Entries may be null, which is why both reset loops check each entry before hiding it.
    /// </summary>
    [SerializeField, EnumListLookup(typeof(OutcomePanels))] private List<GameObject> outcomePanels = new List<GameObject>(0);

    [SerializeField, Header("Notification Elements")] private PopulateNotification populateNotification;
    [SerializeField] private GameObject mainPanel;
    public GameObject alertOutcomePanel;
    public Image alertOutcomeImage;
    /// <summary>
    /// Slots 0 and 2 are the accent images whose colour marks the category, and slot 1 is the icon
    /// whose sprite changes and is tinted black.
    /// </summary>
    public Image[] notificationPanelImages;
    /// <summary>
    /// Slot 0 holds the title and slot 1 the detail line in every branch that sets text.
    /// </summary>
    public TextMeshProUGUI[] notificationPanelTexts;
    /// <summary>
    /// Holds the InventoryItem that each outcome panel is filled through. The emergency branches
    /// pick it by the enum value cast to int, and the other branches use fixed indices.
    /// </summary>
    [SerializeField, EnumListLookup(typeof(OutcomePanels))] private InventoryItem[] outcomePanelInventories;

    public RectTransform rect;
    /// <summary>
    /// Set through SetPool. While it is null, DestroyNotification and DestroyThreatAlert do
    /// nothing, so the card stays on screen.
    /// </summary>
    private SimpleObjectPooler pooler;

    private Transform positionToSendCamera;

    public Sprite[] notificationImages;
    [SerializeField] private Color[] notificationColours;

    [Header("Threat")]
    public GameObject threatPanel;

    [SerializeField] private RectTransform rightTextStartingPosition;

    [Header("UI Rebuilding")]
    /// <summary>
    /// In some cases, ContentResizes fail to update the UI immediately, need to do it directly.
    /// </summary>
    [SerializeField] private RectTransform[] layoutsToRebuild;

    [Header("Button for Action")]
    public Button actionButton;

    public enum NotificationType
    {
        NegativeAlert, PositiveAlert, NeutralAlert
    }
    /// <summary>
    /// Only one branch below matches a given notificationType, except CrewDeath and CrewLeft, which
    /// share one. The default of Invalid means a call with just a string payload shows an
    /// invalid-placement or warning alert.
    /// </summary>
    public void PopulateNotification(System.Object o, OutcomePanels notificationType = OutcomePanels.Invalid)
    {
        // The card is pooled and reused, so listeners from its last use, such as a habitat's
        // camera jump, are cleared before any branch adds a new one.
        actionButton.onClick.RemoveAllListeners();

        // The rebuild is forced first so that the text position read two lines down comes from a
        // finished layout.
        RebuildUI();

        uiStyle = UIStyle.Instance;

        // Copies the detail text's current position into rightTextStartingPosition.
        rightTextStartingPosition.localPosition = notificationPanelTexts[1].rectTransform.localPosition;

        // Hides every outcome panel, then the alert and threat panels, leaving only the main panel
        // visible. Panels from a previous use therefore stay hidden unless this call's branch
        // enables them.
        for (int i = 0; i < outcomePanels.Count; i++)
        {
            if (outcomePanels[i] != null)
            {
                outcomePanels[i].SetActive(false);
            }
        }

        alertOutcomePanel.SetActive(false);
        threatPanel.SetActive(false);
        mainPanel.SetActive(true);

        if (notificationType == OutcomePanels.Fauna)
        {
            // The payload is an AnimalDefinition, and its genome specialist colour tints both
            // accent images.
            AnimalDefinition ac = o as AnimalDefinition;

            Color genomeColour = UIStyle.Instance.GetCrewSpecialistColour(ac.genomeData.genomeSpecialistType);

            notificationPanelTexts[0].text = LocalizationManager.Localize("_FaunaTrapNotification");
            notificationPanelTexts[1].text = LocalizationManager.Localize("_FaunaCapturedNotification");
            notificationPanelImages[0].color = genomeColour;
            notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.Bait);
            notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
            notificationPanelImages[2].color = genomeColour;

            // The outcome panel appears only for a species whose fauna entry is not yet marked
            // captured. Later captures of that species show just the main panel.
            if (!SceneReferenceController.SR.wildlifeManager.GetFaunaEntry(ac.animalID).hasBeenCaptured)
            {
                alertOutcomePanel.SetActive(true);
                outcomePanels[(int)notificationType].gameObject.SetActive(true);
                // This branch enables the enum-indexed panel but fills it through inventory slot
                // 0.
                populateNotification.PopulateOutcomePanel(outcomePanelInventories[0], OutcomePanels.Fauna, o);
            }
        }



        if (notificationType == OutcomePanels.Habitat)
        {
            // The payload is a Habitat, but only its habitant is handed to the outcome panel.
            Habitat habitat = o as Habitat;
            Habitat.Habitant ad = habitat.habitant;

            notificationPanelTexts[0].text = LocalizationManager.Localize("_HabitatNotification");
            // A population of exactly 1 picks the critical text, and any other value, for example
            // 0 or 3, picks the depleted text.
            notificationPanelTexts[1].text = LocalizationManager.Localize(ad.Population == 1 ? "_HabitatCriticalNotification" : "_HabitatDepletedNotification");


            notificationPanelImages[0].color = uiStyle.GetColour(UIColours.Pink);
            notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.Bait);
            notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
            notificationPanelImages[2].color = uiStyle.GetColour(UIColours.ResourceOrange);


            alertOutcomePanel.SetActive(true);
            alertOutcomeImage.color = uiStyle.GetColour(UIColours.Red);
            outcomePanels[(int)notificationType].gameObject.SetActive(true);
            populateNotification.PopulateOutcomePanel(outcomePanelInventories[1], OutcomePanels.Habitat, ad);

            // The lambda captures this habitat, so the action button moves the camera to it until
            // the listeners are cleared on the card's next use.
            actionButton.onClick.AddListener(() =>
            {
                SceneReferenceController.SR.cameraController.SendCameraToPosition(habitat.gameObject.transform);
            });

        }

        // A CloneInfo payload only sets the header, plus the failure text and red tint when its
        // state is Failed. Any other payload shows the completion panel and is passed to
        // PopulateOutcomePanel, whose Cloning case reads it as a Crew.
        if (notificationType == OutcomePanels.Cloning)
        {

            notificationPanelTexts[0].text = LocalizationManager.Localize("_CloningNotification");
            notificationPanelImages[0].color = uiStyle.GetColour(UIColours.Turquoise);
            notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.Gene);
            notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
            notificationPanelImages[2].color = uiStyle.GetColour(UIColours.Turquoise);



            if (o is CloneInfo)
            {
                CloneInfo ci = o as CloneInfo;

                if (ci.cloneState == CloneStates.Failed)
                {
                    notificationPanelTexts[1].text = LocalizationManager.Localize("_CloningFailedNotification");
                    notificationPanelImages[2].color = uiStyle.GetColour(UIColours.Red);
                }
            }
            else
            {
                notificationPanelTexts[1].text = LocalizationManager.Localize("_CloningCompleteNotification");
                notificationPanelImages[2].color = uiStyle.GetColour(UIColours.DAFFEA);


                alertOutcomePanel.SetActive(true);
                alertOutcomeImage.color = uiStyle.GetColour(UIColours.Grey);
                outcomePanels[(int)notificationType].gameObject.SetActive(true);
                populateNotification.PopulateOutcomePanel(outcomePanelInventories[2], OutcomePanels.Cloning, o);
            }
        }

        // The payload is passed through unchanged, and the outcome panel's CloningStopped case
        // reads it as a BuildingModule.
        if (notificationType == OutcomePanels.CloningStopped)
        {

            notificationPanelTexts[0].text = LocalizationManager.Localize("_CloningNotification");
            notificationPanelImages[0].color = uiStyle.GetColour(UIColours.Turquoise);
            notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.Gene);
            notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
            notificationPanelTexts[1].text = LocalizationManager.Localize("_CloningStoppedNotification");
            notificationPanelImages[2].color = uiStyle.GetColour(UIColours.Red);


            alertOutcomePanel.SetActive(true);
            alertOutcomeImage.color = uiStyle.GetColour(UIColours.Grey);
            outcomePanels[(int)notificationType].gameObject.SetActive(true);
            populateNotification.PopulateOutcomePanel(outcomePanelInventories[13], OutcomePanels.CloningStopped, o);


        }

        // Both emergency branches pick the panel and the inventory by the enum value cast to int,
        // and they pass the payload through unchanged.
        if (notificationType == OutcomePanels.EmergencyLowFuel)
        {


            notificationPanelTexts[0].text = LocalizationManager.Localize("_EmergencyModeNotification");
            notificationPanelTexts[1].text = LocalizationManager.Localize("_ActivateEmergencyModeNotification");
            notificationPanelImages[0].color = UIStyle.Instance.GetColour(UIColours.Red);
            notificationPanelImages[1].sprite = UIStyle.Instance.GetSprite(UISprites.Fuel);
            notificationPanelImages[1].color = UIStyle.Instance.GetColour(UIColours.Black);
            notificationPanelImages[2].color = UIStyle.Instance.GetColour(UIColours.Red);

            alertOutcomePanel.SetActive(true);
            alertOutcomeImage.color = UIStyle.Instance.GetColour(UIColours.DarkRed);
            outcomePanels[(int)notificationType].gameObject.SetActive(true);
            populateNotification.PopulateOutcomePanel(outcomePanelInventories[(int)notificationType], notificationType, o);

        }

        // Uses the same layout as the low-fuel branch, with the suffocating title and the oxygen
        // icon.
        if (notificationType == OutcomePanels.EmergencyCrewSuffocating)
        {


            notificationPanelTexts[0].text = LocalizationManager.Localize("_EmergencyModeSuffocatingNotification");
            notificationPanelTexts[1].text = LocalizationManager.Localize("_ActivateEmergencyModeNotification");
            notificationPanelImages[0].color = UIStyle.Instance.GetColour(UIColours.Red);
            notificationPanelImages[1].sprite = UIStyle.Instance.GetSprite(UISprites.Oxygen);
            notificationPanelImages[1].color = UIStyle.Instance.GetColour(UIColours.Black);
            notificationPanelImages[2].color = UIStyle.Instance.GetColour(UIColours.Red);

            alertOutcomePanel.SetActive(true);
            alertOutcomeImage.color = UIStyle.Instance.GetColour(UIColours.DarkRed);
            outcomePanels[(int)notificationType].gameObject.SetActive(true);
            populateNotification.PopulateOutcomePanel(outcomePanelInventories[(int)notificationType], notificationType, o);

        }

        if (notificationType == OutcomePanels.Invalid)
        {
            // combined invalid placement and negative alert, only use the invalid placement notification

            outcomePanels[5].SetActive(true);

            // Only a string payload fills the panel. The two placement keys get the Placement
            // header and cancel icon, and any other key gets the Warning header and warning icon.
            if (o is string)
            {
                string s = o as string;
                if (s == "_AlertYouCannotBuildInTheDarknessText" || s == "_AlertInvalidPlacementLocationText")
                {
                    populateNotification.PopulateInvalid(outcomePanelInventories[5], s, TypeOfInvalid.Placement);
                }
                else
                {
                    populateNotification.PopulateInvalid(outcomePanelInventories[5], s, TypeOfInvalid.Warning);
                }
            }
        }

        if (notificationType == OutcomePanels.CrewDeath || notificationType == OutcomePanels.CrewLeft)
        {
            // The title is the crew member's first and last name, and the detail is localized from
            // their death-type key. The location details go through panel and inventory slot 3.
            Crew cc = o as Crew;

            notificationPanelTexts[0].text = cc.crewFirstName + " " + cc.crewLastName;
            notificationPanelTexts[1].text = LocalizationManager.Localize(cc.crewDeathTypeLocalizationKey);

            notificationPanelImages[0].color = uiStyle.GetColour(UIColours.Red);
            notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.Death);
            notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
            notificationPanelImages[2].color = uiStyle.GetColour(UIColours.Red);

            alertOutcomePanel.SetActive(true);
            outcomePanels[3].SetActive(true);
            populateNotification.PopulateOutcomePanel(outcomePanelInventories[3], notificationType, cc);
        }

        if (notificationType == OutcomePanels.Beacon)
        {
            // The payload is a List<string>: element 0 is the category (FUEL, ORE, HABITAT or
            // POINTOFINTEREST) and element 1 is the count as text. No outcome panel is enabled for
            // beacons.
            List<string> s = o as List<string>;

            if (s[0] == "FUEL")
            {
                notificationPanelImages[0].color = uiStyle.GetColour(UIColours.FuelOrange);
                notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.Fuel);
                notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
                notificationPanelImages[2].color = uiStyle.GetColour(UIColours.FuelOrange);
            } else if (s[0] == "ORE")
            {
                notificationPanelImages[0].color = uiStyle.GetColour(UIColours.ResourceOrange);
                notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.Resource);
                notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
                notificationPanelImages[2].color = uiStyle.GetColour(UIColours.ResourceOrange);
            } else if (s[0] == "HABITAT")
            {
                notificationPanelImages[0].color = uiStyle.GetColour(UIColours.Pink);
                notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.Fauna);
                notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
                notificationPanelImages[2].color = uiStyle.GetColour(UIColours.Pink);
            } else if (s[0] == "POINTOFINTEREST")
            {
                notificationPanelImages[0].color = uiStyle.GetColour(UIColours.Turquoise);
                notificationPanelImages[1].sprite = uiStyle.GetSprite(UISprites.PoI);
                notificationPanelImages[1].color = uiStyle.GetColour(UIColours.Black);
                notificationPanelImages[2].color = uiStyle.GetColour(UIColours.Turquoise);
            }

            // The title key is the category with an underscore prefix, so "ORE" becomes "_ORE".
            notificationPanelTexts[0].text = LocalizationManager.Localize($"_{s[0]}");
            // The count is compared as a string. "1" takes the singular key, and anything else,
            // for example "3", takes the plural key with the count passed as an argument.
            if (s[1] == "1")
            {
                notificationPanelTexts[1].text = LocalizationManager.Localize("_SingleFoundNotifications",s[1]);
            }
            else
            {
                notificationPanelTexts[1].text = LocalizationManager.Localize("_ItemsFoundNotificationsAlert", s[1]);
            }
        }


        // Negative, Positive, Biome and Threat show only their outcome panel, filled from a string
        // payload. Negative reuses the invalid alert's slot 5, and Positive and Biome share slot
        // 6.
        if (notificationType == OutcomePanels.Negative)
        {
            outcomePanels[5].SetActive(true);
            string s = o as string;
            populateNotification.PopulateNegativeAlert(outcomePanelInventories[5], s);
        }


        if (notificationType == OutcomePanels.Positive)
        {
            outcomePanels[6].SetActive(true);
            string s = o as string;
            populateNotification.PopulatePositiveAlert(outcomePanelInventories[6], s);
        }

        if (notificationType == OutcomePanels.Biome)
        {
            outcomePanels[6].SetActive(true);
            string s = o as string;
            populateNotification.PopulatePositiveAlert(outcomePanelInventories[6], s);
        }

        if (notificationType == OutcomePanels.Threat)
        {
            outcomePanels[7].SetActive(true);
            string s = o as string;
            populateNotification.PopulateThreatAlert(outcomePanelInventories[7], s);
        }


        // Whichever branch ran, the card goes back to the "Notification" pool ten seconds later.
        // The closing rebuild then settles the layout around the new content.
        Invoker.InvokeDelayed(DestroyNotification, 10f);
        RebuildUI();
    }

    /// <summary>
    /// Turns the card into the threat variant: every outcome panel, the main panel and the alert
    /// panel are hidden, and only threatPanel is shown. Its ten-second return uses the
    /// "ThreatInformation" pool key instead of "Notification".
    /// </summary>
    public void ThreatAttackingAlert()
    {
        for (int i = 0; i < outcomePanels.Count; i++)
        {
            if (outcomePanels[i] != null)
            {
                outcomePanels[i].SetActive(false);
            }
        }

        mainPanel.SetActive(false);
        alertOutcomePanel.SetActive(false);
        threatPanel.SetActive(true);

        Invoker.InvokeDelayed(DestroyThreatAlert, 10f);
        RebuildUI();
    }

    /// <summary>
    /// Must be called before the card can return itself to a pool.
    /// </summary>
    public void SetPool(SimpleObjectPooler _pooler)
    {
        pooler = _pooler;
    }

    public void DestroyNotification()
    {
        // The key must match the pool this card was taken from. With no pooler set, the card is
        // left where it is.
        pooler?.ReturnObjectToPool("Notification", gameObject);
    }

    private void DestroyThreatAlert()
    {
        pooler?.ReturnObjectToPool("ThreatInformation", gameObject);
    }

    public void SendCameraToLocation()
    {
        // Does nothing while positionToSendCamera is null.
        if (positionToSendCamera != null)
        {
            SceneReferenceController.SR.cameraController.SendCameraToPosition(positionToSendCamera);

        }
    }

    private void RebuildUI()
    {
        // UI needs an immediate rebuild after adding the notification as layouts do not immediately complete.
        for (int i=0;i<layoutsToRebuild.Length;i++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutsToRebuild[i]);
        }
    }
}
