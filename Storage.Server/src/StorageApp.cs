/*
 * Runs a storage server app that stores, finds and removes entities in shared repositories named
 * by the request and in per-user repositories keyed by application id and sender id. Handlers
 * registered in ServerOnInit get a repository from IRepoProvider and hand each operation to a
 * RepoWrapper over it. For user stores, the entity type comes from ITypeResolver for built-in
 * names and otherwise from IAppTypeRegistry, which also decides whether an app may use a custom
 * type. Store handlers return caught failures as translated error payloads, while find and remove
 * let exceptions propagate.
 */
using System.Text.Json;

using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Common;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Messaging;

using Storage.Client;

namespace Storage.Server;
/// <summary>
/// The primary constructor parameters are captured and used directly by every handler; the
/// translator also goes to the base app.
/// </summary>
public class StorageApp(ITypeResolver typeResolver, IRepoProvider repoProvider, ITranslator<Translations> translator, IAppTypeRegistry appTypeRegistry) : BaseServerApp(translator)
{
    #region Base

    #region Init
    protected override async Task ServerOnInit()
    {
        // Each call binds a request payload type to its handler and result type; the remove
        // handler has no result payload.
        AddAction<FindInStore, FindInStoreResult>(FindInStoreAction);
        AddAction<StoreInStore, StoreInStoreResult>(StoreInStoreAction);
        AddAction<FindInUserStore, FindInStoreResult>(FindInUserStoreAction);
        AddAction<StoreInUserStore, StoreInStoreResult>(StoreInUserStoreAction);

        AddAction<RemoveFromUserStore>(RemoveFromUserStoreAction);

        try
        {
            await appTypeRegistry.RefreshAsync();
        }
        catch
        {
            // Registry refresh is best-effort during boot.
        }
    }

    #endregion

    #endregion
    #region Client Actions

    /// <summary>
    /// Writes to a shared repository named by TypeName without any authentication check; only
    /// failures from StoreData are caught, since the repository is built before the try.
    /// </summary>
    private async Task<StoreInStoreResult> StoreInStoreAction(IMelneviaServerContext context, StoreInStore arg)
    {
        var repoName = arg.TypeName;
        var repo = new RepoWrapper<IEntity>(repoProvider.GetRepo(repoName), typeResolver);

        var result = new StoreInStoreResult
        {
            Success = false
        };

        try
        {
            await repo.StoreData(arg);
            result.Success = true;
        }
        catch (Exception ex)
        {
            return new StoreInStoreResult
            {
                Success = false
            }.WithError(translator, arg, "storeFailed", ex.Message);
        }

        return result;
    }

    /// <summary>
    /// Searches the shared repository named by Repository and wraps whatever comes back, null
    /// included.
    /// </summary>
    private async Task<FindInStoreResult> FindInStoreAction(IMelneviaServerContext context, FindInStore arg)
    {
        var repoName = arg.Repository;
        var repo = new RepoWrapper<IEntity>(repoProvider.GetRepo(repoName), typeResolver);
        var result = await repo.Search(arg);

        return new FindInStoreResult
        {
            Data = new GenericEnvelope<object>(result)
        };
    }
    #region User Actions
    private async Task RemoveFromUserStoreAction(IMelneviaServerContext context, RemoveFromUserStore request)
    {
        // Unauthenticated senders are ignored silently, with no error reply.
        if (context.IsNotAuthenticated())
            return;

        // Scoping by request.ApplicationId and the sender's id makes removal act on the sender's
        // own store.
        var repo = new RepoWrapper<IUserEntity>(repoProvider.GetUserRepo<IUserEntity>(request.ApplicationId, context.MelneviaIdSender), typeResolver);
        await repo.Remove(request);
    }

    private async Task<FindInStoreResult> FindInUserStoreAction(IMelneviaServerContext context, FindInUserStore request)
    {
        if(context.IsNotAuthenticated())
            return new FindInStoreResult().WithError(translator, request, "notAuthenticated");

        // Repository is treated as a type name here: built-in names skip the allow list, custom
        // names must be allowed for the app and resolvable by the registry.
        var customType = ResolveAllowedType<FindInStoreResult>(request.ApplicationId, request.Repository, request, out var error);
        if (error != null)
            return error;

        var repo = new RepoWrapper<IUserEntity>(repoProvider.GetUserRepo<IUserEntity>(request.ApplicationId, context.MelneviaIdSender), typeResolver);
        var result = await repo.Search(request, customType);
        
        return new FindInStoreResult
        {
            Data = new GenericEnvelope<object>(result)
        };
    }

