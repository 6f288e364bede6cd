/*
 * Turns a building into an oxygen source whose output depends on its building module's power, crew
 * and functional state, scaled by upgrades and scenario settings. A coroutine checks once a second
 * whether the building is fully functional with output above zero, and switches its animation,
 * sound and production state to match. Output for a given score is chosen in 20 percent steps of
 * the maximum, and every change to the output fires OnO2OutputChange. On placement the generator
 * merges its oxygen grid with that of its first adjacent building and first tunnel. On load it
 * registers its building module with the oxygen manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OxygenGeneratorModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
	[Header("Oxygen Generator")]
	public BuildingModule buildingModule;

	public event EventHandler<BuildingModule> OnO2OutputChange;

	private int _currentOxygenOutput;
	/// <summary>
	/// The setter fires OnO2OutputChange only when the value actually differs, so assigning the
	/// same output twice raises no event.
	/// </summary>
	public int currentOxygenOutput
	{
		get
		{
			return _currentOxygenOutput;
		}
		set
		{
			if (_currentOxygenOutput != value)
			{
				_currentOxygenOutput = value;
				OnO2OutputChange?.Invoke(this, buildingModule);
			}
		}
	}

	[SerializeField]
	private float maxOxygenOutput;
	private UpgradeController.OxygenGeneratorUpgrades cachedOxygenGeneratorUpgrades;

	public List<BuildingModule> allBuildingModules = new List<BuildingModule>();

	public float oxygenRemaining;
	public float upgradeMultiplier;

	/// <summary>
	/// Ten flags that Start sets to true. LoadData can replace the array with the saved one.
	/// </summary>
	public bool[] savedActiveOxygenBuildings = new bool[10];

	/// <summary>
	/// generatorState is recomputed every second. currentState holds the last applied value, and
	/// both are saved.
	/// </summary>
	private BuildingProductionState generatorState = BuildingProductionState.Inactive;
	private BuildingProductionState currentState = BuildingProductionState.Inactive;

	/// <summary>
	/// Multiplies the base output by the upgrade multiplier for this building type and by the
	/// scenario's oxygen multiplier. For example, 10 with multipliers 1.5 and 2 gives 30. Without a
	/// scene reference controller it returns the raw base value.
	/// </summary>
	public float MaxOxygenOutput
	{
		get
		{
			if (SceneReferenceController.SR != null)
			{
				return (maxOxygenOutput * SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingModule.buildingType).oxygenGeneratorUpgrades.oxygenOutputMult) * Game.current.scenarioSettings.oxygenOxygenMult;
			}
			else
			{
				return maxOxygenOutput;
			}
		}
		// The setter stores the base value, so reading the property back applies the multipliers
		// again.
		set => maxOxygenOutput = value;
	}

	public AudioSource oxygenAudioSource;

	WaitForSeconds
		checkOxygenDelay = new WaitForSeconds(1f);

	int onHash = Animator.StringToHash("On");

	void Start()
	{
		for (int i = 0; i < savedActiveOxygenBuildings.Length; i++)
		{
			savedActiveOxygenBuildings[i] = true;
		}

		StartCoroutine(CheckOxygenGeneratorProvidingOxygen());
	}

	/// <summary>
	/// Runs for the object's lifetime at one check per second. The animation is only driven when
	/// the child prefab has an animation controller, and sound only when an audio source is
	/// assigned.
	/// </summary>
	IEnumerator CheckOxygenGeneratorProvidingOxygen()
	{
		while (true)
		{
			if (buildingModule.FullyFunctional)
			{
				// A functional generator with zero output is still treated as inactive.
				if (currentOxygenOutput > 0)
				{
					if (buildingModule.childBuildingPrefab.animationController != null)
					{
						buildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, true);
					}

					if (oxygenAudioSource != null)
					{
						if (!oxygenAudioSource.isPlaying)
						{
							oxygenAudioSource.Play();
						}
					}

					generatorState = BuildingProductionState.Active;
				}
				else
				{
					if (buildingModule.childBuildingPrefab.animationController != null)
					{
						buildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, false);
					}

					if (oxygenAudioSource != null)
					{
						if (oxygenAudioSource.isPlaying)
						{
							oxygenAudioSource.Stop();
						}
					}

					generatorState = BuildingProductionState.Inactive;
				}
			}
			else
			{
				if (buildingModule.childBuildingPrefab.animationController != null)
				{
					buildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, false);
				}

				if (oxygenAudioSource != null)
				{
					if (oxygenAudioSource.isPlaying)
					{
						oxygenAudioSource.Stop();
					}
				}
				generatorState = BuildingProductionState.Inactive;
			}

			if (currentState != generatorState)
			{
				currentState = generatorState;
			}

			yield return checkOxygenDelay;
		}
	}

	/// <summary>
	/// When the developer switch for requirements is off, this always returns true. Otherwise it
	/// needs required power to equal current power, and at least one workplace crew member when
	/// crew is required.
	/// </summary>
	public bool CanGenerateOxygen()
	{
		var canGenerateOxygen = false;
		if (DeveloperMode.DM.buildingsRequireCrewPowerOxygen == true)
		{
			if (buildingModule.requiresPower == true)
			{
				if (buildingModule.requiresCrew == true)
				{
					if (buildingModule.allWorkplaceCrew.Count > 0)
					{
						if (buildingModule.RequiredPower == buildingModule.CurrentPower)
						{
							canGenerateOxygen = true;
						}
					}
					else
					{
						canGenerateOxygen = false;
					}
				}
				else
				{
					if (buildingModule.RequiredPower == buildingModule.CurrentPower)
					{
						canGenerateOxygen = true;
					}
				}
			}
			else
			{
				canGenerateOxygen = true;
			}
		}
		else
		{
			canGenerateOxygen = true;
		}

		return canGenerateOxygen;
	}

	/// <summary>
	/// The central hub always gives its full maximum, regardless of score.
	/// </summary>
	public int CalculateOxygenOutputFromScore(float currentScore)
	{
		if (buildingModule.buildingType == BuildingTypesEnum.CentralHub)
		{
			return (int)MaxOxygenOutput;
		}
		else
		{
			var percentageModifier = 0f;
			if (DeveloperMode.DM.buildingsRequireCrewPowerOxygen == true)
			{
				if (buildingModule.FullyFunctional == true)
				{
					float scorePercent = currentScore;

					// Maps score to tiers: 80–100 gives 100%, 60–80 gives 80%, 40–60 gives 60%,
					// 20–40 gives 40%, and 10–20 gives 20% of the maximum. A score of 65 with a
					// maximum of 50 gives 40. Scores under 10 or above 100 give 0.
					if (scorePercent >= 80 && scorePercent <= 100)
					{
						percentageModifier = MaxOxygenOutput;
					}
					else if (scorePercent >= 60 && scorePercent < 80)
					{
						percentageModifier = (MaxOxygenOutput * 0.8f);
					}
					else if (scorePercent >= 40 && scorePercent < 60)
					{
						percentageModifier = (MaxOxygenOutput * 0.6f);
					}
					else if (scorePercent >= 20 && scorePercent < 40)
					{
						percentageModifier = (MaxOxygenOutput * 0.4f);
					}
					else if (scorePercent >= 10 && scorePercent < 20)
					{
						percentageModifier = (MaxOxygenOutput * 0.2f);
					}
					else
					{
						percentageModifier = 0f;
					}
				}
				else
				{
					percentageModifier = 0f;
				}
			}
			else
			{
				// With the requirements switch off, the full maximum is returned even if the
				// building is not fully functional.
				percentageModifier = MaxOxygenOutput;
			}
			// The cast truncates toward zero, so 0.6 × 25 = 15 stays 15, while 0.2 × 12 = 2.4
			// becomes 2.
			return (int)percentageModifier;
		}
	}

	#region Save/Load

	[Serializable]
	public struct SavableEntityData
	{
		public List<string> allBuildingModuleUIDS;
		public int currentOxygenOutput;
		public float oxygenRemaining;
		public bool[] savedActiveOxygenBuildings;
		public BuildingProductionState generatorState;
		public BuildingProductionState currentState;
	}

	public object SaveData()
	{
		List<string> allBuildingUIDs = new List<string>();

		for (int i = 0; i < allBuildingModules.Count; i++)
		{
			allBuildingUIDs.Add(allBuildingModules[i].savableEntity.uniqueID);
		}

		return new SavableEntityData
		{
			allBuildingModuleUIDS = allBuildingUIDs,
			currentOxygenOutput = currentOxygenOutput,
			oxygenRemaining = oxygenRemaining,
			savedActiveOxygenBuildings = savedActiveOxygenBuildings,
			generatorState = generatorState,
			currentState = currentState
		};
	}

	public void LoadData(object loadData)
	{
		OxygenGeneratorModule.SavableEntityData data = (OxygenGeneratorModule.SavableEntityData)loadData;
		for (int i = 0; i < data.allBuildingModuleUIDS.Count; i++)
		{
			allBuildingModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.allBuildingModuleUIDS[i]));
		}

		// Assigning through the property fires OnO2OutputChange if the loaded value differs from
		// the current one.
		currentOxygenOutput = data.currentOxygenOutput;
		oxygenRemaining = data.oxygenRemaining;
		savedActiveOxygenBuildings = data.savedActiveOxygenBuildings;
		generatorState = data.generatorState;
		currentState = data.currentState;
		// Loading registers the building module with the oxygen manager's list of generator
		// modules.
		SceneReferenceController.SR.oxygenManager.oxygenGenModules.Add(buildingModule);

	}

	public void OnPrePlacement()
	{
	}

	public void OnCancelPrePlacement()
	{
	}

	public void OnPlacementComplete()
	{
		// Only the first adjacent building and the first tunnel are checked, and a merge happens
		// only when that neighbour already has a grid.
		if (buildingModule.connectedAdjacentBuildings.Count > 0)
		{
			if (buildingModule.connectedAdjacentBuildings[0].oxygenGridRef != null)
			{
				List<OxygenGrid> cacheList = new List<OxygenGrid>() { buildingModule.oxygenGridRef, buildingModule.connectedAdjacentBuildings[0].oxygenGridRef };
				SceneReferenceController.SR.oxygenGridManager.CombineGrids(cacheList);
			}
		}

		if (buildingModule.connectedTunnels.Count > 0)
		{
			if (buildingModule.connectedTunnels[0].buildingModule.oxygenGridRef != null)
			{
				List<OxygenGrid> cacheList = new List<OxygenGrid>() { buildingModule.oxygenGridRef, buildingModule.connectedTunnels[0].buildingModule.oxygenGridRef };
				SceneReferenceController.SR.oxygenGridManager.CombineGrids(cacheList);
			}
		}
	}

	#endregion

	public void OnConstructionComplete()
	{
	}

	public void OnFunctional()
	{
	}

	public void OnNonFunctional()
	{
	}

	public void OnSelect()
	{
	}

	public void OnDeselect()
	{
	}

	public void OnDestroyBuilding()
	{
	}
	public void OnNoEnergy()
	{
		return;
	}

	public void OnNoOxygen()
	{
		return;
	}

	public void OnManualPowerToggle(bool toggle)
	{
	}

	public void OnConnectionCompleteMale(BuildingModule buildingModule)
	{
	}
	public void OnConnectionCompleteFemale(BuildingModule buildingModule)
	{
	}
	public ValidityResponse OnValidityCheck()
	{
		return new ValidityResponse(true, "");
	}
}
