using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Lets BinaryFormatter build only the game's own types and the plain values and generic
/// collections that they hold, so that a save, a mod file or a message from another player can
/// make it build no other type. What the game writes reads back through it unchanged.
/// </summary>
public class GameTypesBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (type == null || !IsAllowed(type))
            throw new SerializationException("Type not allowed: " + typeName + ", " + assemblyName);
        return type;
    }

    static bool IsAllowed(Type type)
    {
        if (type.IsArray)
            return IsAllowed(type.GetElementType());
        if (type.Assembly == typeof(GameTypesBinder).Assembly || type.IsEnum || type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))
            return true;
        // List, Dictionary and their comparers live in object's assembly; HashSet there too, or in its own.
        return (type.Assembly == typeof(object).Assembly || type.Assembly == typeof(HashSet<>).Assembly)
            && type.Namespace == "System.Collections.Generic" && Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
    }
}
