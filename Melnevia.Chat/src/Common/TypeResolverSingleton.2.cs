/*
 * Holds the process-wide type resolver. Resolver throws InvalidOperationException until Set is
 * called, and each Set replaces the earlier resolver.
 */
using System.Text.Json;

namespace Melnevia.Chat.Common;

public static class TypeResolverSingleton
{
    private static ITypeResolver? _resolver;

    public static ITypeResolver Resolver
    {
        get
        {
            if (_resolver != null)
            {
                return _resolver;
            }

            throw new InvalidOperationException("Type resolver for serialization wasn't configured.");
        }
    }

    public static void Set(ITypeResolver typeResolver)
    {
        _resolver = typeResolver;
    }
}
