/*
 * Implements user storage by sending find, store and remove messages over the client transport.
 * Each message is tagged with AppId, UserId and the session token. The transport is connected on
 * demand before each call, and a missing session sends an empty token.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;
using Storage.Client;

namespace Melnevia.Chat.Client.Logic.RemoteStore;

public class MqServerSideStorage(IClientTransport transport, ISessionService sessionService) : IUserStorage
{
    private readonly ISessionService _sessionService = sessionService;
    private readonly IClientTransport _transport = transport;

    public string AppId { get; set; }

    public string UserId { get; set; }

    public async Task<T?> Get<T>(string id) where T : class, IUserEntity, new()
    {
        FindInUserStore r = new FindInUserStore(id);
        r.ForType<T>();

        r.ApplicationId = AppId;
        r.MelneviaUserId = UserId;

        var session = _sessionService.State()?.Token ?? string.Empty;
        if (!_transport.IsConnected)
        {
            await _transport.Connect();
        }

        // Waits for a FindInStoreResult reply and converts its data to T.
        var queryResult = await _transport.Request<FindInStoreResult>(r, session);
        return queryResult.TypedData<T>();
    }

    public async Task<IPayloadWithErrorAndId> Store<T>(T data) where T : class, IUserEntity, new()
    {
        // These assignments change the caller's own entity, so the object passed in carries this
        // store's app and user ids afterwards.
        data.ApplicationId = AppId;
        data.MelneviaUserId = UserId;
        var r = new StoreInUserStore().ForEntity(data);

        var session = _sessionService.State()?.Token ?? string.Empty;
        if (!_transport.IsConnected)
        {
            await _transport.Connect();
        }

        var queryResult = await _transport.Request<StoreInStoreResult>(r, session);
        return queryResult;
    }

    public async Task Remove<T>(string id) where T : class, IUserEntity, new()
    {
        if (!_transport.IsConnected)
        {
            await _transport.Connect();
        }
        var session = _sessionService.State()?.Token ?? string.Empty;

        var r = new RemoveFromUserStore().ForEntity<T>();
        r.Id = id;
        r.ApplicationId = AppId;
        r.MelneviaUserId = UserId;

        // Uses Send rather than Request, so no reply is read and the method finishes once the
        // message is sent.
        await _transport.Send(r, session);
    }
}
