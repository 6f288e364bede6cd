using System.Collections.Generic;
using PrimeTween;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public partial class MenuControllerClickableObject : MonoBehaviour, IInitialise
{
    public int frameBuffer = 30; // How many frames we should wait to update the section below as well as locking clicks.

    public List<Sprite> allCrewSkillImages = new(); // Links skill IDs to their sprites.
    /// <summary>
    /// Capacity 0 only sets the starting buffer; since the field is public, Unity serializes it and
    /// inspector contents replace this empty list.
    /// </summary>
    public List<SubFactoryConstruction> buildSubs = new(0);
    [SerializeField]
    private List<SharedButtonBehaviour> allCrewSortingTypes = new();
    [Header("Internal Crew Assignment")]
    [SerializeField]
    private List<InternalCrewAssignment> internalCrewSlots = new(0);
    public List<CrewDefaultVital> allCrewVitalUIElements = new();
    [SerializeField]
    private List<ResourceListingBehaviour> allResourceListingBehaviours = new();
    [Header("Multiselect")]
    [SerializeField]
    private List<Button> multiselectNameButtons = new();
    [SerializeField]
    private List<Text> multiselectNameTexts = new();
    [Header("Crew Scroll View Lists")]
    public List<CrewDisplayUIObject> allAvailableCrewScrollViewItems = new(); // Links to all crew appearing in the crew scroll menu. Pass through to each object and call update for every crew.
    [SerializeField]
    private List<Crew> allAvailableCrew = new(); // A list of all Crew appearing in the scroll view.
    /// <summary>
    /// Private without SerializeField, so Unity never serializes it and it starts empty whenever
    /// the component is created.
    /// </summary>
    private List<GameObject> activeDroneSlots = new();
    public List<string> sonarBeaconNameKeys = new();
    public List<string> sonarBeaconDensityKeys = new();
    [SerializeField]
    private List<RectTransform> constructionUI = new(0); // Holds all potential parent objects that are construction sites.
    public List<string> FaunaRarityStrings = new();
    private List<CrewListingInfo> SpecialistCrewList = new();
    /// <summary>
    /// Starts at -2, a value distinct from the -1 start of the brig slot fields below.
    /// </summary>
    private int currentBrigScreen = -2;
    private int currentHoveredBrigSlot = -1;
    private int currentlySelectedBrigSlot = -1;
    private List<AnimalTypeListing> currentBaitList = new();

    public delegate void UpdatePanel();
}
