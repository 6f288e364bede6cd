/*
 * Decides what a new clone becomes and how its genomes change its needs. SetCloneSpecialistType
 * sums specialist effects into per-type weights and draws a weighted random type. It then plays a
 * one-time cinematic for the first specialist clone, or for the first basic or generalist clone,
 * tracked by crew manager flags. SetCloneResourceEffects totals food and oxygen multipliers from
 * the batch and applies them to the clone.
 */
using System.Collections.Generic;
using UnityEngine;

public class GeneticModificationController : MonoBehaviour
{
    public float geneticInstabilitytechTreeModifier;
    public List<GeneticConsequence> geneticConsequences;
    public GeneticConsequence worshipperMessage;

    /// <summary>
    /// Start fills this with one zero per CrewSpecialistType value, which SetCloneSpecialistType
    /// relies on to index by (int) type.
    /// </summary>
    private List<float> crewSpecialistModifiers = new List<float>();
    private int randomChance;

    // Start is called before the first frame update
    public void Start()
    {
        for (int i = 0; i < ((CrewSpecialistType[])System.Enum.GetValues(typeof(CrewSpecialistType))).Length; i++)
        {
            crewSpecialistModifiers.Add(0f);
        }
    }

    public void SetCloneSpecialistType(List<SpecialistEffect> specialistEffects, Crew newCrewMember)
    {
        float totalChance = 0f;

        // Reset values before calculating
        for (int i = 0; i < crewSpecialistModifiers.Count; i++)
        {
            crewSpecialistModifiers[i] = 0f;
        }

        // apply specialists effects to the modifier values
        for (int i = 0; i < specialistEffects.Count; i++)
        {
            // Effects of the same type add together: Engineer effects of 30 and 20 give an
            // Engineer weight of 50.
            crewSpecialistModifiers[(int)specialistEffects[i].crewSpecialistType] += specialistEffects[i].specialistChance;
            totalChance += specialistEffects[i].specialistChance;
        }

        // The drawn index is cast back to CrewSpecialistType, so weight order follows enum order;
        // -1 falls back to Generalist below.
        int cloneTypeIndex = SceneReferenceController.SR.terrainGenerator.GetRandomWeightedIndex(crewSpecialistModifiers.ToArray());

        // Assign clone type
        if (cloneTypeIndex != -1)
        {
            newCrewMember.crewSpecialistType = (CrewSpecialistType)cloneTypeIndex;
        }
        else
        {
            Debug.LogError("cloneTypeIndex is -1, this should not occur, setting clone to generalist");

            newCrewMember.crewSpecialistType = CrewSpecialistType.Generalist;
        }

        // A first specialist clone sets its flag and returns, so its cinematic is the only one
        // that can play for this clone.
        if (newCrewMember.crewSpecialistType != CrewSpecialistType.Generalist && newCrewMember.crewSpecialistType != CrewSpecialistType.Basic && !SceneReferenceController.SR.crewManager.hasCloneSpecialist)
        {
            SceneReferenceController.SR.crewManager.hasCloneSpecialist = true;

            StartCoroutine(SceneReferenceController.SR.cineMachineManager.BuildingConstructedCinematic(transform, new Vector3(-150f, 150f, -150f), 5f, "_FirstSpecialistCloneCreated"));

            return;
        }

        // Generalist and Basic share "_FirstCloneCreated": each sets its own flag, but the
        // cinematic plays only while the other flag is false, so it shows once.
        if (newCrewMember.crewSpecialistType == CrewSpecialistType.Generalist && !SceneReferenceController.SR.crewManager.hasClonedGeneralist)
        {
            SceneReferenceController.SR.crewManager.hasClonedGeneralist = true;
            if (!SceneReferenceController.SR.crewManager.hasClonedBasic)
            {
                StartCoroutine(SceneReferenceController.SR.cineMachineManager.BuildingConstructedCinematic(transform, new Vector3(-150f, 150f, -150f), 5f, "_FirstCloneCreated"));
            }
        }
        else if (newCrewMember.crewSpecialistType == CrewSpecialistType.Basic && !SceneReferenceController.SR.crewManager.hasClonedBasic)
        {
            SceneReferenceController.SR.crewManager.hasClonedBasic = true;
            if (!SceneReferenceController.SR.crewManager.hasClonedGeneralist)
            {
                StartCoroutine(SceneReferenceController.SR.cineMachineManager.BuildingConstructedCinematic(transform, new Vector3(-150f, 150f, -150f), 5f, "_FirstCloneCreated"));
            }
        }
    }

    public void SetCloneResourceEffects(Crew crewMemberToModify, List<GenomeEffect> genomesUsedInCloneBatch)
    {
        float hungerEffect = 0f;
        float oxygenEffect = 0f;

        // Only FoodConsumption and OxygenConsumption genomes feed the sums: food multipliers 0.2
        // and 0.3 give ModifyHungerVital(0.5), and with no oxygen genome ModifyOxygenVital(0). The
        // full list still goes to AddResourceEffects.
        for (int i = 0; i < genomesUsedInCloneBatch.Count; i++)
        {
            if (genomesUsedInCloneBatch[i].resourceEffect == ResourceEffect.FoodConsumption)
            {
                hungerEffect += genomesUsedInCloneBatch[i].effectMultiplier;
            }

            if (genomesUsedInCloneBatch[i].resourceEffect == ResourceEffect.OxygenConsumption)
            {
                oxygenEffect += genomesUsedInCloneBatch[i].effectMultiplier;
            }
        }

        crewMemberToModify.ModifyHungerVital(hungerEffect);
        crewMemberToModify.ModifyOxygenVital(oxygenEffect);
        crewMemberToModify.AddResourceEffects(genomesUsedInCloneBatch);
    }
}
