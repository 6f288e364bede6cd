/*
 * Models one crew member: identity, appearance, vitals, the health affectors that wear those
 * vitals down, building role assignments, pathing values and a short-lived building exclusion.
 * Each health affector is written through a setter or through SetInjuryHealthAffector, which
 * clamps it into a fixed range and records it as mostRecentHealthAffecter. The ailment, treatment
 * and injury methods read those values back together with the vitalValues dictionary. SaveData
 * flattens the object into SavableEntityData, turning building, role and submarine references into
 * unique IDs or the "-1" sentinel, and states into indices in the crew state manager's allStates
 * list. LoadData reverses this in order: plain fields, then a pooled crew object, then
 * residential, workplace, patient, prison, holding and submarine roles, and finally destination
 * and navigation; LoadDeadCrewData restores the same fields but requests no object and reassigns
 * no roles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.AI;

public class Crew : ISaveable
{
	/// <summary>
	/// Flat save record written by SaveData and read by LoadData and LoadDeadCrewData. Building,
	/// role and submarine references are unique-ID strings where "-1" means none. States are
	/// indices into allStates, -1 when not found and read back as 0, and rotation is stored as
	/// Euler angles. vitalValues and genomeEffects hold the very collections the crew member uses,
	/// not copies.
	/// </summary>
	[Serializable]
	public struct SavableEntityData
	{
		public bool hasObjectToPool;

		public int iPreviousStateIndex;

		public int iCurrentStateIndex;

		public float stateWaitTime;

		public string crewRefUID;

		public int crewSpriteIndex;

		public string crewFirstName;

		public string crewLastName;

		public string crewRole;

		public string crewStatus;

		public string crewDescription;

		public int crewAge;

		public int crewBodyTypeIndex;

		public Dictionary<int, VitalInstance> vitalValues;

		public string destinationBuildingModuleUID;

		public string currentBuildingModuleUID;

		public float crewLastViewedTime;

		public bool hasLastViewPosition;

		public SerializableVector3 crewLastViewedPosition;

		public SerializableVector3 crewLastViewedRotation;

		public int currentCrewFloor;

		public int crewSkinMaterialIndex;

		public int crewJumpsuitWMaterialIndex;

		public float pathLastActivePosition;

		public float walkSpeed;

		public float pathEstinmatedTime;

		public float pathTimeElapsed;

		public float crewGeneticInstability;

		public List<GenomeEffect> genomeEffects;

		public float crewSanityEffector;

		public float crewWorshipInfluence;

		public CrewSpecialistType crewSpecialistType;

		public bool isPatient;

		public bool isCrewMemberIncapacitated;

		public bool isCrewAggressive;

		public bool hasAggressiveChance;

		public int aggressionChance;

		public string livingQuartersBuildingModuleUID;

		public string livingQuartersRoleUID;

		public string workplaceBuildingModuleUID;

		public string hospitalBuildingModuleUID;

		public string recreationBuildingModuleUID;

		public string prisonBuildingModuleUID;

		public string secondaryRecreationBuildingModuleUID;

		public string crewWorkplaceRoleID;

		public string crewPatientRoleID;

		public string crewRecreationRoleID;

		public string crewPrisonRoleID;

		public string crewSecondaryRecreationRoleID;

		public string holdingAreaModuleID;

		public string crewHoldingAreaRoleID;

		public string crewSubmarineUID;

		public string crewSubmarineRoleID;

		public bool hasLifespan;

		public int crewLifespan;

		public float lowQualityFoodHealthAffector;

		public float lowQualityAirHealthAffector;

		public float sicknessHealthAffector;

		public float insomniaHealthAffector;

		public CrewHealthAffector crewInjuryType;

		public float injuryHealthAffector;

		public float noFoodHealthAffector;

		public float noOxygenHealthAffector;

		public ECATrait trait;
	}

	/// <summary>
	/// Pooled scene object for this crew member. LoadData obtains it from the crew object pool
	/// manager, SaveData records only whether it is set, and the do-not-enter timer coroutine runs
	/// on it.
	/// </summary>
	[HeaderAttribute("Crew Game Object")]
	public ObjectToPool crewObject;

	/// <summary>
	/// Both states are saved as their index in the crew state manager's allStates list, so a state
	/// object that is not in that list loads back as the first state.
	/// </summary>
	[HeaderAttribute("Crew State")]
	public ICrewState iPreviousState;

	public ICrewState iCurrentState;

	public float stateWaitTime;

	[HeaderAttribute("Crew Details")]
	public string crewRefUID;

	public int crewSpriteIndex;

	public string crewFirstName;

	public string crewLastName;

	public string crewRole;

	public string crewStatus;

	public string crewDescription;

	public int crewBodyTypeIndex;

	public string crewDeathTypeLocalizationKey;

	[HeaderAttribute("Cloning Mutations")]
	public bool hasLifespan;

	public int crewLifespan;

	public int crewAge;

	/// <summary>
	/// Saved and restored together with crewAggressionChance; IsCrewAggressive, not this chance, is
	/// what GetCrewTrait checks to report the Aggressive trait.
	/// </summary>
	public bool hasAggressionChance;

	public int crewAggressionChance;

	[HideInInspector]
	public bool IsCrewAggressive;

	/// <summary>
	/// Backing field for IsSuffocating; write through the property so that OnCrewSuffocating fires.
	/// </summary>
	private bool _isSuffocating;

	public ECATrait trait;

	public bool isPatient;

	/// <summary>
	/// Keyed by vital id. The methods below use 1 for Health and the health modifiers, 2 for
	/// hunger, 3 for the vital whose value under 50 reports suffocation, and 4 for sanity. No
	/// method here adds a key; the load methods replace the whole dictionary.
	/// </summary>
	[HeaderAttribute("Crew Personal stats")]
	public Dictionary<int, VitalInstance> vitalValues = new Dictionary<int, VitalInstance>();

	/// <summary>
	/// The private affectors below are clamped to the range from 0 to their Max field by their
	/// properties. Writing injuryHealthAffector directly, as SetCrewMemberIncapacitated and the
	/// load methods do, bypasses that clamp.
	/// </summary>
	[HeaderAttribute("Crew Vitals")]
	[HideInInspector]
	private float lowQualityFoodHealthAffector;

	[HideInInspector]
	public float lowQualityFoodHealthAffectorMax = 33f;

	/// <summary>
	/// Set by every affector setter, and by SetInjuryHealthAffector for a non-None type; it is not
	/// part of the save record.
	/// </summary>
	[HideInInspector]
	public CrewHealthAffector mostRecentHealthAffecter;

	[HideInInspector]
	private float lowQualityAirHealthAffector;

	/// <summary>
	/// Cap for additions made by AddLowQualityAirHealthAffector with dangerous false; the property
	/// itself clamps only to dangerousAirHealthAffectorMax.
	/// </summary>
	[HideInInspector]
	public float lowQualityAirHealthAffectorMax = 33f;

	[HideInInspector]
	public float dangerousAirHealthAffectorMax = 66f;

	[HideInInspector]
	private float sicknessTraitHealthAffector;

	/// <summary>
	/// Private cap used by SicknessTraitHealthAffector; sicknessHealthAffectorMax is a separate
	/// value that SetCrewMemberIncapacitated writes into the injury affector.
	/// </summary>
	[HideInInspector]
	private float sicknessTraitHealthAffectorMax = 33f;

	[HideInInspector]
	private float insomniaHealthAffector;

	[HideInInspector]
	public float insomniaHealthAffectorMax = 33f;

	[HideInInspector]
	private float injuryHealthAffector;

	/// <summary>
	/// Which injury-class cause the injury affector currently represents; GetCrewAilments and
	/// SetCrewMemberIncapacitated read it to pick a label or a default cause.
	/// </summary>
	public CrewHealthAffector CurrentInjuryType = CrewHealthAffector.None;

	/// <summary>
	/// SetInjuryHealthAffector clamps to this. The load methods compare a loaded injury value
	/// against it to infer Injury when no type was saved.
	/// </summary>
	[HideInInspector]
	public float injuryHealthAffectorMax = 67f;

	[HideInInspector]
	public float sicknessHealthAffectorMax = 33f;

	[HideInInspector]
	public float noFoodHealthAffectorMax = 100f;

	[HideInInspector]
	private float noFoodHealthAffector;

	[HideInInspector]
	public float noOxygenHealthAffectorMax = 100f;

	[HideInInspector]
	private float noOxygenHealthAffector;

	public List<GenomeEffect> genomeEffects = new List<GenomeEffect>();

	public List<SpecialistEffect> specialistEffects = new List<SpecialistEffect>();

	public float crewSanityEffector = 1f;

	[HeaderAttribute("Crew Incapacitated")]
	private bool isCrewMemberIncapacitated;

	[HeaderAttribute("Crew Building Details")]
	public BuildingModule livingQuartersBuildingModule;

	public BuildingModule destinationBuildingModule;

	public BuildingModule currentBuildingModule;

	public BuildingModule workplaceBuildingModule;

	public BuildingModule hospitalBuildingModule;

	public BuildingModule recreationBuildingModule;

	private const float DoNotEnterBuildingResetTime = 15f;

	/// <summary>
	/// Cached 15-second wait yielded by ResetDoNotEnterModule; the same instance is reused for
	/// every timer.
	/// </summary>
	private WaitForSeconds DoNotEnterBuildingModuleRestTime = new WaitForSeconds(15f);

	public bool autoAssignmentLocked;

	public BuildingModule stackBuildingModule;

	[HeaderAttribute("Crew Building Viewed Transform Details")]
	public float crewLastViewedTime;

	public bool hasLastViewPosition;

	public Vector3 crewLastViewedPosition;

	public Quaternion crewLastViewedRotation;

	public int currentCrewFloor;

	[HeaderAttribute("Crew Visual Properties")]
	public int crewSkinMaterialIndex;

	public int crewJumpsuitWMaterialIndex;

	[HeaderAttribute("Crew Pathfinding")]
	public NavMeshPath navMeshPath;

	public CheckPathDetails crewNavMeshPathDetails;

	public float pathLastActivePosition;

	public float walkSpeed;

	public float pathEstinmatedTime;

	public float pathTimeElapsed;

	[HeaderAttribute("Crew Genetic Modification")]
	public CrewSpecialistType crewSpecialistType;

	public float crewGeneticInstability;

	public BuildingRole crewWorkplaceRole;

	public BuildingRole crewResidentialRole;

	public BuildingRole crewHoldingRole;

	public BuildingRole crewPatientRole;

	public BuildingRole crewSubmarineRole;

	public BuildingRole crewRecreationRole;

	public BuildingRole crewPrisonRole;

	[HideInInspector]
	public bool onTransportSubmarine;

	/// <summary>
	/// The running reset timer, kept so that a new SetDoNotEnterBuildingModule call can stop it
	/// before starting another.
	/// </summary>
	private IEnumerator resetDoNotEnterModuleCo;
	/// <summary>
	/// Shows "N/A" when the crew member has no lifespan; a negative remaining lifespan is shown as
	/// 0, so -3 displays "0".
	/// </summary>
	public string CrewLifespanDisplay
	{
		get
		{
			if (!hasLifespan)
			{
				return "N/A";
			}
			return Mathf.Max(crewLifespan, 0).ToString();
		}
	}

	/// <summary>
	/// Setting the same value again raises nothing; OnCrewSuffocating fires only on a change and
	/// carries the new value.
	/// </summary>
	public bool IsSuffocating
	{
		get
		{
			return _isSuffocating;
		}
		set
		{
			if (_isSuffocating != value)
			{
				_isSuffocating = value;
				OnCrewSuffocating?.Invoke(this, value);
			}
		}
	}

	/// <summary>
	/// Reads vital 1; if that key is absent the getter reports full health, 100, rather than
	/// failing.
	/// </summary>
	public float Health
	{
		get
		{
			vitalValues.TryGetValue(1, out var value);
			if (value == null)
			{
				return 100f;
			}
			return value.currentValue;
		}
	}

	/// <summary>
	/// True only for Engineer, Scientist, Genius and Explorer specialists; every other type returns
	/// false.
	/// </summary>
	public bool RequiresHQFood
	{
		get
		{
			CrewSpecialistType crewSpecialistType = this.crewSpecialistType;
			if (crewSpecialistType == CrewSpecialistType.Engineer || crewSpecialistType == CrewSpecialistType.Scientist || crewSpecialistType == CrewSpecialistType.Genius || crewSpecialistType == CrewSpecialistType.Explorer)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Pattern shared by the affector properties below: assign, mark as the most recent cause, then
	/// clamp. The mark is made even when the value is unchanged or clamped, so setting 50 here
	/// stores 33 and still records LowQualityFood.
	/// </summary>
	public float LowQualityFoodHealthAffector
	{
		get
		{
			return lowQualityFoodHealthAffector;
		}
		set
		{
			lowQualityFoodHealthAffector = value;
			mostRecentHealthAffecter = CrewHealthAffector.LowQualityFood;
			if (lowQualityFoodHealthAffector > lowQualityFoodHealthAffectorMax)
			{
				lowQualityFoodHealthAffector = lowQualityFoodHealthAffectorMax;
			}
			if (lowQualityFoodHealthAffector < 0f)
			{
				lowQualityFoodHealthAffector = 0f;
			}
		}
	}

	/// <summary>
	/// Clamped to dangerousAirHealthAffectorMax (66), not lowQualityAirHealthAffectorMax (33); the
	/// lower cap is applied only by AddLowQualityAirHealthAffector for non-dangerous air.
	/// </summary>
	public float LowQualityAirHealthAffector
	{
		get
		{
			return lowQualityAirHealthAffector;
		}
		set
		{
			lowQualityAirHealthAffector = value;
			mostRecentHealthAffecter = CrewHealthAffector.LowQualityAir;
			if (lowQualityAirHealthAffector > dangerousAirHealthAffectorMax)
			{
				lowQualityAirHealthAffector = dangerousAirHealthAffectorMax;
			}
			if (lowQualityAirHealthAffector < 0f)
			{
				lowQualityAirHealthAffector = 0f;
			}
		}
	}

	/// <summary>
	/// Dangerous air can raise the affector up to 66, ordinary air only up to 33. With the affector
	/// at 50 from dangerous air, an ordinary addition of 5 gives Min(55, 33) = 33, so ordinary air
	/// pulls it back down to its own cap.
	/// </summary>
	public void AddLowQualityAirHealthAffector(float value, bool dangerous)
	{
		if (dangerous)
		{
			LowQualityAirHealthAffector += value;
		}
		else
		{
			LowQualityAirHealthAffector = Mathf.Min(LowQualityAirHealthAffector + value, lowQualityAirHealthAffectorMax);
		}
	}

	/// <summary>
	/// Uses the private sicknessTraitHealthAffectorMax (33) and marks Sickness as the most recent
	/// cause.
	/// </summary>
	public float SicknessTraitHealthAffector
	{
		get
		{
			return sicknessTraitHealthAffector;
		}
		set
		{
			sicknessTraitHealthAffector = value;
			mostRecentHealthAffecter = CrewHealthAffector.Sickness;
			if (sicknessTraitHealthAffector > sicknessTraitHealthAffectorMax)
			{
				sicknessTraitHealthAffector = sicknessTraitHealthAffectorMax;
			}
			if (sicknessTraitHealthAffector < 0f)
			{
				sicknessTraitHealthAffector = 0f;
			}
		}
	}

	public float InsomniaHealthAffector
	{
		get
		{
			return insomniaHealthAffector;
		}
		set
		{
			insomniaHealthAffector = value;
			mostRecentHealthAffecter = CrewHealthAffector.Insomnia;
			if (insomniaHealthAffector > insomniaHealthAffectorMax)
			{
				insomniaHealthAffector = insomniaHealthAffectorMax;
			}
			if (insomniaHealthAffector < 0f)
			{
				insomniaHealthAffector = 0f;
			}
		}
	}

	/// <summary>
	/// Read-only; the injury affector changes only through SetInjuryHealthAffector,
	/// SetCrewMemberIncapacitated or the load methods.
	/// </summary>
	public float InjuryHealthAffector => injuryHealthAffector;

	/// <summary>
	/// For a positive value, a None type falls back to CurrentInjuryType, and any type other than
	/// Injury or Sickness is logged and forced to Injury. For zero or negative values the type is
	/// taken as given, so SetInjuryHealthAffector(0) sets CurrentInjuryType to None and leaves
	/// mostRecentHealthAffecter untouched. Example: 80 with Injury stores 67, and -5 stores 0.
	/// </summary>
	public void SetInjuryHealthAffector(float value, CrewHealthAffector injuryType = CrewHealthAffector.None)
	{
		if (value > 0f)
		{
			if (injuryType == CrewHealthAffector.None)
			{
				injuryType = CurrentInjuryType;
			}
			// Also reached when CurrentInjuryType was None, so a positive value with no type
			// anywhere becomes Injury after the error log.
			if (injuryType != CrewHealthAffector.Injury && injuryType != CrewHealthAffector.Sickness)
			{
				Debug.LogError("Cannot effect InjuryHealthAffector with non injury CrewHealthAffector");
				injuryType = CrewHealthAffector.Injury;
			}
		}
		if (injuryType != CrewHealthAffector.None)
		{
			mostRecentHealthAffecter = injuryType;
		}
		injuryHealthAffector = value;
		CurrentInjuryType = injuryType;
		if (injuryHealthAffector > injuryHealthAffectorMax)
		{
			injuryHealthAffector = injuryHealthAffectorMax;
		}
		if (injuryHealthAffector < 0f)
		{
			injuryHealthAffector = 0f;
		}
	}

	public float NoFoodHealthAffector
	{
		get
		{
			return noFoodHealthAffector;
		}
		set
		{
			noFoodHealthAffector = value;
			mostRecentHealthAffecter = CrewHealthAffector.NoFood;
			if (noFoodHealthAffector > noFoodHealthAffectorMax)
			{
				noFoodHealthAffector = noFoodHealthAffectorMax;
			}
			if (noFoodHealthAffector < 0f)
			{
				noFoodHealthAffector = 0f;
			}
		}
	}

	public float NoOxygenHealthAffector
	{
		get
		{
			return noOxygenHealthAffector;
		}
		set
		{
			noOxygenHealthAffector = value;
			mostRecentHealthAffecter = CrewHealthAffector.NoOxygen;
			if (noOxygenHealthAffector > noOxygenHealthAffectorMax)
			{
				noOxygenHealthAffector = noOxygenHealthAffectorMax;
			}
			if (noOxygenHealthAffector < 0f)
			{
				noOxygenHealthAffector = 0f;
			}
		}
	}

	/// <summary>
	/// Changed only by SetCrewMemberIncapacitated or by loading.
	/// </summary>
	public bool IsCrewMemberIncapacitated => isCrewMemberIncapacitated;

	/// <summary>
	/// Cleared by ResetDoNotEnterModule about 15 seconds after it is set.
	/// </summary>
	public BuildingModule DoNotEnterBuildingModule { get; private set; }

	/// <summary>
	/// Raised with true by SetCrewMemberIncapacitated(true), after any workplace role has been
	/// released.
	/// </summary>
	public event EventHandler<bool> onRequiresTreatment;

	/// <summary>
	/// Both employment events are raised by SetWorkplaceBuildingModule only when searchForNextRole
	/// is true, with false and true as their arguments.
	/// </summary>
	public event EventHandler<bool> OnCrewBecomeUnemployed;

	public event EventHandler<bool> OnCrewBecomeEmployed;

	public event EventHandler<bool> OnCrewUnhoused;

	public event EventHandler<bool> OnCrewSuffocating;

	/// <summary>
	/// True only when a workplace role exists and requires exactly this crew member's specialist
	/// type.
	/// </summary>
	public bool BuildingSlotMatchesRole()
	{
		if (crewWorkplaceRole != null && crewWorkplaceRole.specialistTypeRequired == crewSpecialistType)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The passed type is stored as CurrentInjuryType even when value is false, so
	/// SetCrewMemberIncapacitated(false) leaves it at Sickness. On true, a None type falls back to
	/// the current injury, or to Sickness if there is none. Sickness also sets the injury affector
	/// straight to sicknessHealthAffectorMax (33), without clamping or marking it.
	/// </summary>
	public void SetCrewMemberIncapacitated(bool value, CrewHealthAffector injuryType = CrewHealthAffector.Sickness)
	{
		if (value && injuryType == CrewHealthAffector.None)
		{
			injuryType = ((CurrentInjuryType == CrewHealthAffector.None) ? CrewHealthAffector.Sickness : CurrentInjuryType);
		}
		CurrentInjuryType = injuryType;
		isCrewMemberIncapacitated = value;
		if (value)
		{
			if (injuryType == CrewHealthAffector.Sickness)
			{
				injuryHealthAffector = sicknessHealthAffectorMax;
			}
			// An incapacitated crew member leaves their workplace role and is sent to residential
			// housing from currentBuildingModule. With no workplace role neither step happens, but
			// the treatment event still fires.
			if (crewWorkplaceRole != null)
			{
				crewWorkplaceRole.RemoveCrewFromRole(false, true);
				SceneReferenceController.SR.crewManager.crewAssignmentManager.SendCrewToResidentialBuidling(this, currentBuildingModule);
			}
			this.onRequiresTreatment?.Invoke(this, true);
		}
	}

	/// <summary>
	/// Checks the id against the crew manager's vitalDefinitions first; an id with no definition
	/// turns the InvalidOperationException from First into an ArgumentException. Only then is the
	/// crew's own instance looked up by that id.
	/// </summary>
	public float GetVitalValue(int pVitalName)
	{
		Vital vital = null;
		try
		{
			vital = SceneReferenceController.SR.crewManager.vitalDefinitions.Where((Vital vd) => vd.id == pVitalName).First();
		}
		catch (InvalidOperationException)
		{
			throw new ArgumentException("Unrecognised vital name " + pVitalName);
		}
		vitalValues.TryGetValue(vital.id, out var value);
		return (float)value?.currentValue;
	}

	/// <summary>
	/// Returns the current value rounded with Mathf.Round, which sends halves to the even
	/// neighbour: 49.5 gives 50, 50.5 gives 50 and 49.4 gives 49. GetCrewAilments compares these
	/// rounded values against its thresholds.
	/// </summary>
	public int GetCrewVitalValue(int keyID)
	{
		VitalInstance value = null;
		try
		{
			value = vitalValues.FirstOrDefault((KeyValuePair<int, VitalInstance> x) => x.Key == keyID).Value;
		}
		catch (Exception)
		{
			throw new ArgumentException("Unrecognised Vital ID" + keyID);
		}
		return (int)Mathf.Round(value.currentValue);
	}

	/// <summary>
	/// Aggression overrides the stored trait; the text comes from the crew trait manager.
	/// </summary>
	public string GetCrewTrait()
	{
		if (IsCrewAggressive)
		{
			return SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitText(ECATrait.Aggressive);
		}
		return SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitText(trait);
	}

	/// <summary>
	/// Collects every matching ailment in priority order but returns only the first, so the order
	/// of the checks decides the single label shown. When nothing matches, "_AilmentNone" is added,
	/// so the list is never empty at the end.
	/// </summary>
	public string GetCrewAilments()
	{
		List<string> list = new List<string>(0);
		// Insomnia counts only once the affector has reached its cap of 33, and because it is
		// checked first it outranks every other ailment.
		if (InsomniaHealthAffector >= insomniaHealthAffectorMax)
		{
			list.Add(LocalizationManager.Localize("_AilmentInsomnia"));
		}
		// While incapacitated, the label follows CurrentInjuryType: Injury and LowQualityAir get
		// their own labels, None reads as malnourished, and every other type, Sickness included,
		// reads as sick. The air and food affectors are checked only when the crew member is not
		// incapacitated.
		if (isCrewMemberIncapacitated)
		{
			if (CurrentInjuryType == CrewHealthAffector.Injury)
			{
				list.Add(LocalizationManager.Localize("_AilmentInjured"));
			}
			else if (CurrentInjuryType == CrewHealthAffector.LowQualityAir)
			{
				list.Add(LocalizationManager.Localize("_AilmentRespiratoryProblems"));
			}
			else if (CurrentInjuryType == CrewHealthAffector.None)
			{
				list.Add(LocalizationManager.Localize("_AilmentMalnourished"));
			}
			else
			{
				list.Add(LocalizationManager.Localize("_AilmentSick"));
			}
		}
		else
		{
			// Only values above 1 count, so an affector between 0 and 1 shows nothing.
			if (LowQualityAirHealthAffector > 1f)
			{
				list.Add(LocalizationManager.Localize("_AilmentLowAirQuality"));
			}
			if (LowQualityFoodHealthAffector > 1f)
			{
				list.Add(LocalizationManager.Localize("_AilmentMalnourished"));
			}
		}
		// Vital 2 is compared with the crew manager's hungryThreshold. With a threshold of 30,
		// hunger 20 is below 25 and adds Starving before Hungry, so Starving is shown; hunger 27
		// adds only Hungry.
		if (GetCrewVitalValue(2) < SceneReferenceController.SR.crewManager.hungryThreshold - 5)
		{
			list.Add(LocalizationManager.Localize("_AilmentStarving"));
		}
		if (GetCrewVitalValue(2) < SceneReferenceController.SR.crewManager.hungryThreshold)
		{
			list.Add(LocalizationManager.Localize("_AilmentHungry"));
		}
		// Vital 3 below 50, after rounding, adds Suffocating; this check is independent of
		// IsSuffocating.
		if (GetCrewVitalValue(3) < 50)
		{
			list.Add(LocalizationManager.Localize("_AilmentSuffocating"));
		}
		if (!list.Any())
		{
			list.Add(LocalizationManager.Localize("_AilmentNone"));
		}
		return list[0];
	}

	public void SetCrewObjectRef(ObjectToPool currentObject)
	{
		crewObject = currentObject;
	}

	/// <summary>
	/// Scales vital 2's decreaseMultiplier by statModifier percent. A multiplier of 1.0 with 20
	/// becomes 1.0 + 1.0 / 100 * 20 = 1.2, and with -50 becomes 0.5. Repeated calls compound, so
	/// +20 twice gives 1.44. The instance is changed in place and must exist.
	/// </summary>
	public void ModifyHungerVital(float statModifier)
	{
		vitalValues.TryGetValue(2, out var value);
		value.decreaseMultiplier = value.decreaseMultiplier + value.decreaseMultiplier / 100f * statModifier;
	}

	/// <summary>
	/// Same percentage scaling as ModifyHungerVital, applied to vital 3.
	/// </summary>
	public void ModifyOxygenVital(float statModifier)
	{
		vitalValues.TryGetValue(3, out var value);
		value.decreaseMultiplier = value.decreaseMultiplier + value.decreaseMultiplier / 100f * statModifier;
	}

	/// <summary>
	/// Same percentage scaling, applied to vital 1, the health vital.
	/// </summary>
	public void ModifyHealthVital(float statModifier)
	{
		vitalValues.TryGetValue(1, out var value);
		value.decreaseMultiplier = value.decreaseMultiplier + value.decreaseMultiplier / 100f * statModifier;
	}

	/// <summary>
	/// Multiplies the health vital's maximum, so 100 with 1.5 becomes 150; the current value is
	/// left as it was.
	/// </summary>
	public void IncreaseMaxHealthVital(float statModifier)
	{
		vitalValues.TryGetValue(1, out var value);
		value.maxValue *= statModifier;
	}

	/// <summary>
	/// Divides by the same factor that IncreaseMaxHealthVital multiplies by, so the two undo each
	/// other: 150 / 1.5 gives 100, and a current value of 120 is then cut to 100.
	/// </summary>
	public void DecreaseMaxHealthVital(float statModifier)
	{
		vitalValues.TryGetValue(1, out var value);
		value.maxValue /= statModifier;
		if (value.currentValue > value.maxValue)
		{
			value.currentValue = value.maxValue;
		}
	}

	/// <summary>
	/// Same percentage scaling, applied to vital 4.
	/// </summary>
	public void ModifySanityVital(float statModifier)
	{
		vitalValues.TryGetValue(4, out var value);
		value.decreaseMultiplier = value.decreaseMultiplier + value.decreaseMultiplier / 100f * statModifier;
	}

	/// <summary>
	/// Replaces the list with the given one instead of appending to it; the caller's list becomes
	/// the crew's list.
	/// </summary>
	public void AddResourceEffects(List<GenomeEffect> genomeEffectsToAdd)
	{
		genomeEffects = genomeEffectsToAdd;
	}

	/// <summary>
	/// A negative or omitted dmg becomes 100 minus the crew manager's incapacitation health
	/// threshold. With a threshold of 30 that is 70, which SetInjuryHealthAffector then clamps to
	/// 67. The type is always Injury.
	/// </summary>
	public void InjureCrew(float dmg = -1f)
	{
		if (dmg < 0f)
		{
			dmg = 100f - SceneReferenceController.SR.crewManager.crewIncapacitatedHealthThreshold;
		}
		SetInjuryHealthAffector(dmg, CrewHealthAffector.Injury);
	}

	/// <summary>
	/// Recomputes the skill score of the building the crew member is in now; does nothing when that
	/// is null.
	/// </summary>
	public void UpdateCurrentBuildingSkillScore()
	{
		if (currentBuildingModule != null)
		{
			currentBuildingModule.CalculateBuildingSkillScore();
		}
	}

	/// <summary>
	/// Picks where the crew member should go, in this priority: any submarine role sends them to
	/// the central hub, then a prison role, then a workplace role, and otherwise home through
	/// GetHabitationModule. Prison and workplace roles count only when they have a building.
	/// </summary>
	public BuildingModule GetTargetBuilding()
	{
		if (crewSubmarineRole != null)
		{
			return SceneReferenceController.SR.buildingManager.centralHubModule;
		}
		if (crewPrisonRole != null && crewPrisonRole.buildingModule != null)
		{
			return crewPrisonRole.buildingModule;
		}
		if (crewWorkplaceRole != null && crewWorkplaceRole.buildingModule != null)
		{
			return crewWorkplaceRole.buildingModule;
		}
		return GetHabitationModule();
	}

	/// <summary>
	/// The residential role's building if there is one, otherwise the central hub.
	/// </summary>
	public BuildingModule GetHabitationModule()
	{
		if (crewResidentialRole != null && crewResidentialRole.buildingModule != null)
		{
			return crewResidentialRole.buildingModule;
		}
		return SceneReferenceController.SR.buildingManager.centralHubModule;
	}

	/// <summary>
	/// Returns null when the crew member has no instance for that id; callers must check.
	/// </summary>
	public VitalInstance ReturnVitalInstance(int id)
	{
		vitalValues.TryGetValue(id, out var value);
		return value;
	}

	/// <summary>
	/// Every role that is set must have a building, and the submarine role a submarine, each with a
	/// savable entity, since their IDs are read without null checks. Absent references are written
	/// as "-1".
	/// </summary>
	public object SaveData()
	{
		string crewSubmarineUID = "-1";
		string crewSubmarineRoleID = "-1";
		if (crewSubmarineRole != null)
		{
			crewSubmarineUID = crewSubmarineRole.submarineModule.savableEntity.uniqueID;
			crewSubmarineRoleID = crewSubmarineRole.uniqueID;
		}
		string text = "-1";
		if (destinationBuildingModule != null)
		{
			text = destinationBuildingModule.savableEntity.uniqueID;
		}
		string text3 = "-1";
		if (currentBuildingModule != null)
		{
			text3 = currentBuildingModule.savableEntity.uniqueID;
		}
		string text5 = "-1";
		string text6 = "-1";
		if (crewResidentialRole != null)
		{
			text5 = crewResidentialRole.buildingModule.savableEntity.uniqueID;
			text6 = crewResidentialRole.uniqueID;
		}
		string text7 = "-1";
		string text8 = "-1";
		if (crewWorkplaceRole != null)
		{
			text7 = crewWorkplaceRole.buildingModule.savableEntity.uniqueID;
			text8 = crewWorkplaceRole.uniqueID;
		}
		string text9 = "-1";
		string text10 = "-1";
		if (crewHoldingRole != null)
		{
			text9 = crewHoldingRole.buildingModule.savableEntity.uniqueID;
			text10 = crewHoldingRole.uniqueID;
		}
		string text11 = "-1";
		string text12 = "-1";
		if (crewPatientRole != null)
		{
			text11 = crewPatientRole.buildingModule.savableEntity.uniqueID;
			text12 = crewPatientRole.uniqueID;
		}
		string text13 = "-1";
		string text14 = "-1";
		if (crewRecreationRole != null)
		{
			text13 = crewRecreationRole.buildingModule.savableEntity.uniqueID;
			text14 = crewRecreationRole.uniqueID;
		}
		string text15 = "-1";
		string text16 = "-1";
		if (crewPrisonRole != null)
		{
			text15 = crewPrisonRole.buildingModule.savableEntity.uniqueID;
			text16 = crewPrisonRole.uniqueID;
		}
		string text17 = "-1";
		string text18 = "-1";
		// Only records whether crewObject was set; the object itself is not saved.
		bool hasObjectToPool = false;
		if (crewObject != null)
		{
			hasObjectToPool = true;
		}
		// An infinite last-viewed position is only logged; the value is still written to the save.
		if (crewLastViewedPosition == Vector3.positiveInfinity || crewLastViewedPosition == Vector3.negativeInfinity)
		{
			Debug.LogError(crewFirstName + " " + crewLastName + "'s LastViewedPosition is: " + crewLastViewedPosition);
		}
		// IndexOf returns -1 for a state missing from allStates, and both load methods turn -1
		// into index 0. The hospital and recreation IDs come from the patient and recreation
		// roles, not from hospitalBuildingModule or recreationBuildingModule.
		return new SavableEntityData
		{
			hasObjectToPool = hasObjectToPool,
			iPreviousStateIndex = SceneReferenceController.SR.crewManager.crewStateManager.allStates.IndexOf(iPreviousState),
			iCurrentStateIndex = SceneReferenceController.SR.crewManager.crewStateManager.allStates.IndexOf(iCurrentState),
			stateWaitTime = stateWaitTime,
			crewRefUID = crewRefUID,
			crewSpriteIndex = crewSpriteIndex,
			crewFirstName = crewFirstName,
			crewLastName = crewLastName,
			crewRole = crewRole,
			crewStatus = crewStatus,
			crewDescription = crewDescription,
			crewBodyTypeIndex = crewBodyTypeIndex,
			vitalValues = vitalValues,
			destinationBuildingModuleUID = text,
			currentBuildingModuleUID = text3,
			crewLastViewedTime = crewLastViewedTime,
			hasLastViewPosition = hasLastViewPosition,
			crewLastViewedPosition = (SerializableVector3)crewLastViewedPosition,
			crewLastViewedRotation = (SerializableVector3)crewLastViewedRotation.eulerAngles,
			currentCrewFloor = currentCrewFloor,
			crewSkinMaterialIndex = crewSkinMaterialIndex,
			crewJumpsuitWMaterialIndex = crewJumpsuitWMaterialIndex,
			pathLastActivePosition = pathLastActivePosition,
			walkSpeed = walkSpeed,
			pathEstinmatedTime = pathEstinmatedTime,
			pathTimeElapsed = pathTimeElapsed,
			crewGeneticInstability = crewGeneticInstability,
			genomeEffects = genomeEffects,
			crewSpecialistType = crewSpecialistType,
			isPatient = isPatient,
			isCrewMemberIncapacitated = isCrewMemberIncapacitated,
			isCrewAggressive = IsCrewAggressive,
			hasAggressiveChance = hasAggressionChance,
			aggressionChance = crewAggressionChance,
			livingQuartersBuildingModuleUID = text5,
			livingQuartersRoleUID = text6,
			workplaceBuildingModuleUID = text7,
			hospitalBuildingModuleUID = text11,
			recreationBuildingModuleUID = text13,
			prisonBuildingModuleUID = text15,
			secondaryRecreationBuildingModuleUID = text17,
			crewWorkplaceRoleID = text8,
			crewPatientRoleID = text12,
			crewRecreationRoleID = text14,
			crewPrisonRoleID = text16,
			crewSecondaryRecreationRoleID = text18,
			holdingAreaModuleID = text9,
			crewHoldingAreaRoleID = text10,
			crewSubmarineUID = crewSubmarineUID,
			crewSubmarineRoleID = crewSubmarineRoleID,
			crewLifespan = crewLifespan,
			crewAge = crewAge,
			hasLifespan = hasLifespan,
			lowQualityFoodHealthAffector = LowQualityFoodHealthAffector,
			lowQualityAirHealthAffector = LowQualityAirHealthAffector,
			sicknessHealthAffector = SicknessTraitHealthAffector,
			insomniaHealthAffector = InsomniaHealthAffector,
			crewInjuryType = CurrentInjuryType,
			injuryHealthAffector = InjuryHealthAffector,
			noFoodHealthAffector = NoFoodHealthAffector,
			noOxygenHealthAffector = NoOxygenHealthAffector,
			trait = trait
		};
	}

	/// <summary>
	/// Restores the same fields as LoadData for a crew member saved as dead. It takes no pooled
	/// object, reassigns no roles and sets no building references or navigation.
	/// </summary>
	public void LoadDeadCrewData(object loadData)
	{
		SavableEntityData savableEntityData = (SavableEntityData)loadData;
		if (savableEntityData.iPreviousStateIndex == -1)
		{
			savableEntityData.iPreviousStateIndex = 0;
		}
		iPreviousState = SceneReferenceController.SR.crewManager.crewStateManager.allStates[savableEntityData.iPreviousStateIndex];
		if (savableEntityData.iCurrentStateIndex == -1)
		{
			savableEntityData.iCurrentStateIndex = 0;
		}
		iCurrentState = SceneReferenceController.SR.crewManager.crewStateManager.allStates[savableEntityData.iCurrentStateIndex];
		stateWaitTime = savableEntityData.stateWaitTime;
		crewRefUID = savableEntityData.crewRefUID;
		crewSpriteIndex = savableEntityData.crewSpriteIndex;
		crewFirstName = savableEntityData.crewFirstName;
		crewLastName = savableEntityData.crewLastName;
		crewRole = savableEntityData.crewRole;
		crewStatus = savableEntityData.crewStatus;
		crewDescription = savableEntityData.crewDescription;
		crewBodyTypeIndex = savableEntityData.crewBodyTypeIndex;
		// Takes over the saved dictionary object itself rather than a copy.
		vitalValues = savableEntityData.vitalValues;
		crewLastViewedTime = savableEntityData.crewLastViewedTime;
		hasLastViewPosition = savableEntityData.hasLastViewPosition;
		crewLastViewedPosition = (Vector3)savableEntityData.crewLastViewedPosition;
		crewLastViewedRotation = Quaternion.Euler((Vector3)savableEntityData.crewLastViewedRotation);
		currentCrewFloor = savableEntityData.currentCrewFloor;
		crewSkinMaterialIndex = savableEntityData.crewSkinMaterialIndex;
		crewJumpsuitWMaterialIndex = savableEntityData.crewJumpsuitWMaterialIndex;
		pathLastActivePosition = savableEntityData.pathLastActivePosition;
		walkSpeed = savableEntityData.walkSpeed;
		pathEstinmatedTime = savableEntityData.pathEstinmatedTime;
		pathTimeElapsed = savableEntityData.pathTimeElapsed;
		crewGeneticInstability = savableEntityData.crewGeneticInstability;
		genomeEffects = savableEntityData.genomeEffects;
		crewSpecialistType = savableEntityData.crewSpecialistType;
		isPatient = savableEntityData.isPatient;
		isCrewMemberIncapacitated = savableEntityData.isCrewMemberIncapacitated;
		IsCrewAggressive = savableEntityData.isCrewAggressive;
		crewAggressionChance = savableEntityData.aggressionChance;
		hasAggressionChance = savableEntityData.hasAggressiveChance;
		crewLifespan = savableEntityData.crewLifespan;
		crewAge = savableEntityData.crewAge;
		hasLifespan = savableEntityData.hasLifespan;
		// The affectors go through their clamping setters, so a saved value above the current caps
		// is cut down. mostRecentHealthAffecter ends as NoOxygen, because that is the last setter
		// called. The injury affector is assigned directly and is not clamped.
		LowQualityFoodHealthAffector = savableEntityData.lowQualityFoodHealthAffector;
		LowQualityAirHealthAffector = savableEntityData.lowQualityAirHealthAffector;
		SicknessTraitHealthAffector = savableEntityData.sicknessHealthAffector;
		InsomniaHealthAffector = savableEntityData.insomniaHealthAffector;
		injuryHealthAffector = savableEntityData.injuryHealthAffector;
		NoFoodHealthAffector = savableEntityData.noFoodHealthAffector;
		NoOxygenHealthAffector = savableEntityData.noOxygenHealthAffector;
		trait = savableEntityData.trait;
		// A save with no injury type but an injury value at or above the cap of 67 is read as
		// Injury; otherwise the saved type is kept.
		if (savableEntityData.crewInjuryType == CrewHealthAffector.None && savableEntityData.injuryHealthAffector >= injuryHealthAffectorMax)
		{
			CurrentInjuryType = CrewHealthAffector.Injury;
		}
		else
		{
			CurrentInjuryType = savableEntityData.crewInjuryType;
		}
	}

	/// <summary>
	/// SaveData here is an unboxed copy, so the -1 corrections and the currentBuildingModuleUID
	/// rewrite below stay local to this call. The workplace role is resolved before the destination
	/// and current-building steps that navigate to it. The moving-to-building check comes last, so
	/// it sees any state set by the dock case.
	/// </summary>
	public void LoadData(object loadData)
	{
		SavableEntityData SaveData = (SavableEntityData)loadData;
		if (SaveData.iPreviousStateIndex == -1)
		{
			SaveData.iPreviousStateIndex = 0;
		}
		iPreviousState = SceneReferenceController.SR.crewManager.crewStateManager.allStates[SaveData.iPreviousStateIndex];
		if (SaveData.iCurrentStateIndex == -1)
		{
			SaveData.iCurrentStateIndex = 0;
		}
		iCurrentState = SceneReferenceController.SR.crewManager.crewStateManager.allStates[SaveData.iCurrentStateIndex];
		stateWaitTime = SaveData.stateWaitTime;
		crewRefUID = SaveData.crewRefUID;
		crewSpriteIndex = SaveData.crewSpriteIndex;
		crewFirstName = SaveData.crewFirstName;
		crewLastName = SaveData.crewLastName;
		crewRole = SaveData.crewRole;
		crewStatus = SaveData.crewStatus;
		crewDescription = SaveData.crewDescription;
		crewBodyTypeIndex = SaveData.crewBodyTypeIndex;
		vitalValues = SaveData.vitalValues;
		crewLastViewedTime = SaveData.crewLastViewedTime;
		hasLastViewPosition = SaveData.hasLastViewPosition;
		crewLastViewedPosition = (Vector3)SaveData.crewLastViewedPosition;
		crewLastViewedRotation = Quaternion.Euler((Vector3)SaveData.crewLastViewedRotation);
		currentCrewFloor = SaveData.currentCrewFloor;
		crewSkinMaterialIndex = SaveData.crewSkinMaterialIndex;
		crewJumpsuitWMaterialIndex = SaveData.crewJumpsuitWMaterialIndex;
		pathLastActivePosition = SaveData.pathLastActivePosition;
		walkSpeed = SaveData.walkSpeed;
		pathEstinmatedTime = SaveData.pathEstinmatedTime;
		pathTimeElapsed = SaveData.pathTimeElapsed;
		crewGeneticInstability = SaveData.crewGeneticInstability;
		genomeEffects = SaveData.genomeEffects;
		crewSpecialistType = SaveData.crewSpecialistType;
		isPatient = SaveData.isPatient;
		isCrewMemberIncapacitated = SaveData.isCrewMemberIncapacitated;
		IsCrewAggressive = SaveData.isCrewAggressive;
		crewAggressionChance = SaveData.aggressionChance;
		hasAggressionChance = SaveData.hasAggressiveChance;
		crewLifespan = SaveData.crewLifespan;
		crewAge = SaveData.crewAge;
		hasLifespan = SaveData.hasLifespan;
		trait = SaveData.trait;
		LowQualityFoodHealthAffector = SaveData.lowQualityFoodHealthAffector;
		LowQualityAirHealthAffector = SaveData.lowQualityAirHealthAffector;
		SicknessTraitHealthAffector = SaveData.sicknessHealthAffector;
		InsomniaHealthAffector = SaveData.insomniaHealthAffector;
		injuryHealthAffector = SaveData.injuryHealthAffector;
		NoFoodHealthAffector = SaveData.noFoodHealthAffector;
		NoOxygenHealthAffector = SaveData.noOxygenHealthAffector;
		if (SaveData.crewInjuryType == CrewHealthAffector.None && SaveData.injuryHealthAffector >= injuryHealthAffectorMax)
		{
			CurrentInjuryType = CrewHealthAffector.Injury;
		}
		else
		{
			CurrentInjuryType = SaveData.crewInjuryType;
		}
		// Obtains this crew member's scene object from the crew object pool manager before any
		// role is reassigned.
		SceneReferenceController.SR.crewManager.crewObjectPoolManager.GetCrewObject(this);
		// A missing residential building is logged. A building whose roles lack the saved role ID
		// leaves crewResidentialRole null without a log.
		if (!(SaveData.livingQuartersRoleUID == "-1"))
		{
			BuildingModule uniqueBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.livingQuartersBuildingModuleUID);
			if (uniqueBuildingModule != null)
			{
				crewResidentialRole = uniqueBuildingModule.buildingRoles.Where((BuildingRole x) => x.uniqueID == SaveData.livingQuartersRoleUID).FirstOrDefault();
				if (crewResidentialRole != null)
				{
					crewResidentialRole.AssignCrewToRole(this, fromLoad: true);
				}
			}
			else
			{
				Debug.LogError("Crew loaded in with SaveData.livingQuartersBuildingModuleUID, but no matching residential building could be found.");
			}
		}
		if (SaveData.crewWorkplaceRoleID != "-1")
		{
			BuildingModule uniqueBuildingModule2 = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.workplaceBuildingModuleUID);
			if (uniqueBuildingModule2 != null)
			{
				// Runs with searchForNextRole true, so the employed event and any recreation
				// assignment fire before the role itself is looked up.
				SetWorkplaceBuildingModule(uniqueBuildingModule2, searchForNextRole: true);
				crewWorkplaceRole = uniqueBuildingModule2.buildingRoles.Where((BuildingRole x) => x.uniqueID == SaveData.crewWorkplaceRoleID).FirstOrDefault();
				if (crewWorkplaceRole != null)
				{
					// If the crew member no longer qualifies, only a warning is logged;
					// crewWorkplaceRole still holds the role, but the crew member is not assigned
					// to it.
					if (crewWorkplaceRole.CrewEliegableForRole(crewSpecialistType, false, false))
					{
						crewWorkplaceRole.AssignCrewToRole(this, fromLoad: true);
					}
					else
					{
						Debug.LogWarning("Crew No Longer Valid For Building Role");
					}
				}
				else
				{
					Debug.LogError("Crew loaded in with SaveData.workplaceBuildingModuleUID and found a corresponding WorkPlaceBuildingModule, but their crewWorkplaceRoleID did not match any uniqueID of Roles within the building");
				}
			}
			else
			{
				Debug.LogError("Crew loaded in with SaveData.workplaceBuildingModuleUID, but no matching workplace building could be found.");
			}
		}
		if (SaveData.crewPatientRoleID != "-1")
		{
			if (SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.hospitalBuildingModuleUID) == null)
			{
				Debug.LogError("Crew (Patient) could not find their Hospital");
			}
			else
			{
				// The patient role is searched in the hospital's secondaryBuildingRoles, not in
				// buildingRoles. The medical bay rechecks treatable crew whether or not a matching
				// role was found.
				hospitalBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.hospitalBuildingModuleUID);
				crewPatientRole = hospitalBuildingModule.secondaryBuildingRoles.Where((BuildingRole x) => x.uniqueID == SaveData.crewPatientRoleID).FirstOrDefault();
				if (crewPatientRole != null)
				{
					crewPatientRole.AssignCrewToRole(this, fromLoad: true);
				}
				hospitalBuildingModule.medicalBayModule.CheckTreatableCrew();
			}
		}
		if (SaveData.crewPrisonRoleID != "-1")
		{
			BuildingModule uniqueBuildingModule4 = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.prisonBuildingModuleUID);
			if (uniqueBuildingModule4 != null)
			{
				crewPrisonRole = uniqueBuildingModule4.buildingRoles.Where((BuildingRole x) => x.uniqueID == SaveData.crewPrisonRoleID).FirstOrDefault();
				if (crewPrisonRole != null)
				{
					crewPrisonRole.AssignCrewToRole(this, fromLoad: true);
				}
				else
				{
					Debug.Log("Crew Found Brig, but not slot");
				}
			}
			else
			{
				Debug.LogError("Crew (Prisoner) could not find their brig");
			}
		}
		// When the holding building exists, a holding role is always restored: if the saved role
		// ID is no longer among its roles, a new holding-area role, locked against
		// auto-assignment, is added to that building for this crew member.
		if (SaveData.crewHoldingAreaRoleID != "-1" && SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.holdingAreaModuleID) != null)
		{
			BuildingModule uniqueBuildingModule5 = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.holdingAreaModuleID);
			crewHoldingRole = uniqueBuildingModule5.buildingRoles.Where((BuildingRole x) => x.uniqueID == SaveData.crewHoldingAreaRoleID).FirstOrDefault();
			if (crewHoldingRole == null)
			{
				crewHoldingRole = new BuildingRole
				{
					autoAssignmentLocked = true,
					buildingModule = uniqueBuildingModule5,
					roleType = RoleType.HoldingArea
				};
				uniqueBuildingModule5.buildingRoles.Add(crewHoldingRole);
			}
			crewHoldingRole.AssignCrewToRole(this, fromLoad: true);
		}
		if (SaveData.destinationBuildingModuleUID != "-1")
		{
			destinationBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.destinationBuildingModuleUID);
			if (destinationBuildingModule != null)
			{
				// A dock destination is not resumed. The crew member goes idle and is sent to
				// their workplace, home or holding area, or assigned to the central hub, whichever
				// comes first in that order. currentBuildingModuleUID is rewritten to that target
				// so the next step treats them as already there.
				if ((bool)destinationBuildingModule.dockModule)
				{
					iCurrentState = SceneReferenceController.SR.crewManager.crewStateManager.crewIdleState;
					if (crewWorkplaceRole != null)
					{
						SaveData.currentBuildingModuleUID = crewWorkplaceRole.buildingModule.savableEntity.uniqueID;
						SceneReferenceController.SR.crewManager.crewAssignmentManager.TryToNavigateCrewToDestination(this, crewWorkplaceRole.buildingModule);
					}
					else if (crewResidentialRole != null)
					{
						SaveData.currentBuildingModuleUID = crewResidentialRole.buildingModule.savableEntity.uniqueID;
						SceneReferenceController.SR.crewManager.crewAssignmentManager.TryToNavigateCrewToDestination(this, crewResidentialRole.buildingModule);
					}
					else if (crewHoldingRole != null)
					{
						SaveData.currentBuildingModuleUID = crewHoldingRole.buildingModule.savableEntity.uniqueID;
						SceneReferenceController.SR.crewManager.crewAssignmentManager.TryToNavigateCrewToDestination(this, crewHoldingRole.buildingModule);
					}
					else
					{
						SaveData.currentBuildingModuleUID = SceneReferenceController.SR.buildingManager.centralHubModule.savableEntity.uniqueID;
						SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignCrewToCentralHub(this, true);
					}
				}
				else
				{
					destinationBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.destinationBuildingModuleUID);
				}
			}
			else
			{
				destinationBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.destinationBuildingModuleUID);
			}
		}
		// A saved current building that no longer resolves leaves currentBuildingModule null; only
		// the "-1" sentinel falls back to the central hub. A crew member with a workplace role who
		// is anywhere else is sent back to work.
		if (SaveData.currentBuildingModuleUID != "-1")
		{
			currentBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.currentBuildingModuleUID);
			if (crewWorkplaceRole != null && currentBuildingModule != crewWorkplaceRole.buildingModule)
			{
				SceneReferenceController.SR.crewManager.crewAssignmentManager.TryToNavigateCrewToDestination(this, crewWorkplaceRole.buildingModule);
			}
		}
		else
		{
			currentBuildingModule = SceneReferenceController.SR.buildingManager.centralHubModule;
			Debug.LogError(SaveData.crewFirstName + " " + SaveData.crewLastName + " has a null current building module on load. Assigning the central hub as their new current building module.");
		}
		// Any failure finding the submarine or its role is caught and logged, including a null
		// unit or a missing role, so crewSubmarineRole may end up null or unassigned.
		if (SaveData.crewSubmarineUID != "-1")
		{
			ControllableUnit controllableUnit = SceneReferenceController.SR.prefabManager.GetControllableUnit(SaveData.crewSubmarineUID);
			try
			{
				crewSubmarineRole = controllableUnit.explorationSubmarineModule.submarineRoles.Where((BuildingRole x) => x.uniqueID == SaveData.crewSubmarineRoleID).FirstOrDefault();
				crewSubmarineRole.AssignCrewToRole(this, fromLoad: true);
			}
			catch
			{
				Debug.LogError("Crew member has non-null crewSubmarineID, but cannot find a matching submarine On Load. crewSubmarineID: " + SaveData.crewSubmarineUID);
			}
		}
		// Restarts navigation for a crew member saved mid-walk. The dock case above has already
		// switched the state to idle, so it does not pass this check.
		if (iCurrentState == SceneReferenceController.SR.crewManager.crewStateManager.crewMovingToBuilding && destinationBuildingModule != null)
		{
			SceneReferenceController.SR.crewManager.crewAssignmentManager.TryToNavigateCrewToDestination(this, destinationBuildingModule);
		}
	}

	/// <summary>
	/// Stores the workplace; with searchForNextRole false nothing else happens. Otherwise it
	/// triggers recreation assignment when the building has recreation in range. It then raises the
	/// employed event, or, for a null building, raises the unemployed event and releases any
	/// recreation role.
	/// </summary>
	public void SetWorkplaceBuildingModule(BuildingModule buildingModule, bool searchForNextRole = true)
	{
		workplaceBuildingModule = buildingModule;
		if (!searchForNextRole)
		{
			return;
		}
		if (buildingModule != null && buildingModule.recreationBuildingInRange)
		{
			SceneReferenceController.SR.recreationManager.AssignCrewToRecreationBuilding();
		}
		if (workplaceBuildingModule == null)
		{
			this.OnCrewBecomeUnemployed?.Invoke(this, false);
			if (crewRecreationRole != null)
			{
				crewRecreationRole.RemoveCrewFromRole(false, true);
			}
		}
		else
		{
			this.OnCrewBecomeEmployed?.Invoke(this, true);
		}
	}

	/// <summary>
	/// Raises OnCrewUnhoused only when both the living quarters and workplaceBuildingModule end up
	/// null.
	/// </summary>
	public void SetResidentialBuildingModule(BuildingModule buildingModule)
	{
		livingQuartersBuildingModule = buildingModule;
		if (livingQuartersBuildingModule == null && workplaceBuildingModule == null)
		{
			this.OnCrewUnhoused?.Invoke(this, true);
		}
	}

	public void SetHospitalBuildingModule(BuildingModule buildingModule)
	{
		hospitalBuildingModule = buildingModule;
	}

	public void SetRecreationBuildingModule(BuildingModule buildingModule)
	{
		recreationBuildingModule = buildingModule;
	}

	/// <summary>
	/// Excludes one building for 15 seconds. Any running timer is stopped first, so each call
	/// restarts the countdown, and passing null clears the exclusion at once without starting a
	/// timer. crewObject must be set whenever a timer is started or stopped, because the coroutines
	/// run on it.
	/// </summary>
	public void SetDoNotEnterBuildingModule(BuildingModule buildingModule)
	{
		DoNotEnterBuildingModule = buildingModule;
		if (resetDoNotEnterModuleCo != null)
		{
			crewObject.StopCoroutine(resetDoNotEnterModuleCo);
			resetDoNotEnterModuleCo = null;
		}
		if (!(buildingModule == null))
		{
			resetDoNotEnterModuleCo = ResetDoNotEnterModule();
			crewObject.StartCoroutine(resetDoNotEnterModuleCo);
		}
	}

	/// <summary>
	/// Waits the cached 15 seconds and then clears the exclusion; stopped early if
	/// SetDoNotEnterBuildingModule is called again.
	/// </summary>
	private IEnumerator ResetDoNotEnterModule()
	{
		yield return DoNotEnterBuildingModuleRestTime;
		DoNotEnterBuildingModule = null;
	}
}
