/*
 * Stores a production building's saved progress: the resource type it makes, the fractional amount
 * produced so far, fuel held, counts of produced resources and by-products, a production cap and
 * an output resource number. The constructor copies each argument into its field.
 */
using UnityEngine;

[System.Serializable]
public class ProductionModuleInfo
{
    public ResourceType resourceTypeProduced;

    public float currentResourceProduced;
    public int fuelHeldInBuilding;

    public int numberOfProducedResources;
    public int numberOfByProductsProduced;


    public int maxAmountToProduce;

    public int outputResourceNum;

    public ProductionModuleInfo(ResourceType pPresourceTypeProduced, float pCurrentResourceProduced, int pFuelHeldInBuilding, int pNumberOfProducedResources, int pNumberOfByProductsProduced, int pMaxAmountToProduce, int pOutputResourceNum)
    {
        resourceTypeProduced = pPresourceTypeProduced;

        currentResourceProduced = pCurrentResourceProduced;
        fuelHeldInBuilding = pFuelHeldInBuilding;

        numberOfProducedResources = pNumberOfProducedResources;
        numberOfByProductsProduced = pNumberOfByProductsProduced;

        maxAmountToProduce = pMaxAmountToProduce;
        outputResourceNum = pOutputResourceNum;
    }


}
