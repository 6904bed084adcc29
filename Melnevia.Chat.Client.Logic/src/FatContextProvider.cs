/*
 * Builds the context that ApplicationRunner hands to an app when it runs one of the app's actions
 * or serves a context request. The runner passes the app, itself and the client, and this provider
 * adds the session, storage and culture services it was given.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Client.Logic
{
    /// <summary>
    /// Every app gets a fresh MelneviaFatClientContext per call. All those contexts share this
    /// provider's session, server storage, local storage and culture services.
    /// </summary>
    public class FatContextProvider : IContextProvider
    {
        private ISessionService _sessionService;
        private IServerStorageProvider _storageProvider;
        private ILocalClientStorageProvider _localClientStorage;
        private readonly ICultureManager _cultureManager;

        public FatContextProvider(ISessionService sessionService, IServerStorageProvider storageProvider, ILocalClientStorageProvider localClientStorage, ICultureManager cultureManager)
        {
            _sessionService = sessionService;
            _storageProvider = storageProvider;
            _localClientStorage = localClientStorage;
            _cultureManager = cultureManager;
        }

        /// <summary>
        /// whoIsAsking is the app that will receive this context.
        /// </summary>
        public IContext GetContext(IApp whoIsAsking, IApplicationRunner applicationRunner, IClient client)
        {
            return new MelneviaFatClientContext(client, whoIsAsking, _sessionService, _storageProvider, _localClientStorage, _cultureManager, applicationRunner);
        }
    }
}
