/*
 * Builds runtime types from JSON schemas through the POCO creator, with IUserEntity passed as the
 * base type, and caches them in static, process-wide storage. The cache key joins app id, type
 * name and the full schema text, so an edited schema yields a new compile while an unchanged one
 * returns the cached type.
 */
using System.Collections.Concurrent;
using System.Runtime.Loader;

using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Server;

namespace Storage.Server;

public class DynamicTypeCompiler(IPocoCreator pocoCreator)
{
    private static readonly ConcurrentDictionary<string, AssemblyLoadContext> _contexts = new();
    private static readonly ConcurrentDictionary<string, Type> _cache = new();

    public async Task<Type?> GetOrCompile(string appId, string? nameSapce, string typeName, string jsonSchema)
    {
        var cacheKey = $"{appId}::{typeName}::{jsonSchema}";
        if (_cache.TryGetValue(cacheKey, out var cached))
            return cached;

        // Returns null without caching when the schema is blank or creation fails, so those cases
        // are tried again on each call.
        if (string.IsNullOrWhiteSpace(jsonSchema))
            return null;

        var type = await pocoCreator.CreateTypeFromJsonSchema(jsonSchema, nameSapce, typeof(IUserEntity));
        if (type == null)
            return null;

        // Validate namespace and type name before caching to ensure deterministic behavior
        if (type.Name != typeName)
            throw new InvalidOperationException($"Compiled type name '{type.FullName}' does not match expected type name '{typeName}'.");

        // A mismatch throws instead of caching, so a later call with the same key tries again.
        if (type.Namespace != nameSapce)
            throw new InvalidOperationException($"Compiled type namespace '{type.Namespace}' does not match expected namespace '{nameSapce}'.");

        if (type != null)
        {
            _cache[cacheKey] = type;
            return type;
        }

        return null;
    }
}
