/*
 * Keeps an in-memory map from app id to the storage type names that app may use and the runtime
 * types behind them. RefreshAsync reads approved registrations from the repository, builds a fresh
 * map off to the side, and swaps it in with one reference assignment, so IsAllowed and ResolveType
 * read either the old or the new map and never a half-built one. Each type name is resolved
 * through the type resolver first and, failing that, compiled from its JSON schema.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Installer.Model;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Common;

namespace Storage.Server;

public class AppTypeRegistry : IAppTypeRegistry
{
    /// <summary>
    /// Replaced wholesale and not changed after it is published; volatile makes a new reference
    /// visible to readers on other threads.
    /// </summary>
    private volatile Dictionary<string, Dictionary<string, System.Type>> _index = new();
    private readonly IRepository _repository;
    private readonly ITypeResolver _typeResolver;
    private readonly DynamicTypeCompiler _compiler;
    private readonly ILogger<AppTypeRegistry> _logger;

    public AppTypeRegistry(
        IRepository repository,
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
    {
        return _index.TryGetValue(appId, out var types)
               && types.ContainsKey(typeName);
    }

    public System.Type? ResolveType(string appId, string typeName)
    {
        if (!_index.TryGetValue(appId, out var types)) return null;
        return types.TryGetValue(typeName, out var type) ? type : null;
    }

    public async Task RefreshAsync()
    {
        var registrations = await Task.Run(() => _repository.Find<AppRegistrationEntity>(e => e.Status == RegistrationStatus.Approved));

        // Keeps one registration per app, the one with the latest ConfirmedAt, falling back to
        // RequestedAt when unconfirmed; e.g. one confirmed at T2 and another only requested at T3
        // yields the T3 one.
        var latestPerApp = registrations.Where(r => r.PackageInfo?.App?.Id != null)
            .GroupBy(r => r.PackageInfo!.App!.Id!)
            .Select(g => g.OrderByDescending(r => r.ConfirmedAt ?? r.RequestedAt).First());

        // Registrations lacking an app id are still passed on so that RegisterAppTypes logs a
        // warning for each; they add nothing to the map.
        var withoutAppId = registrations.Where(r => r.PackageInfo?.App?.Id == null);

        var newIndex = new Dictionary<string, Dictionary<string, Type>>();

        foreach (var registration in latestPerApp.Concat(withoutAppId))
        {
            _logger.LogInformation("Processing approved app registration: {AppName} (Repo: {Repo}, Tag: {Tag})", registration.AppName, registration.Repo, registration.Tag);
            try
            {
                // A failure here is logged and skips only this registration; the rest still go
                // into the new map.
                var processed = await RegisterAppTypes(newIndex, registration);
                    
                if  (!processed)
                    continue;
                        
                _logger.LogInformation("Registered types for app: {AppName} (Repo: {Repo}, Tag: {Tag})", registration.AppName, registration.Repo, registration.Tag);
            }
            catch (Exception ex1)
            {
                _logger.LogError(ex1, "Error processing app registration: {AppName} (Repo: {Repo}, Tag: {Tag})", registration.AppName, registration.Repo, registration.Tag);
            }
        }

        // Publishing last means a refresh that throws before this point leaves the previous map in
        // place.
        _index = newIndex;
    }

    private async Task<bool> RegisterAppTypes(Dictionary<string, Dictionary<string, Type>> newIndex, AppRegistrationEntity registration)
    {
        var appInfo = registration.PackageInfo?.App;
        if (appInfo?.Id == null)
        {
            _logger.LogWarning("Skipping app registration with missing AppId: {AppName} (Repo: {Repo}, Tag: {Tag})", registration.AppName, registration.Repo, registration.Tag);
            return false;
        }

        // Reuses an existing entry if present, though each app id appears at most once in the
        // grouped input.
        if (!newIndex.TryGetValue(appInfo.Id, out var typeMap))
        {
            typeMap = new Dictionary<string, Type>();
            newIndex[appInfo.Id] = typeMap;
        }

        var storageDefs = appInfo.StorageDefinitions ?? Enumerable.Empty<StorageDefinitionInfo>();

        foreach (var storageDef in storageDefs)
        {
            if (string.IsNullOrWhiteSpace(storageDef.TypeName))
                continue;

            var type = _typeResolver.Resolve(storageDef.TypeName);
            if (type != null)
            {
                typeMap[storageDef.TypeName] = type;
            }
            else
            {
                // Splits at the last dot: "A.B.C" gives namespace "A.B" and name "C"; "C" gives a
                // null namespace and name "C".
                var nameSpace = storageDef.TypeName.Contains('.')
                    ? storageDef.TypeName[..storageDef.TypeName.LastIndexOf('.')]
                    : null;
                var name = storageDef.TypeName.Contains('.')
                    ? storageDef.TypeName[(storageDef.TypeName.LastIndexOf('.') + 1)..]
                    : storageDef.TypeName;

                var compiled = await _compiler.GetOrCompile(
                    appInfo.Id,
                    nameSpace,
                    name,
                    storageDef.JsonSchema);

                typeMap[storageDef.TypeName] = compiled!;
            }
        }

        return true;
    }
}
