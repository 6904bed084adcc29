// Stand-in for the request context of the Melnevia server program: one per incoming message, for
// the user named in its token. Only what the server apps use is filled; the client-side members
// of IFatClientContext have nothing to stand for on a server.
using System.Globalization;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Server.Logic;

namespace MelneviaServer;

public class ServerContext(ServerHost server, ITransportInfo transportInfo, bool actsForUser = false) : IMelneviaServerContext
{
    public IRepository Repository => server.Repository;
    public IServerTransport Transport => server.Transport;
    public string MelneviaIdSender => TransportInfo.UserId;
    public IMelneviaServer Server => server;
    public ITransportInfo TransportInfo { get; } = transportInfo;
    public ICommsService Comms { get; set; } = server;
    public IUserStorage ApplicationStorage { get; private set; }

    public UserReference User => new()
    {
        Id = MelneviaIdSender,
        DisplayName = MelneviaIdSender == null ? null : Repository.FindById<MelneviaUser>(MelneviaIdSender).Result?.Name
    };

    public string CurrentCulture => CultureInfo.CurrentCulture.Name;

    /// <summary>
    /// A message counts as signed in when its token names a live session of its user; a context
    /// made by GetForUser acts for that user from the server itself.
    /// </summary>
    public bool IsNotAuthenticated()
        => !actsForUser && server.Sessions.GetSession(MelneviaIdSender, TransportInfo.Token) == null;

    public IMelneviaServerContext GetForUser(string userMelneviaId)
        => new ServerContext(server, new TransportInfo { UserId = userMelneviaId }, true) { Comms = Comms };

    public Task<IPayload> Run<TApp>(string actionName, IPayload argument = null) where TApp : IApp
        => ((IApp<IMelneviaServerContext>)server.Apps.OfType<TApp>().First()).Run(actionName, this, argument);

    public void InitApplicationStorage(string melneviaUserId, string applicationId)
        => ApplicationStorage = new UserStorage(server.RepoProvider.GetUserRepo<IUserEntity>(applicationId, melneviaUserId));

    public void InitSharedStorage(string appId) => throw new NotSupportedException("No server app shares storage.");
    public IClient Client => null;
    public IUserStorage DeviceStorage => null;
    public IAppDataFeed DataFeed => null;
    public ISharedStorageContext SharedStorage => null;

    public Task<IPayload> RunAction(string applicationName, string actionName, IPayload argument)
        => throw new NotSupportedException("Server apps run each other through Run<TApp>.");

    /// <summary>
    /// The storage of one user in one app, over that user's repository.
    /// </summary>
    private class UserStorage(IBaseRepository<IUserEntity> repository) : IUserStorage
    {
        public Task<T> Get<T>(string id) where T : class, IUserEntity, new() => repository.FindById<T>(id);

        public async Task<IPayloadWithErrorAndId> Store<T>(T entity) where T : class, IUserEntity, new()
        {
            await repository.Update(entity);
            return new StoreResult { Id = entity.Id };
        }

        public Task Remove<T>(string id) where T : class, IUserEntity, new() => repository.Delete<T>(id);
    }
}
