/*
 * Stabilises the animal populations of habitats inside its area of effect. When the building
 * becomes fully functional, it registers itself with each habitat's inhabitant, and when the
 * building stops being functional, it removes itself again. The area module feeds
 * GetAllAOEHabitats, which drops anomalies and Abundant species and highlights the rest. After
 * placement, the area module is switched off and the highlights are shown only while the building
 * is selected. The chosen habitats are saved as unique IDs and resolved back into habitats on
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StabiliserModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    [Header("General References")]
    public BuildingModule buildingModule;
    public AreaOfEffectModule areaOfEffectModule;
    [Header("AOE")]
    [Header("Marine Stabiliser Variables")]
    public List<Habitat> aoeHabitats = new List<Habitat>();

    /// <summary>
    /// Subscribed to OnBuildingFullyFunctional. A value of true registers the stabiliser with every
    /// covered habitat, and false removes it.
    /// </summary>
    private void OnBuildingFunctionalityChange(object sender, bool value)
    {
        StabalizeInRangeHabitats(value);
    }
    private void StabalizeInRangeHabitats(bool toggle)
    {
        for (int i = 0; i < aoeHabitats.Count; i++)
        {
            if (toggle)
            {
                aoeHabitats[i].habitant.RegisterPopulationStabiliser(this);
            }
            else
            {
                aoeHabitats[i].habitant.RemovePopulationStabiliser(this);
            }
        }
    }
    public void GetAllAOEHabitats(List<Habitat> habitats)
    {
        // Old highlights are switched off before the list is replaced, so habitats that leave the
        // area are not left highlighted.
        SetAllHabitatsHighlightOff(aoeHabitats);

        aoeHabitats.Clear();

        // Anomalies and Abundant-rarity species are never stabilised.
        habitats = habitats.Where(x => !x.habitant.AnimalDefinition.IsAnomaly() && !(x.habitant.AnimalDefinition.animalRarity == AnimalRarity.Abundant)).ToList();

        // The field is replaced with a new list rather than filled in place.
        aoeHabitats = habitats;

        SetAllHabitatsHighlightOn(aoeHabitats);
    }
    public void RemoveAOEHabitat(Habitat hab)
    {
        aoeHabitats.Remove(hab);
    }
    private void SetAllHabitatsHighlightOn(List<Habitat> habitats)
    {
        for (int i = 0; i < habitats.Count; i++)
        {
            habitats[i].HoverEnter();
        }
    }
    private void SetAllHabitatsHighlightOff(List<Habitat> habitats)
    {
        for (int i = 0; i < habitats.Count; i++)
        {
            // Null entries are skipped, so destroyed habitats in the list do not stop the others
            // from being unhighlighted.
            if (habitats[i] == null)
            {
                continue;
            }
            habitats[i].HoverExit();
        }
    }
    public void OnPrePlacement()
    {
        buildingModule.objectAreaOfEffect.gameObject.SetActive(true);
    }
    public void OnCancelPrePlacement()
    {
    }
    public void OnPlacementComplete()
    {
        // Disabling the area module after placement stops further scanning, which fixes the
        // covered set at what was in range on placement.
        areaOfEffectModule.enabled = false;
        SetAllHabitatsHighlightOff(aoeHabitats);
    }
    public void OnConstructionComplete()
    {
        // The subscription starts only after construction, and OnDestroyBuilding removes it.
        buildingModule.OnBuildingFullyFunctional += OnBuildingFunctionalityChange;
    }
    public void OnFunctional()
    {
    }
    public void OnNonFunctional()
    {
    }
    public void OnSelect()
    {
        SetAllHabitatsHighlightOn(aoeHabitats);
    }
    public void OnDeselect()
    {
        SetAllHabitatsHighlightOff(aoeHabitats);
    }
    public void OnDestroyBuilding()
    {
        SceneReferenceController.SR.stabiliserManager.stabilisers.Remove(this);
        buildingModule.OnBuildingFullyFunctional -= OnBuildingFunctionalityChange;
    }
    private void OnDestroy()
    {
        SetAllHabitatsHighlightOff(aoeHabitats);
    }
    public void OnNoEnergy()
    {
    }
    public void OnNoOxygen()
    {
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
    public object SaveData()
    {
        List<string> habitatsinRange = new List<string>();
        for (int i = 0; i < aoeHabitats.Count; i++)
        {
            // Habitats are saved by unique ID, because object references cannot be stored.
            habitatsinRange.Add(aoeHabitats[i].savableEntity.uniqueID);
        }
        SavableEntityData savableEntityData = new SavableEntityData
        {
            aoeActive = areaOfEffectModule.enabled,
            inRangeHabitatsUIDs = habitatsinRange
        };

        return savableEntityData;
    }
    public void LoadData(object loadData)
    {
        SavableEntityData savableEntityData = (SavableEntityData)loadData;
        // This restores whether the area module was still scanning when the game was saved.
        areaOfEffectModule.enabled = savableEntityData.aoeActive;

        aoeHabitats.Clear();
        for (int i = 0; i < savableEntityData.inRangeHabitatsUIDs.Count; i++)
        {
            Habitat hab = SceneReferenceController.SR.prefabManager.GetUniqueHabitat(savableEntityData.inRangeHabitatsUIDs[i]);
            // The loaded list filters out anomalies only.
            if (hab.habitant.AnimalDefinition.IsAnomaly())
            {
                continue;
            }
            aoeHabitats.Add(hab);
        }
        // The current functional state is applied right away, so registrations match the loaded
        // building without waiting for a functionality change event.
        StabalizeInRangeHabitats(buildingModule.FullyFunctional);
    }
    [System.Serializable]
    public struct SavableEntityData
    {
        public bool aoeActive;
        public List<string> inRangeHabitatsUIDs;
    }
}