    /// <summary>
    /// Stores an entity in the sender's user store: resolve the type, extract the entity, stamp its
    /// owner, validate custom types, then write.
    /// </summary>
    public async Task<StoreInStoreResult> StoreInUserStoreAction(IMelneviaServerContext context, StoreInUserStore request)
    {
        try
        {
            if (context.IsNotAuthenticated())
                return new StoreInStoreResult().WithError(translator, request, "notAuthenticated");

            IUserEntity? postData = null;

            var customType = typeResolver.Resolve(request.TypeName);

            // For a name the resolver does not know, the registry must resolve it for the app id
            // found in the payload, or an empty id if none is found; otherwise the request fails
            // with a message naming both.
            if (customType == null)
            {
                // applicationId may be present in the serialized data; best-effort extraction.
                var appId = TryReadApplicationId(request) ?? string.Empty;
                var resolved = appTypeRegistry.ResolveType(appId, request.TypeName);
                if (resolved == null)
                {
                    return new StoreInStoreResult { Success = false }.WithError(translator, request, "typeResolutionFailed", $"Type '{request.TypeName}' is not known and cannot be resolved for app '{appId}'");
                }
            }

            // Only built-in types are extracted here; a registry-only type leaves customType null,
            // so postData stays null for the block below.
            if (customType != null)
            {
                postData = RepoWrapper<IUserEntity>.ExtractData(request.TypeName, request, customType) as IUserEntity;
            }

            // Handles registry types and built-in types that did not extract to an IUserEntity;
            // ResolveAllowedType rechecks the allow list, and customType is replaced with its
            // result for StoreData.
            if (postData == null)
            {
                var appId = TryReadApplicationId(request) ?? string.Empty;
                var resolved = ResolveAllowedType<StoreInStoreResult>(appId, request.TypeName, request, out var error);
                if (error != null)
                    return error;

                postData = RepoWrapper<IUserEntity>.ExtractData(request.TypeName, request, resolved) as IUserEntity;
                customType = resolved;
            }

            // Extraction can still yield null if the data does not map to an IUserEntity of the
            // resolved type.
            if(postData == null)
            {
                return new StoreInStoreResult { Success = false }.WithError(translator, request, "storeFailed", "Entity extraction failed");
            }

            // The owner is always the authenticated sender, replacing any client-supplied value.
            postData.MelneviaUserId = context.MelneviaIdSender;
            // StoreData reads the entity from the request again, so it gets the stamped one.
            request.D = postData;

            // Built-in types need no registry check; only types of app registrations are validated.
            var allowed = typeResolver.Resolve(request.TypeName) != null ? null : ValidateAllowed<StoreInStoreResult>(postData.ApplicationId, request.TypeName, request);
            if (allowed != null)
                return allowed;

            // The target repository is derived from the stamped entity itself.
            var repo = new RepoWrapper<IUserEntity>(repoProvider.GetUserRepo<IUserEntity>(postData), typeResolver);
            await repo.StoreData(request, customType);
        }
        catch (Exception ex)
        {
            // Any exception from extraction, validation or storage is returned as storeFailed with
            // its message.
            return new StoreInStoreResult { Success = false }.WithError(translator, request, "storeFailed", ex.Message);
        }

        return new StoreInStoreResult
        {
            Success = true

        };
    }

    /// <summary>
    /// Returns a type with a null error, or null with an error payload. Example: a built-in name
    /// returns at once; a custom name not allowed for appId gives typeNotAllowed; an allowed name
    /// the registry cannot resolve gives typeResolutionFailed.
    /// </summary>
    private Type? ResolveAllowedType<TResult>(string appId, string typeName, IPayload request, out TResult? error)
        where TResult : class, IPayload, ITranslatableError, new()
    {
        var primitive = typeResolver.Resolve(typeName);
        if (primitive != null)
        {
            error = default;
            return primitive;
        }

        if (!appTypeRegistry.IsAllowed(appId, typeName))
        {
            var hint = new TResult();
            hint.WithError(translator, request, "typeNotAllowed");
            error = hint;
            return null;
        }

        var resolved = appTypeRegistry.ResolveType(appId, typeName);
        if (resolved == null)
        {
            var hint = new TResult();
            hint.WithError(translator, request, "typeResolutionFailed");
            error = hint;
            return null;
        }

        error = default;
        return resolved;
    }

    /// <summary>
    /// A null return means allowed; any non-null payload is sent back as the rejection.
    /// </summary>
    private TResult? ValidateAllowed<TResult>(string appId, string typeName, IPayload request)
        where TResult : class, IPayload, ITranslatableError, new()
    {
        if (!appTypeRegistry.IsAllowed(appId, typeName))
        {
            var err = new TResult();
            err.WithError(translator, request, "typeNotAllowed");
            return err;
        }

        return null;
    }

    /// <summary>
    /// Serializes D to JSON and reads a top-level ApplicationId, PascalCase first, then camelCase.
    /// It returns null for a null or blank serialization, a non-object root, a missing property, or
    /// a non-string value, whose GetString exception the catch absorbs.
    /// </summary>
    private static string? TryReadApplicationId(StoreInUserStore arg)
    {
        try
        {
            var raw = arg.D == null ? null : SerializationHelper.Serialize(arg.D);
            if (string.IsNullOrWhiteSpace(raw))
                return null;

            using var doc = JsonDocument.Parse(raw);
            if (doc.RootElement.TryGetProperty("ApplicationId", out var p))
                return p.GetString();
            if (doc.RootElement.TryGetProperty("applicationId", out var p2))
                return p2.GetString();
        }
        catch
        {
            // Best-effort only.
        }

        return null;
    }
    #endregion
    #endregion
}
