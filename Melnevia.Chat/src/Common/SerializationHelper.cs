/*
 * JSON helpers over System.Text.Json. The overloads without explicit options use the configured
 * type resolver's options, so TypeResolverSingleton must be set first.
 */
using System.Text.Json;

namespace Melnevia.Chat.Common;

public static class SerializationHelper
{
    /// <summary>
    /// The value is declared as object, so the serializer writes the members of its runtime type.
    /// </summary>
    public static string Serialize(this object data)
    {
        return JsonSerializer.Serialize(data, TypeResolverSingleton.Resolver.Options);
    }

    public static string Serialize(this object data, Type type, JsonSerializerOptions options)
    {
        return JsonSerializer.Serialize(data, type, options);
    }

    public static string SerializeForHumans(this object data)
    {
        var options = TypeResolverSingleton.Resolver.Options;
        // This changes only this copy when the resolver returns fresh options, as TypeResolver
        // does.
        options.WriteIndented = true;
        return JsonSerializer.Serialize(data, options);
    }

    /// <summary>
    /// BaseApp uses this to convert a payload into an action's declared argument type.
    /// </summary>
    public static object? Deserialize(this string data, Type t)
    {
        return JsonSerializer.Deserialize(data, t, TypeResolverSingleton.Resolver.Options);
    }

    public static T? Deserialize<T>(this string data, JsonSerializerOptions options)
    {
        return JsonSerializer.Deserialize<T>(data, options);
    }

    public static T? Deserialize<T>(this string data)
    {
        return JsonSerializer.Deserialize<T>(data, TypeResolverSingleton.Resolver.Options);
    }
}
