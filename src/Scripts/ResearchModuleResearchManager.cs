/*
 * Describes one conversion: input types paired by index with amounts in the parallel list, one
 * output type with its amount, and a base production time defaulting to 10.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProductionResource
    {
        [Header("Base Data")]
        public int id;
        [Header("Input Resource Data")]
        public List<ResourceType> inputResources;
        public List<float> inputResourcesAmounts;
        [Header("Output Resource Data")]
        public ResourceType outputResource;
        
        public float outputResourcesAmounts;
        [Header("Conversion Data")]
        public float baseProductionTime = 10f;
    }
