/*
 * JSON extension methods over System.Text.Json. Overloads without explicit options use the
 * configured resolver's options, so they throw InvalidOperationException until
 * TypeResolverSingleton.Set has been called.
 */
using System.Text.Json;

namespace Melnevia.Chat.Common;

public static class SerializationHelper
{
    /// <summary>
    /// The value is typed as object, so System.Text.Json writes the properties of its runtime type.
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

        // Changes the options object returned by the resolver; with TypeResolver this is a new
        // object on each access.
        options.WriteIndented = true;

        return JsonSerializer.Serialize(data, options);
    }

    /// <summary>
    /// A JSON "null" literal returns null.
    /// </summary>
    public static object? Deserialize(this string data, Type t)
    {
        return JsonSerializer.Deserialize(data, t, TypeResolverSingleton.Resolver.Options);
    }

    public static T? Deserialize<T>(this string data, JsonSerializerOptions options) => JsonSerializer.Deserialize<T>(data, options);
    
    public static T? Deserialize<T>(this string data) => JsonSerializer.Deserialize<T>(data, TypeResolverSingleton.Resolver.Options);
}
