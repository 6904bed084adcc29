/*
 * Turns a JSON schema into a CLR type through IPocoCreator. Results are cached per app and short
 * type name in a static dictionary shared by all instances, so later refreshes reuse them.
 */
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.JSCommon;
using System.Collections.Concurrent;
using System.Runtime.Loader;

namespace Storage.Server;

public class DynamicTypeCompiler
{
    private readonly IPocoCreator pocoCreator;

    public DynamicTypeCompiler(IPocoCreator pocoCreator)
    {
        this.pocoCreator = pocoCreator;
    }

    private static readonly ConcurrentDictionary<string, AssemblyLoadContext> _contexts = new();
    private static readonly ConcurrentDictionary<string, Type> _cache = new();

    public async Task<Type?> GetOrCompile(string appId, string? nameSapce, string typeName, string jsonSchema)
    {
        var cacheKey = $"{appId}::{typeName}";
        // On a hit, such as the key "app1::Order", the method returns before the schema or the
        // namespace is looked at.
        if (_cache.TryGetValue(cacheKey, out var cached)) return cached;
        if (string.IsNullOrWhiteSpace(jsonSchema)) return null;

        var compiles = await pocoCreator.CreateTypeFromJsonSchema(jsonSchema, nameSapce, typeof(IUserEntity));

        if (compiles is null) return null;
        // The generated type must carry exactly the requested name and namespace. Otherwise an
        // exception is thrown and nothing is cached.
        if(compiles.Name != typeName) {
            throw new InvalidOperationException($"Compiled type name '{compiles.FullName}' does not match expected type name '{typeName}'.");

        }

        if (compiles.Namespace != nameSapce)
        {
            throw new InvalidOperationException($"Compiled type namespace '{compiles.Namespace}' does not match expected namespace '{nameSapce}'.");
        }

        if (compiles is not null)
        {
            _cache[cacheKey] = compiles;
            return compiles;
        }

        return null;
    }
}
