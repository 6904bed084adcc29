/*
 * Implements per-user storage by sending requests over a client transport instead of keeping data
 * locally. Each operation tags its request or entity with AppId and UserId and reads the current
 * session token, using an empty string when there is no session state. It also connects the
 * transport first if it is not connected. Get and Store await a typed reply, while Remove only
 * sends.
 */
using System;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Abstraction.Server;
using Storage.Client;

namespace Melnevia.Chat.Client.Logic.RemoteStore;

public class MqServerSideStorage : IUserStorage
{
    private readonly ISessionService _sessionService;
    private readonly IClientTransport _transport;

    /// <summary>
    /// Set by MqStorageProvider right after construction; the values are copied into each request
    /// as they are, including null if never set.
    /// </summary>
    public string AppId { get; set; }
    public string UserId { get; set; }
    public MqServerSideStorage(IClientTransport transport, ISessionService sessionService)
    {
        _transport = transport;
        _sessionService = sessionService;
    }

   public async Task<T> Get<T>(string id) where T : class, IUserEntity, new()
    {
        var request = new FindInUserStore(id);
        request.ForType<T>();
        request.ApplicationId = AppId;
        request.MelneviaUserId = UserId;
        var token = _sessionService.State()?.Token ?? string.Empty;
        if(!_transport.IsConnected) await _transport.Connect();
        var response = await _transport.Request<FindInStoreResult>(request, token);
        return response.TypedData<T>();
    }
    public async Task<IPayloadWithErrorAndId> Store<T>(T data) where T: class, IUserEntity, new()
    {
        // Changes the caller's entity: its ApplicationId and MelneviaUserId are overwritten before
        // it is wrapped and stay changed after the call.
        data.ApplicationId = AppId;
        data.MelneviaUserId = UserId;
        var r = new StoreInUserStore().ForEntity(data);
        var token = _sessionService.State()?.Token ?? string.Empty;
        if(!_transport.IsConnected) await _transport.Connect();
        return await _transport.Request<StoreInStoreResult>(r, token);
    }

    public async Task Remove<T>(string id) where T: class, IUserEntity, new()
    {
        if(!_transport.IsConnected) await _transport.Connect();
        var token = _sessionService.State()?.Token ?? string.Empty;
        var request = new RemoveFromUserStore().ForEntity<T>();
        request.Id = id;
        request.ApplicationId = AppId;
        request.MelneviaUserId = UserId;
        // Send is used instead of Request, so no result is read back and the method finishes
        // without confirming the removal.
        await _transport.Send(request, token);
    }
}
