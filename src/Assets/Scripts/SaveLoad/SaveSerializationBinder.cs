using System;
using System.Linq;
using System.Runtime.Serialization;

//Lets the binary formatter make only the types the game's own files hold (saves, custom scenarios, settings): the game's types,
//primitives, strings, enums, arrays of these, and the generic collections of these with the comparers a Dictionary writes
public sealed class SaveSerializationBinder : SerializationBinder
{
    private static readonly string[] collectionTypes = { "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2", "System.Collections.Generic.KeyValuePair`2",
        "System.Collections.Generic.GenericEqualityComparer`1", "System.Collections.Generic.EnumEqualityComparer`1", "System.Collections.Generic.ObjectEqualityComparer`1" };

    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (IsAllowed(type))
        {
            return type;
        }

        throw new SerializationException("Unexpected type in file: " + typeName);
    }

    private static bool IsAllowed(Type type)
    {
        if (type == null || typeof(Delegate).IsAssignableFrom(type))
        {
            return false;
        }
        if (type.IsArray)
        {
            return IsAllowed(type.GetElementType());
        }
        if (type.IsGenericType)
        {
            return (type.Assembly == typeof(SaveSerializationBinder).Assembly || type.Assembly == typeof(object).Assembly && collectionTypes.Contains(type.GetGenericTypeDefinition().FullName))
                && type.GetGenericArguments().All(IsAllowed);
        }
        return type.Assembly == typeof(SaveSerializationBinder).Assembly || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object)
            || type == typeof(UnityEngine.Random.State); //the terrain's saved random states
    }
}
