/*
 * Runs a storage server app that serves shared repositories, chosen by a name in the request, and
 * per-user repositories, scoped to an application id and the sender's id. Each handler gets a
 * repository from IRepoProvider, wraps it in a RepoWrapper and hands it the store, search or
 * remove. User-store handlers first reject unauthenticated senders. They then settle the payload's
 * CLR type through ITypeResolver, and if that fails, through IAppTypeRegistry, which is refreshed
 * once in ServerOnInit. Store handlers turn caught exceptions into result payloads with a
 * translated error key; the find and remove handlers let exceptions propagate.
 */
using System.Text.Json;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.Server;
using Melnevia.Chat.Common;
using Melnevia.Chat.Messaging;
using Storage.Client;
using ErrorHelper = Melnevia.Chat.Abstraction.Extensions.ErrorHelper;

namespace Storage.Server;

/// <summary>
/// Handlers are wired in ServerOnInit, and all of them share the four injected services, which are
/// set only in the constructor.
/// </summary>
public class StorageApp : BaseServerApp
{
    /// <summary>
    /// Maps a type name to a built-in CLR type; a null result sends the lookup on to the app type
    /// registry.
    /// </summary>
    private readonly ITypeResolver _typeResolver;
    private readonly IRepoProvider _repoProvider;
    private readonly ITranslator<Translations> _translator;
    /// <summary>
    /// Holds the per-application allow list and the custom-type lookup, filled by RefreshAsync
    /// during init.
    /// </summary>
    private readonly IAppTypeRegistry _appTypeRegistry;

    public StorageApp(
        ITypeResolver typeResolver,
        IRepoProvider repoProvider,
        ITranslator<Translations> translator,
        IAppTypeRegistry appTypeRegistry
    ) : base(translator)
    {
        _typeResolver = typeResolver;
        _repoProvider = repoProvider;
        _translator = translator;
        _appTypeRegistry = appTypeRegistry;
    }

