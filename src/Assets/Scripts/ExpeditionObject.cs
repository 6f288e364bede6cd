/*
 * Describes one expedition destination: a point of interest, resource deposit, biome, habitat or
 * tumor, plus the crew it needs. It also derives difficulty, travel distance, trip time, success
 * chance and display keys. Initialize copies type data from the destination reference and then
 * fills requiredCrew. If no crew was set, that list comes from biome type or from difficulty. The
 * assigned submarine is found by scanning the exploration manager's subs for one whose module
 * points back at this object. SaveData and LoadData store references as unique ids or biome
 * indices, using "-1" for none, and resolve them again through the prefab manager and biome
 * controller.
 */
using System.Collections.Generic;
using System.Linq;
using PrimeTween;
using UnityEngine;

public class ExpeditionObject : MonoBehaviour, ISaveable
{
  [Header("Expedition Type")] public ExpeditionDestinationObjectType expeditionDestinationObjectType;
  public ExpeditionClass expeditionClass;
  public bool requireAnomalyResearchComplete;
  public bool showConfirmationDialogue;
  public bool requireLit;

  [Header("Expedition Destination Object References.")]
  public PointOfInterest destinationPointOfInterest;

  public Resource destinationResource;
  public Habitat destinationHabitat;
  public AnomalyTumor destinationTumor;

  [HideInInspector] public GameObject destinationBiomeGameObject;
  [HideInInspector] public Biome destinationBiomeScriptableObject;
  public List<CrewSpecialistType> requiredCrew;

  [HideInInspector] public ResourceType resourceType;
  [HideInInspector] public ResourceCategory resourceCategory;

  [HideInInspector]
  public PointOfInterestTypes pointOfInterestType;

  [HideInInspector]
  public PointOfInterestCategory pointOfInterestCategory;

  /// <summary>
  /// True only for a dark glows biome destination, and only once the exploration manager records
  /// that the first dark glows expedition was sent.
  /// </summary>
  public bool RequireUVMode
  {
    get
    {
      return destinationBiomeScriptableObject != null &&
             destinationBiomeScriptableObject.biomeType == BiomeTypes.DarkGlows &&
             SceneReferenceController.SR.explorationManager.firstDarkGlowsExpeditionSent;
    }
  }

  /// <summary>
  /// Counts entries, so a specialist counts the same as a basic crew member here, unlike the
  /// weighting in ChanceOfSuccess.
  /// </summary>
  [HideInInspector] public int requiredCrewTotalAmmount => requiredCrew.Count;

  /// <summary>
  /// Linear search on every read. SubAssigned, ChanceOfSuccess and DistanceToCover each call it
  /// again, so one property read can scan the sub list more than once.
  /// </summary>
  public ControllableUnit AssignedSub
  {
    get
    {
      for (int i = 0; i < SceneReferenceController.SR.explorationManager.explorationSubs.Count; i++)
      {
        if (SceneReferenceController.SR.explorationManager.explorationSubs[i].explorationSubmarineModule
            .expeditionObjectReferance == this)
        {
          return SceneReferenceController.SR.explorationManager.explorationSubs[i];
        }
      }

      return null;
    }
  }

  public bool SubAssigned
  {
    get
    {
      if (AssignedSub != null)
      {
        return true;
      }

      return false;
    }
  }

