/*
 * Serializable snapshot of global multipliers for harvesting, quarrying, resources, food and water
 * consumption, happiness, health, walking, apprentice training, building speed and infection, plus
 * a list of per-resource multipliers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[System.Serializable]
public class GlobalBuffHandlerInfo
{
    public float harvestAmountMultiplyer;
    public float harvestSpeedMultiplyer;

    public float quarrySpeedMultiplier;
    public float quarryAmountMultiplyer;
    /// <summary>
    /// The empty list is only a default: the constructor replaces it with the caller's list, so it
    /// becomes null if null is passed.
    /// </summary>
    public List<float> individualResourceMultiplyer = new List<float>();


    public float resourceMultiplyer;

    public float foodConsumptionMultiplyer;
    public float waterConsumptionMultiplyer;
    public float happinessMultiplyer;

    public float maxHealthMultiplyer;
    public float healthRestorationMultiplyer;

    public float walkSpeedMultiplyer;

    public float apprenticeTrainingSpeedBuff;

    public float buildingSpeed;

    //infection
    public float chanceOfInfection;
    public float areaOfInfection;


    /// <summary>
    /// Arguments follow the field declaration order, except that the per-resource multiplier list
    /// comes last instead of after quarryAmountMultiplyer, so call sites must match this signature
    /// rather than the fields. The list is stored by reference, so changes made to it after
    /// construction show up in this record.
    /// </summary>
    public GlobalBuffHandlerInfo(float pHarvestAmountMultiplyer, float pharvestSpeedMultiplyer, float pQuarrySpeedMultiplier, float pQuarryAmountMultiplyer, float pResourceMultiplyer, float pFoodConsumptionMultiplyer, float pWaterConsumptionMultiplyer, float pHappinessMultiplyer,float pMaxHealthMultiplyer, float pHealthRestorationMultiplyer, float pWalkSpeedMultiplyer, float pApprenticeTrainingSpeedBuff,float pBuildingSpeed, float pChanceOfInfection, float pAreaOfInfection, List<float> pIndividualResourceMultiplyer)
    {
        harvestAmountMultiplyer = pHarvestAmountMultiplyer;
        harvestSpeedMultiplyer = pharvestSpeedMultiplyer;

        quarrySpeedMultiplier = pQuarrySpeedMultiplier;
        quarryAmountMultiplyer = pQuarryAmountMultiplyer;

        resourceMultiplyer = pResourceMultiplyer;

        foodConsumptionMultiplyer = pFoodConsumptionMultiplyer;
        waterConsumptionMultiplyer = pWaterConsumptionMultiplyer;
        happinessMultiplyer = pHappinessMultiplyer;

        maxHealthMultiplyer = pMaxHealthMultiplyer;
        healthRestorationMultiplyer = pHealthRestorationMultiplyer;

        walkSpeedMultiplyer = pWalkSpeedMultiplyer;

        apprenticeTrainingSpeedBuff = pApprenticeTrainingSpeedBuff;

        buildingSpeed = pBuildingSpeed;

        chanceOfInfection = pChanceOfInfection;
        areaOfInfection = pAreaOfInfection;

        individualResourceMultiplyer = pIndividualResourceMultiplyer;
    }
}
