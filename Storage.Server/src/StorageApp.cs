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
public class StorageApp(ITypeResolver typeResolver, IRepoProvider repoProvider, ITranslator<Translations> translator, IAppTypeRegistry appTypeRegistry) : BaseServerApp(translator)
{
    #region Base

    #region Init
    protected override async Task ServerOnInit()
    {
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

    private async Task<StoreInStoreResult> StoreInStoreAction(IMelneviaServerContext arg1, StoreInStore arg)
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
    private async Task RemoveFromUserStoreAction(IMelneviaServerContext arg1, RemoveFromUserStore arg2)
    {
        if (arg1.IsNotAuthenticated())
            return;

        var repo = new RepoWrapper<IUserEntity>(repoProvider.GetUserRepo<IUserEntity>(arg2.ApplicationId, arg1.MelneviaIdSender), typeResolver);
        await repo.Remove(arg2);
    }

    private async Task<FindInStoreResult> FindInUserStoreAction(IMelneviaServerContext arg1, FindInUserStore arg2)
    {
        if(arg1.IsNotAuthenticated())
            return new FindInStoreResult().WithError(translator, arg2, "notAuthenticated");

        var customType = ResolveAllowedType<FindInStoreResult>(arg2.ApplicationId, arg2.Repository, arg2, out var error);
        if (error != null)
            return error;

        var repo = new RepoWrapper<IUserEntity>(repoProvider.GetUserRepo<IUserEntity>(arg2.ApplicationId, arg1.MelneviaIdSender), typeResolver);
        var result = await repo.Search(arg2, customType);
        
        return new FindInStoreResult
        {
            Data = new GenericEnvelope<object>(result)
        };
    }

    public async Task<StoreInStoreResult> StoreInUserStoreAction(IMelneviaServerContext context, StoreInUserStore arg2)
    {
        try
        {
            if (context.IsNotAuthenticated())
                return new StoreInStoreResult().WithError(translator, arg2, "notAuthenticated");

            IUserEntity? postData = null;

            var customType = typeResolver.Resolve(arg2.TypeName);

            if (customType == null)
            {
                // applicationId may be present in the serialized data; best-effort extraction.
                var appId = TryReadApplicationId(arg2) ?? string.Empty;
                var resolved = appTypeRegistry.ResolveType(appId, arg2.TypeName);
                if (resolved == null)
                {
                    return new StoreInStoreResult { Success = false }.WithError(translator, arg2, "typeResolutionFailed", $"Type '{arg2.TypeName}' is not known and cannot be resolved for app '{appId}'");
                }
            }

            if (customType != null)
            {
                postData = RepoWrapper<IUserEntity>.ExtractData(arg2.TypeName, arg2, customType) as IUserEntity;
            }

            if (postData == null)
            {
                var appId = TryReadApplicationId(arg2) ?? string.Empty;
                var resolved = ResolveAllowedType<StoreInStoreResult>(appId, arg2.TypeName, arg2, out var error);
                if (error != null)
                    return error;

                postData = RepoWrapper<IUserEntity>.ExtractData(arg2.TypeName, arg2, resolved) as IUserEntity;
                customType = resolved;
            }

            if(postData == null)
            {
                return new StoreInStoreResult { Success = false }.WithError(translator, arg2, "storeFailed", "Entity extraction failed");
            }

            postData.MelneviaUserId = context.MelneviaIdSender;

            // Built-in types need no registry check; only types of app registrations are validated.
            var allowed = typeResolver.Resolve(arg2.TypeName) != null ? null : ValidateAllowed<StoreInStoreResult>(postData.ApplicationId, arg2.TypeName, arg2);
            if (allowed != null)
                return allowed;

            var repo = new RepoWrapper<IUserEntity>(repoProvider.GetUserRepo<IUserEntity>(postData), typeResolver);
            await repo.StoreData(arg2, customType);
        }
        catch (Exception ex)
        {
            return new StoreInStoreResult { Success = false }.WithError(translator, arg2, "storeFailed", ex.Message);
        }

        return new StoreInStoreResult
        {
            Success = true

        };
    }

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