  /// <summary>
  /// Compares weighted filled roles on the assigned sub with weighted required crew, as a rounded
  /// percentage. Basic counts 1 and any other type counts 2.
  /// </summary>
  public float ChanceOfSuccess
  {
    get
    {
      if (!SubAssigned)
      {
        return 0;
      }

      ControllableUnit sub = AssignedSub;
      // Returns 0 when no sub is assigned or when no role on the sub has a crew member.
      if (sub.explorationSubmarineModule.submarineRoles.Where(x => x.crewMemberInRole != null).ToList()
            .Count <= 0)
      {
        return 0;
      }

      // Example: requiredCrew of Basic, Generalist, Scientist weighs 1 + 2 + 2 = 5.
      int requiredRoles = 0;
      foreach (var scale in requiredCrew)
      {
        if (scale == CrewSpecialistType.Basic)
        {
          requiredRoles += 1;
        }
        else
        {
          requiredRoles += 2;
        }
      }

      // Only filled roles count, weighted by the role's required type rather than by the crew
      // member in it. With a filled Basic and a filled Engineer role, roleCount is 3, giving 3 / 5
      // = 60. More weighted roles than required gives over 100.
      int roleCount = 0;
      for (int i = 0; i < sub.explorationSubmarineModule.submarineRoles.Count; i++)
      {
        if (sub.explorationSubmarineModule.submarineRoles[i].crewMemberInRole != null)
        {
          var role = sub.explorationSubmarineModule.submarineRoles[i];
          if (role.specialistTypeRequired == CrewSpecialistType.Basic)
          {
            roleCount += 1;
          }
          else
          {
            roleCount += 2;
          }
        }
      }

      return Mathf.RoundToInt(((float)roleCount / (float)requiredRoles) * 100f);
    }
  }

  const int maxDistance = 1024;
  const int maxDifficulty = 5;

  [SerializeField] int expeditionDifficulty;


  public int ExpeditionDifficulty
  {
    get
    {
      // A stored value of zero or less means derive it from distance. It is truncated, then
      // clamped to 1 to 5. Example: 600 units from center gives 600 / 1024 * 5 = 2.93, which
      // becomes 2. 100 units gives 0.49, which is raised to 1.
      if (expeditionDifficulty <= 0)
      {
        return Mathf.Clamp(((int)((DistanceFromCenter / maxDistance) * maxDifficulty)), 1, maxDifficulty);
      }

      return expeditionDifficulty;
    }
    private set => expeditionDifficulty = value;
  }

  /// <summary>
  /// Measured from the assigned sub's home building when one is assigned. Otherwise it uses the
  /// exploration manager's distance from submarine command. If that is zero or less, it falls back
  /// to the central hub.
  /// </summary>
  public float DistanceToCover
  {
    get
    {
      float distance = 0;
      if (SubAssigned)
      {
        distance = Vector3.Distance(AssignedSub.homeBuildingModule.transform.position, transform.position);
        return distance;
      }

      distance = SceneReferenceController.SR.explorationManager.GetDistanceFromSubmarineCommand(transform.position);
      if (distance <= 0)
      {
        distance = Vector3.Distance(SceneReferenceController.SR.buildingManager.centralHubModule.transform.position,
          transform.position);
      }

      return distance;
    }
  }

  public float DistanceFromCenter
  {
    get { return Vector3.Distance(BTBUtilities.GetCenterOfWorld(), transform.position); }
  }

  public float TimeToCompleteDays
  {
    get
    {
      float sub_MovementSpeed = SceneReferenceController.SR.controllableUnitManager.yPositionMovementSpeed;
      // Doubled for the round trip, divided by the sub's vertical movement speed and by 1440, then
      // rounded to one decimal. Example: distance 720 at speed 2 gives 1440 / 2 / 1440 = 0.5.
      return Mathf.Round(((DistanceToCover * 2) / sub_MovementSpeed) / 1440 * 10) / 10;
    }
  }

  /// <summary>
  /// Each case returns the destination's own name when its reference is set, else a fixed key. A
  /// tumor always gets its fixed key, and an unlisted type returns an empty string.
  /// </summary>
  public string ExpeditionNameKey
  {
    get
    {
      string name = "";

      switch (expeditionDestinationObjectType)
      {
        case ExpeditionDestinationObjectType.PointOfInterest:
          name = destinationPointOfInterest != null ? destinationPointOfInterest.GetName() : "_POINTOFINTEREST";
          break;

        case ExpeditionDestinationObjectType.LargeResouceDeposit:
          name = destinationResource != null ? destinationResource.objectName : "_ResourceHeaderText";
          break;

        case ExpeditionDestinationObjectType.SmallResourceDeposit:
          name = destinationResource != null ? destinationResource.objectName : "_ResourceHeaderText";
          break;

        case ExpeditionDestinationObjectType.Biome:
          name = destinationBiomeScriptableObject != null ? destinationBiomeScriptableObject.biomeName : "_Biome";
          break;

        case ExpeditionDestinationObjectType.Habitat:
          name = destinationHabitat != null ? destinationHabitat.GetName() : "_HABITAT";
          break;
        
        case ExpeditionDestinationObjectType.Tumor:
          name = "_AnomalyTumor";
          break;
      }

      return name;
    }
  }

