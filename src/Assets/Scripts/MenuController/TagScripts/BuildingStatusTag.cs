/*
 * Drives one building's status tag. On creation it hands its image parts to the status-tag menu
 * controller, resets colours and text, hides every icon in allTags, and then turns on the single
 * icon that matches tagInformation.tagStatus. An under-construction tag also fills a progress
 * image from the building's construction amount. An air-quality tag shows the modifier's magnitude
 * as a percentage, coloured by its sign. On destroy it unregisters from the controller's two tag
 * lists and destroys objectTagGameObject.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildingStatusTag : UITag
{
    public GameObject objectTagGameObject;

    public GameObject bgGameObject;
    public GameObject arrowGameObject;

    //Sprite
    public Image objectTagImage;
    public Image objectTagImageBackground;
    public Image objectTagImageFrame;

    public Sprite repairSprite;

    public Material repairSpriteMaterial;
    [SerializeField] GameObject[] allTags;
    [SerializeField] GameObject waitingForResources;
    [SerializeField] GameObject underConstructionTag;
    [SerializeField] GameObject noPower;
    [SerializeField] GameObject noPowerline;
    [SerializeField] GameObject noOxygen;
    [SerializeField] GameObject noCrew;
    [SerializeField] GameObject unpoweredTag;
    [SerializeField] GameObject buildingDamagedTag;
    [SerializeField] GameObject buildingDestroyedTag;
    [SerializeField] GameObject noBaitTag;
    [SerializeField] GameObject noMiningRelaysTag;
    [SerializeField] GameObject underAttackTag;
    [SerializeField] GameObject heatDamage;
    [SerializeField] GameObject lightOff;
    [SerializeField] GameObject positiveAirQuality;
    [SerializeField] GameObject negativeAirQuality;
    [SerializeField] Image constructionProgress;
    public Transform fakeParent;

    private Vector3 _positionOffset;
    private Quaternion _rotationOffset;

    public GameObject repairingPanel;
    public TMP_Text repairPercentageText;
    public RectTransform repairPercentageRectTransform;

    /// <summary>
    /// Removes this tag from both of the controller's lists so neither list keeps a destroyed tag.
    /// objectTagGameObject is destroyed explicitly here.
    /// </summary>
    public void OnDestroy()
    {
        SceneReferenceController.SR.menuController.menuControllerStatusTags.allTags.Remove(this);
        SceneReferenceController.SR.menuController.menuControllerStatusTags.allBuildingStatusTags.Remove(this);
        Destroy(objectTagGameObject);
    }

    public override void OnCreation(TagInformation tagInformation)
    {

        SceneReferenceController.SR.menuController.menuControllerStatusTags.SetStatusTagImageParent(objectTagGameObject, objectTagImageFrame.gameObject, objectTagImageBackground.gameObject);
        // The defaults are set before the status branch so that the air-quality branch can
        // override the icon colour and text colour and show the percentage text.
        bgGameObject.SetActive(true);
        arrowGameObject.SetActive(true);
        repairPercentageText.gameObject.SetActive(false);
        objectTagImage.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);

        repairPercentageText.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);

        // Every icon is hidden first, so afterwards only the icon picked by the branch below is
        // visible.
        foreach (GameObject tag in allTags)
        {
            tag.SetActive(false);
        }


        if (tagInformation.tagStatus == SubTagTypes.WaitingForResourcesToBeDelivered)
        {
            waitingForResources.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.UnderConstruction)
        {
            underConstructionTag.SetActive(true);
            // Fills the progress image at once, so the tag shows the current construction amount
            // from the start.
            UpdateTagInformation(tagInformation);
        }
        else if (tagInformation.tagStatus == SubTagTypes.AirQuality)
        {
            // If the tagged object has no BuildingModule, no icon or text is turned on, but the
            // background and arrow stay visible.
            BuildingModule bm = tagInformation.objectToTag.GetComponent<BuildingModule>();
            if (bm != null)
            {
                repairPercentageText.gameObject.SetActive(true);
                // A modifier of zero counts as negative, giving red and the negative icon. For
                // example, -15 shows "15%" in red with negativeAirQuality, and 20 shows "20%" in
                // the Engineers colour with positiveAirQuality.
                Color c = bm.CurrentAirQualityModifier > 0 ? UIStyle.Instance.GetColour(UIColours.Engineers) : UIStyle.Instance.GetColour(UIColours.Red);
                objectTagImage.color = c;
                repairPercentageText.color = c;
                repairPercentageText.text = $"{Mathf.Abs(bm.CurrentAirQualityModifier)}%";
                if (bm.CurrentAirQualityModifier > 0)
                {
                    positiveAirQuality.SetActive(true);
                }
                else
                {
                    negativeAirQuality.SetActive(true);
                }
            }
        }
        else if (tagInformation.tagStatus == SubTagTypes.Unpowered)
        {
            noPower.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.PowerlineRequired)
        {
            noPowerline.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.RequiresOxygen)
        {
            noOxygen.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.ManuallyPoweredDown)
        {
            unpoweredTag.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.RequiresCrew)
        {
            noCrew.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.Unlit)
        {
            lightOff.SetActive(true);
        }

        else if (tagInformation.tagStatus == SubTagTypes.BuildingDamaged)
        {
            buildingDamagedTag.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.BuildingDestoryed)
        {
            buildingDestroyedTag.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.RequiresCooling)
        {
            heatDamage.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.NoBait)
        {
            noBaitTag.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.NoMiningRelays)
        {
            noMiningRelaysTag.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.UnderAttack)
        {
            underAttackTag.SetActive(true);
        }
        else
        {
            // Any status not matched above leaves every icon off and also hides the background and
            // arrow.
            bgGameObject.SetActive(false);
            arrowGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only for UnderConstruction and ignores every other status, so it can be called with any
    /// tag information.
    /// </summary>
    public void UpdateTagInformation(TagInformation tagInformation)
    {
        if (tagInformation.tagStatus == SubTagTypes.UnderConstruction)
        {
            BuildingModule bm = tagInformation.objectToTag.GetComponent<BuildingModule>();
            // Clamp01 keeps the fill within 0 to 1, so a raw amount of 1.3 fills fully and -0.2
            // shows empty.
            constructionProgress.fillAmount = Mathf.Clamp01(bm.buildingConstructionNormalFillAmount);
        }
    }

    /// <summary>
    /// The repair panel is toggled apart from the status icons, and OnCreation never changes it.
    /// </summary>
    public void SetRepairPanel(bool set)
    {
        repairingPanel.SetActive(set);
    }
}
