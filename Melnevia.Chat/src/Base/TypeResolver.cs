/*
 * Resolves type names for serialization and supplies JSON options that write enums as strings.
 * Init installs it as the process-wide resolver that SerializationHelper reads.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Base;

public class TypeResolver : ITypeResolver
{
    /// <summary>
    /// Type.GetType is tried first. A name it can't find is searched in each assembly loaded at
    /// that moment, and the first assembly containing it wins. Returns null when no assembly has
    /// it.
    /// </summary>
    public Type? Resolve(string name)
    {
        var type = Type.GetType(name);

        if (type == null)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type2 = assembly.GetType(name);

                if (type2 != null)
                {
                    type = type2;
                    break;
                }
            }
        }

        return type;
    }

    public string? GetTypeName(Type genericType)
    {
        return genericType.FullName;
    }

    public JsonSerializerOptions Options
    {
        // Returns a new options object on each access, so callers such as SerializeForHumans can
        // change it without affecting others.
        get
        {
            return new JsonSerializerOptions
            {
                Converters = { new JsonStringEnumConverter() }
            };
        }
    }


    /// <summary>
    /// Must run before any SerializationHelper method that reads the resolver; those methods throw
    /// otherwise.
    /// </summary>
    public static void Init()
    {
        TypeResolverSingleton.Set(new TypeResolver());
    }
}
