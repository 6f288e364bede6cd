using System;
using UnityEngine;

/// <summary>Marks a list or array indexed by an enum, so each element is labelled with the enum's value name.</summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumListLookupAttribute : PropertyAttribute
{
    public readonly Type enumType;
    public readonly string[] names;

    public EnumListLookupAttribute(Type enumType)
    {
        this.enumType = enumType;
        names = enumType != null && enumType.IsEnum ? Enum.GetNames(enumType) : new string[0];
    }
}