    protected override async Task ServerOnInit()
    {
        // Each registration maps a request payload type to its handler and result type; the remove
        // handler is registered with no result type.
        AddAction<FindInStore, FindInStoreResult>(FindInStoreAction);
        AddAction<StoreInStore, StoreInStoreResult>(StoreInStoreAction);

        AddAction<FindInUserStore, FindInStoreResult>(FindInUserStoreAction);
        AddAction<StoreInUserStore, StoreInStoreResult>(StoreInUserStoreAction);
        AddAction<RemoveFromUserStore>(RemoveFromUserStoreAction);

        // A failed refresh is swallowed so startup continues; built-in types still resolve through
        // the type resolver.
        try
        {
            await _appTypeRegistry.RefreshAsync();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Shared-store write with no authentication check; TypeName doubles as the repository name,
    /// and GetRepo runs outside the try, so only failures from StoreData become a storeFailed error
    /// carrying the exception message.
    /// </summary>
    private async Task<StoreInStoreResult> StoreInStoreAction(IMelneviaServerContext arg1, StoreInStore arg)
    {
        var getEntityType = arg.TypeName;
        var repo = _repoProvider.GetRepo(getEntityType);
        var wrapper = new RepoWrapper<IEntity>(repo, _typeResolver);
        var result = new StoreInStoreResult() { Success = false };
        try
        {
            await wrapper.StoreData(arg);
            result.Success = true;
        }
        catch (Exception ex)
        {
            return new StoreInStoreResult() { Success = false }
                .WithError(_translator, arg, "storeFailed", ex.Message);
        }

        return result;
    }

    /// <summary>
    /// The Repository field selects the shared repository, and the search result is wrapped as is,
    /// null included, with no error path.
    /// </summary>
    private async Task<FindInStoreResult> FindInStoreAction(IMelneviaServerContext context, FindInStore arg)
    {
        var getEntityType = arg.Repository;
        var repo = _repoProvider.GetRepo(getEntityType);
        var wrapper = new RepoWrapper<IEntity>(repo, _typeResolver);
        IEntity? entityData = await wrapper.Search(arg);
        var result = new FindInStoreResult()
        {
            Data = new GenericEnvelope<object>(entityData)
        };
        return result;
    }

    private async Task RemoveFromUserStoreAction(IMelneviaServerContext arg1, RemoveFromUserStore arg2)
    {
        // Unauthenticated senders get no result and nothing is removed.
        if (arg1.IsNotAuthenticated())
        {
            return;
        }

        // Scoping by the sender's id keeps the removal inside the sender's own store for that
        // application.
        var repo = _repoProvider.GetUserRepo<IUserEntity>(arg2.ApplicationId, arg1.MelneviaIdSender);
        var tr = new RepoWrapper<IUserEntity>(repo, _typeResolver);
        await tr.Remove(arg2);
    }

    private async Task<FindInStoreResult> FindInUserStoreAction(IMelneviaServerContext arg1, FindInUserStore arg2)
    {
        if (arg1.IsNotAuthenticated())
            return new FindInStoreResult().WithError(_translator, arg2, "notAuthenticated");

        // Here the repository name is treated as a type name: a built-in type skips the allow
        // list, while a custom type must be both allowed for the app and resolvable.
        var resolvedType = ResolveAllowedType<FindInStoreResult>(arg2.ApplicationId, arg2.Repository, arg2, out var typeError);
        if (typeError != null) return typeError;

        var repo = _repoProvider.GetUserRepo<IUserEntity>(arg2.ApplicationId, arg1.MelneviaIdSender);
        var tr = new RepoWrapper<IUserEntity>(repo, _typeResolver);
        IEntity? entityData = await tr.Search(arg2, resolvedType);
        return new FindInStoreResult
        {
            Data = new(entityData)
        };
    }

    /// <summary>
    /// Stores one entity in the sender's user store: resolve the type, extract the entity, stamp
    /// the owner, check the allow list, then write it.
    /// </summary>
    public async Task<StoreInStoreResult> StoreInUserStoreAction(IMelneviaServerContext context, StoreInUserStore arg2)
    {
        try
        {
            if (context.IsNotAuthenticated())
                return new StoreInStoreResult().WithError(_translator, arg2, "notAuthenticated");

            IUserEntity? userEntity = null;
            Type? knownType = _typeResolver.Resolve(arg2.TypeName);
            if (knownType == null)
            {
                // An empty app id is used when none can be read from the payload, so the registry
                // lookup runs against the empty id.
                var appid = TryReadApplicationId(arg2) ?? string.Empty;
                var knowType = _appTypeRegistry.ResolveType(appid, arg2.TypeName);
                if(knowType is null)
                {
                    return new StoreInStoreResult() { Success = false }
                        .WithError(_translator, arg2, "typeResolutionFailed", $"Type '{arg2.TypeName}' is not known and cannot be resolved for app '{appid}'");
                }
            }

            // Only built-in types are extracted here; for a type found only in the registry,
            // knownType is still null, so userEntity stays null and the next block takes over.
            if (knownType is not null)
            {
                // Known/built-in types only need repo + deserialize (no type registry checks).
                userEntity = RepoWrapper<IUserEntity>.ExtractData(arg2.TypeName, arg2, knownType) as IUserEntity;
            }

            // Reached for registry types and for built-in types whose extraction gave no
            // IUserEntity; knownType is replaced so StoreData receives the resolved type.
            if (userEntity is null) {
                var appid = TryReadApplicationId(arg2) ?? string.Empty;
                var registryType = ResolveAllowedType<StoreInStoreResult>(appid, arg2.TypeName, arg2, out var typeError);
                if (typeError != null) return typeError;
                knownType = registryType;
                var extradata = RepoWrapper<IUserEntity>.ExtractData(arg2.TypeName, arg2, registryType);
                userEntity = extradata as IUserEntity;
            }
            if(userEntity is null) {
                return new StoreInStoreResult() { Success = false }
                    .WithError(_translator, arg2, "storeFailed", $"Entity extraction failed");
            }
            
            
            // The owner id always comes from the authenticated sender, overriding any value in the
            // payload, and the stamped entity is put back on the request.
            userEntity.MelneviaUserId = context.MelneviaIdSender;
            arg2.D = userEntity;

            // Checked against the entity's own ApplicationId, which can differ from the id read
            // from the payload earlier; built-in types go through this check too.
            var allowedError = ValidateAllowed<StoreInStoreResult>(userEntity.ApplicationId, arg2.TypeName, arg2);
            if (allowedError != null) return allowedError;

            // The target user repository is chosen from the entity itself rather than from request
            // fields.
            var repo = _repoProvider.GetUserRepo<IUserEntity>(userEntity);
            var tr = new RepoWrapper<IUserEntity>(repo, _typeResolver);
            await tr.StoreData(arg2, knownType);
        }
        catch (Exception ex)
        {
            // Any exception from extraction, validation or StoreData becomes storeFailed with the
            // exception message.
            return new StoreInStoreResult() { Success = false }
                .WithError(_translator, arg2, "storeFailed", ex.Message);
        }
        return new StoreInStoreResult() { Success = true };
    }

    /// <summary>
    /// Returns either a type with a null error or null with an error payload. A name known to the
    /// resolver returns at once; an unknown name not allowed for appId gives typeNotAllowed; an
    /// allowed name that the registry cannot resolve gives typeResolutionFailed.
    /// </summary>
    private Type? ResolveAllowedType<TResult>(string appId, string typeName, IPayload request, out TResult? error)
        where TResult : class, IPayload, ITranslatableError, new()
    {
        var knownType = _typeResolver.Resolve(typeName);
        if (knownType is not null) { error = null; return knownType; }

        if (!_appTypeRegistry.IsAllowed(appId, typeName))
        {
            error = new TResult().WithError(_translator, request, "typeNotAllowed");
            return null;
        }

        var t = _appTypeRegistry.ResolveType(appId, typeName);
        if (t == null)
        {
            error = new TResult().WithError(_translator, request, "typeResolutionFailed");
            return null;
        }

        error = null;
        return t;
    }

    /// <summary>
    /// Returns null when the type is allowed; callers treat any non-null result as a rejection to
    /// send back.
    /// </summary>
    private TResult? ValidateAllowed<TResult>(string appId, string typeName, IPayload request)
        where TResult : class, IPayload, ITranslatableError, new()
    {
        if (!_appTypeRegistry.IsAllowed(appId, typeName))
            return new TResult().WithError(_translator, request, "typeNotAllowed");

        return null;
    }

    /// <summary>
    /// Serializes D back to JSON and reads a top-level ApplicationId, trying PascalCase before
    /// camelCase. The result is null when D is null or serializes to blank, when the root is not an
    /// object or lacks the property, or when GetString throws on a non-string value; the catch
    /// absorbs these.
    /// </summary>
    private static string? TryReadApplicationId(StoreInUserStore arg)
    {
        try
        {
            var json = arg.D is null ? null : SerializationHelper.Serialize(arg.D);
            if (string.IsNullOrWhiteSpace(json)) return null;

            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.TryGetProperty("ApplicationId", out var appId)) return appId.GetString();
            if (doc.RootElement.TryGetProperty("applicationId", out var appId2)) return appId2.GetString();
        }
        catch
        {
            // ignore
        }

        return null;
    }
}
