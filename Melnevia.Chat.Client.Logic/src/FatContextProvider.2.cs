/*
 * Creates a new MelneviaFatClientContext for each request. It combines the asking app and the
 * runner with the session, server storage, local storage and culture services received at
 * construction. Because the context reads session state when it is built, a context created before
 * sign-in keeps the signed-out view.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Client.Logic;

public class FatContextProvider: IContextProvider
{
    private ISessionService _sessionService;
    private IServerStorageProvider _storageProvider;
    private ILocalClientStorageProvider _localClientStorage;
    private readonly Melnevia.Chat.Base.I18N.ICultureManager _cultureManager;

    public FatContextProvider(ISessionService sessionService, IServerStorageProvider storageProvider, ILocalClientStorageProvider localClientStorage, Melnevia.Chat.Base.I18N.ICultureManager cultureManager)
    {
        _sessionService = sessionService;
        _storageProvider = storageProvider;
        _localClientStorage = localClientStorage;
        _cultureManager = cultureManager;
    }

    public IContext GetContext(IApp whoIsAsking, IApplicationRunner applicationRunner, IClient client)
    {
        // Nothing is cached; every call returns a separate context object.
        return new MelneviaFatClientContext(client, whoIsAsking, _sessionService, _storageProvider, _localClientStorage, _cultureManager, applicationRunner);
    }
}
