/*
 * Wraps one ProductionResource so it can be stored as an asset.
 */
using UnityEngine;

[System.Serializable]
public class ProductionResourceScriptableObject : ScriptableObject
{
    public ProductionResource productionResource = new ProductionResource();
}