  /// <summary>
  /// Same pattern as ExpeditionNameKey, but a tumor has no case here and returns an empty string.
  /// </summary>
  public string ExpeditionDescriptionKey
  {
    get
    {
      string description = "";

      switch (expeditionDestinationObjectType)
      {
        case ExpeditionDestinationObjectType.PointOfInterest:
          description = destinationPointOfInterest != null
            ? destinationPointOfInterest.GetDescription()
            : "_POINTOFINTEREST";
          break;
        case ExpeditionDestinationObjectType.LargeResouceDeposit:
          description = destinationResource != null ? destinationResource.objectDescription : "_ResourceHeaderText";
          break;
        case ExpeditionDestinationObjectType.SmallResourceDeposit:
          description = destinationResource != null ? destinationResource.objectDescription : "_ResourceHeaderText";
          break;
        case ExpeditionDestinationObjectType.Biome:
          description = destinationBiomeScriptableObject != null
            ? destinationBiomeScriptableObject.biomeDescription
            : "_Biome";
          break;
        case ExpeditionDestinationObjectType.Habitat:
          description = destinationHabitat != null ? destinationHabitat.objectDescription : "_HABITAT";
          break;
      }

      return description;
    }
  }

  [System.NonSerialized] public BuildingModule builtOutpost;

  /// <summary>
  /// For resource and point of interest types the matching destination reference must be set, since
  /// its fields are read without a null check. Crew is filled last so it sees the final type.
  /// </summary>
  public void Initialize()
  {
    switch (expeditionDestinationObjectType)
    {
      case ExpeditionDestinationObjectType.LargeResouceDeposit:
        resourceType = destinationResource.resourceType;
        resourceCategory = destinationResource.resourceCategory;
        break;
      case ExpeditionDestinationObjectType.SmallResourceDeposit:
        resourceType = destinationResource.resourceType;
        resourceCategory = destinationResource.resourceCategory;
        break;
      case ExpeditionDestinationObjectType.PointOfInterest:
        pointOfInterestType = destinationPointOfInterest.pointOfInterestType;
        pointOfInterestCategory = destinationPointOfInterest.pointOfInterestCategory;
        break;
    }

    CalculateCrewAmountAndType();
  }

