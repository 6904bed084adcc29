/*
 * Holds the process-wide type resolver that the serialization helpers read; Set replaces any
 * earlier one.
 */
namespace Melnevia.Chat.Common;

public static class TypeResolverSingleton
{
    private static ITypeResolver? _resolver;

    /// <summary>
    /// Throws until Set has been called, for example by TypeResolver.Init.
    /// </summary>
    public static ITypeResolver Resolver => _resolver
                                            ?? throw new InvalidOperationException(
                                                "Type resolver for serialization wasn't configured.");

    public static void Set(ITypeResolver typeResolver)
    {
        _resolver = typeResolver;
    }
}
