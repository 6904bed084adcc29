/*
 * Keeps a per-app lookup from storage type names to CLR types, built from approved app
 * registrations. RefreshAsync loads the approved registrations, and RegisterAppTypes maps each
 * declared storage type either to a type the resolver already knows or to one compiled from its
 * JSON schema by DynamicTypeCompiler. The finished map replaces the old one in a single reference
 * swap, so IsAllowed and ResolveType see either the whole old index or the whole new one. Until
 * the first refresh the index is empty and every lookup fails.
 */
using Installer.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Common;

namespace Storage.Server;
public interface IAppTypeRegistry
{
    bool IsAllowed(string appId, string typeName);
    Type? ResolveType(string appId, string typeName);
    Task RefreshAsync();
}

public class AppTypeRegistry : IAppTypeRegistry
{
    private readonly IRepository _repository;
    private readonly ITypeResolver _typeResolver;
    private readonly DynamicTypeCompiler _compiler;
    private readonly ILogger<AppTypeRegistry> _logger;

    /// <summary>
    /// The outer key is the app Id and the inner key is the full declared type name. Volatile makes
    /// the swap in RefreshAsync visible to readers on other threads.
    /// </summary>
    private volatile Dictionary<string, Dictionary<string, Type>> _index = new();

    public AppTypeRegistry(IRepository repository,
        ITypeResolver typeResolver,
        DynamicTypeCompiler compiler,
        ILogger<AppTypeRegistry> logger)
    {
        _repository = repository;
        _typeResolver = typeResolver;
        _compiler = compiler;
        _logger = logger;
    }

    public bool IsAllowed(string appId, string typeName)
        => _index.TryGetValue(appId, out var m) && m.ContainsKey(typeName);

    public Type? ResolveType(string appId, string typeName)
    {
        // An unknown app or an unknown type name gives null, and names match case-sensitively
        // under the default comparer.
        if (_index.TryGetValue(appId, out var m) && m.TryGetValue(typeName, out var t)) return t;
        return null;
    }

    public async Task RefreshAsync()
    {
        // The repository query is synchronous, so it runs on the thread pool to avoid blocking the
        // caller.
        var approved = await Task.Run(() => _repository.Find<AppRegistrationEntity>(e => e.Status == AppRegistrationStatus.Approved)).ConfigureAwait(false);

        Dictionary<string, Dictionary<string, Type>> newIndex = new();

        foreach (var registration in approved)
        {
            _logger.LogInformation("Processing approved app registration: {AppName} (Repo: {Repo}, Tag: {Tag})", registration.AppName, registration.Repo, registration.Tag);
            // A failing registration, including a name mismatch thrown by the compiler, is logged
            // and skipped so the rest still load. Any types it registered before failing stay in
            // the new index.
            try
            {
                var result = await RegisterAppTypes(newIndex, registration);
                if(!result)
                {
                    continue;
                }

                _logger.LogInformation("Registered types for app: {AppName} (Repo: {Repo}, Tag: {Tag})", registration.AppName, registration.Repo, registration.Tag);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error processing app registration: {AppName} (Repo: {Repo}, Tag: {Tag})", registration.AppName, registration.Repo, registration.Tag);
            }
        }

        _index = newIndex;
    }

    private async Task<bool> RegisterAppTypes(Dictionary<string, Dictionary<string, Type>> newIndex, AppRegistrationEntity registration)
    {

        PackageApplicationInfo? appInfo = registration.PackageInfo?.App;
        if (appInfo?.Id is null)
        {
            _logger.LogWarning("Skipping app registration with missing AppId: {AppName} (Repo: {Repo}, Tag: {Tag})", registration.AppName, registration.Repo, registration.Tag);
            return false;
        }

        // Registrations that share an app Id merge into one map, and a later registration
        // overwrites an earlier one's entry for the same type name.
        if (!newIndex.TryGetValue(appInfo.Id, out var typeMap))
        {
            typeMap = new Dictionary<string, Type>();
            newIndex[appInfo.Id] = typeMap;
        }

        foreach (var storageDef in appInfo.StorageDefinitions ?? Enumerable.Empty<StorageDefinitionInfo>())
        {
            if (string.IsNullOrWhiteSpace(storageDef.TypeName)) continue;

            // If a known/built-in type exists, register it directly
            var resolved = _typeResolver.Resolve(storageDef.TypeName);
            if (resolved is not null)
            {
                typeMap[storageDef.TypeName] = resolved;
                continue;
            }

            // Otherwise compile from JSON schema (if provided)
            var nameSpace = storageDef.TypeName.Contains('.') ? storageDef.TypeName.Substring(0, storageDef.TypeName.LastIndexOf('.')) : null;
            var typeName = storageDef.TypeName.Contains('.') ? storageDef.TypeName.Substring(storageDef.TypeName.LastIndexOf('.') + 1) : storageDef.TypeName;
            var compiled = await _compiler.GetOrCompile(appInfo.Id, nameSpace, typeName, storageDef.JsonSchema);
            typeMap[storageDef.TypeName] = compiled;
        }

        return true;
    }
}