  private void CalculateCrewAmountAndType()
  {
    // A crew list already set in the inspector or by loading is kept. Difficulty is then
    // overwritten with its length, which stops ExpeditionDifficulty from deriving it from
    // distance.
    if (requiredCrew.Count > 0)
    {
      expeditionDifficulty = requiredCrew.Count;
      return;
    }

    // Biomes get a fixed three-member crew by biome type, with two basic plus one generalist for
    // any type not listed.
    if (expeditionDestinationObjectType == ExpeditionDestinationObjectType.Biome)
    {
      requiredCrew = new List<CrewSpecialistType>();
      switch (destinationBiomeScriptableObject.biomeType)
      {
        case BiomeTypes.DarkGlows:
          requiredCrew.Add(CrewSpecialistType.Generalist);
          requiredCrew.Add(CrewSpecialistType.Generalist);
          requiredCrew.Add(CrewSpecialistType.Scientist);
          break;

        case BiomeTypes.Volcanic:
          requiredCrew.Add(CrewSpecialistType.Generalist);
          requiredCrew.Add(CrewSpecialistType.Generalist);
          requiredCrew.Add(CrewSpecialistType.Engineer);
          break;

        case BiomeTypes.Anomalous:
          requiredCrew.Add(CrewSpecialistType.Generalist);
          requiredCrew.Add(CrewSpecialistType.Generalist);
          requiredCrew.Add(CrewSpecialistType.Explorer);
          break;

        default:
          requiredCrew.Add(CrewSpecialistType.Basic);
          requiredCrew.Add(CrewSpecialistType.Basic);
          requiredCrew.Add(CrewSpecialistType.Generalist);
          break;
      }
    }
    else
    {
      // Small deposits get difficulty 0, which leaves requiredCrew empty.
      float difficulty = 0;

      if (expeditionDestinationObjectType == ExpeditionDestinationObjectType.SmallResourceDeposit)
      {
        difficulty = 0;
      }
      else
      {
        difficulty = ExpeditionDifficulty;
      }

      requiredCrew = new List<CrewSpecialistType>();
      // One crew member per difficulty point. The first four are generalists and any beyond that
      // are the class specialist. Example: difficulty 5 for a Bio class gives four generalists and
      // one scientist. A class other than Ancient, Bio or Tech adds nothing past the fourth.
      for (int i = 0; i < difficulty; i++)
      {
        if (i >= 4)
        {
          switch (expeditionClass)
          {
            case ExpeditionClass.Ancient:
              requiredCrew.Add(CrewSpecialistType.Explorer);
              break;
            case ExpeditionClass.Bio:
              requiredCrew.Add(CrewSpecialistType.Scientist);
              break;
            case ExpeditionClass.Tech:
              requiredCrew.Add(CrewSpecialistType.Engineer);
              break;
          }
        }
        else
        {
          requiredCrew.Add(CrewSpecialistType.Generalist);
        }
      }
    }
  }

  /// <summary>
  /// Serialized save record. Object references are stored as unique ids or a biome list index, with
  /// "-1" meaning none.
  /// </summary>
  [System.Serializable]
  public struct SaveEntityData
  {
    public bool specialistRequired;
    public int requiredCrewTotalAmmount;
    public int requiredCrewSpecialistType;
    public int resourceType;
    public int resourceCategory;
    public int pointOfInterestType;
    public int pointOfInterestCategorcy;

    public string destinationPointOfInterestUID;

    public int destinationBiomeIndex;
    public string destinationBiomeGamobjectIndex;
    public string destinationResourceUID;
    public string destinationHabitatUID;
    public string builtOutpostId;

    public List<CrewSpecialistType> requiredCrew;
  }

  /// <summary>
  /// Strings and the biome index start at "-1" or -1, so LoadData can tell which references were
  /// unset.
  /// </summary>
  public object SaveData()
  {
    string destinationPointOfInterestUID = "-1";
    int destinationBiomeIndex = -1;
    string destinationBiomeGamobjectIndex = "-1";
    string destinationResourceUID = "-1";
    string destinationHabitatUID = "-1";

    #region Save Ref

    if (destinationPointOfInterest != null)
    {
      destinationPointOfInterestUID = destinationPointOfInterest.savableEntity.uniqueId;
    }

    if (destinationBiomeScriptableObject != null)
    {
      // The biome is stored as its position in the biome controller's generatedBiomes list, so the
      // list must be in the same order when loading.
      destinationBiomeIndex =
        SceneReferenceController.SR.biomeController.generatedBiomes.IndexOf(destinationBiomeScriptableObject);
    }

    if (destinationResource != null)
    {
      destinationResourceUID = destinationResource.savableEntity.uniqueId;
    }

    if (destinationHabitat != null)
    {
      destinationHabitatUID = destinationHabitat.GetComponent<SavableEntity>().uniqueId;
    }

    if (destinationBiomeGameObject != null)
    {
      destinationBiomeGamobjectIndex = destinationBiomeGameObject.GetComponent<SavableEntity>().uniqueId;
    }

    #endregion

