/*
 * Non-living object tagged with a building, environmental or light source type.
 */
using UnityEngine;

[System.Serializable]
public class NonMinableObject : NonLivingObject
{
    public ObjectTypes objectType;
    
    public enum ObjectTypes
    {
        Building,
        Environmentental,
        LightSource
    }
}
