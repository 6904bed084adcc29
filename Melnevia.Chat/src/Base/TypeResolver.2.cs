/*
 * Resolves type names for serialization and supplies shared JSON options. Init must run before
 * SerializationHelper is used, because it installs this resolver in TypeResolverSingleton.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Base;

public class TypeResolver : ITypeResolver
{
    public Type? Resolve(string name)
    {
        var type = Type.GetType(name);

        if (type == null)
        {
            // Type.GetType with a name that is not assembly-qualified searches only the calling
            // assembly and the core library, so other loaded assemblies are scanned and the first
            // match wins.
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

    public string GetTypeName(Type genericType)
    {
        return genericType.FullName;
    }

    /// <summary>
    /// A new instance is returned on each access, so a caller's changes, such as the WriteIndented
    /// set in SerializeForHumans, do not carry over to other callers.
    /// </summary>
    public JsonSerializerOptions Options => new(){Converters = {new JsonStringEnumConverter()}};

    public static void Init()
    {
        TypeResolverSingleton.Set(new TypeResolver());
    }
}