    // The crew list is copied into a new list, so later edits to requiredCrew do not change the
    // saved record.
    List<CrewSpecialistType> crewSpecialists = new List<CrewSpecialistType>();
    crewSpecialists.AddRange(requiredCrew);
    // No outpost is saved as an empty string rather than "-1"; LoadData checks it with
    // IsNullOrEmpty to match.
    string builtOutpostID = builtOutpost == null ? string.Empty : builtOutpost.savableEntity.uniqueId;
    
    return new SaveEntityData()
    {
      requiredCrewTotalAmmount = requiredCrewTotalAmmount,
      resourceCategory = (int)resourceCategory,
      resourceType = (int)resourceType,
      pointOfInterestType = (int)pointOfInterestType,
      pointOfInterestCategorcy = (int)pointOfInterestCategory,
      destinationPointOfInterestUID = destinationPointOfInterestUID,
      destinationBiomeIndex = destinationBiomeIndex,
      destinationResourceUID = destinationResourceUID,
      destinationHabitatUID = destinationHabitatUID,
      destinationBiomeGamobjectIndex = destinationBiomeGamobjectIndex,
      requiredCrew = crewSpecialists,
      builtOutpostId = builtOutpostID
    };
  }

  /// <summary>
  /// Enum fields are restored first. Each reference is then looked up only when its saved value is
  /// not the "-1" sentinel.
  /// </summary>
  public void LoadData(object saveObject)
  {
    SaveEntityData saveEntityData = (SaveEntityData)saveObject;

    #region Load Data

    resourceType = (ResourceType)saveEntityData.resourceType;
    resourceCategory = (ResourceCategory)saveEntityData.resourceCategory;

    pointOfInterestType = (PointOfInterestTypes)saveEntityData.pointOfInterestType;
    pointOfInterestCategory = (PointOfInterestCategory)saveEntityData.pointOfInterestCategorcy;

    // A null saved list still leaves requiredCrew as an empty list rather than null.
    requiredCrew = new List<CrewSpecialistType>();
    if (saveEntityData.requiredCrew != null)
    {
      requiredCrew.AddRange(saveEntityData.requiredCrew);
    }

    #endregion

    #region Load Object Ref

    if (saveEntityData.destinationPointOfInterestUID != "-1")
    {
      destinationPointOfInterest =
        SceneReferenceController.SR.prefabManager.GetUniquePointOfInterest(saveEntityData
          .destinationPointOfInterestUID);
      // The type is read back from the found point of interest, replacing the value just restored
      // from the save.
      pointOfInterestType = destinationPointOfInterest.pointOfInterestType;
    }

    // Loading a biome moves this object to the biome's position and sets the biome's back
    // reference to it. It also forces the destination type to Biome. Other types keep their
    // serialized type.
    if (saveEntityData.destinationBiomeIndex != -1)

    {
      destinationBiomeScriptableObject =
        SceneReferenceController.SR.biomeController.generatedBiomes[saveEntityData.destinationBiomeIndex];
      transform.position = destinationBiomeScriptableObject.Position;
      destinationBiomeScriptableObject.gameObjectReference = gameObject;
      expeditionDestinationObjectType = ExpeditionDestinationObjectType.Biome;
    }

    if (saveEntityData.destinationResourceUID != "-1")

    {
      destinationResource =
        SceneReferenceController.SR.prefabManager.GetUniqueResource(saveEntityData.destinationResourceUID);
    }

    if (saveEntityData.destinationHabitatUID != "-1")
    {
      destinationHabitat =
        SceneReferenceController.SR.prefabManager.GetUniqueHabitat(saveEntityData.destinationHabitatUID);
    }

    // Both null and "-1" mean no biome game object was saved.
    if (saveEntityData.destinationBiomeGamobjectIndex != null && saveEntityData.destinationBiomeGamobjectIndex != "-1")
    {
      destinationBiomeGameObject =
        SceneReferenceController.SR.prefabManager.GetUniqueGameObject(saveEntityData.destinationBiomeGamobjectIndex);
    }

    if (!string.IsNullOrEmpty(saveEntityData.builtOutpostId))
    {
      builtOutpost = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(saveEntityData.builtOutpostId);
    }
    #endregion
  }
}
