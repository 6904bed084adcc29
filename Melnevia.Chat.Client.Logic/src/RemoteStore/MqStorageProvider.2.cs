/*
 * Creates remote per-user storages that share one transport and session service, each carrying its
 * own app and user ids.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Client.Logic.RemoteStore;

public class MqStorageProvider : IServerStorageProvider
{
    private readonly IClientTransport _transport;
    private readonly ISessionService _sessionService;

    public MqStorageProvider(IClientTransport transport, ISessionService sessionService)
    {
        _transport = transport;
        _sessionService = sessionService;
    }

    /// <summary>
    /// Unlike the local provider, the argument order here is appId, then userId; swapping them
    /// would send the ids in the wrong request fields.
    /// </summary>
    public IUserStorage GetStorage(string appId, string userId)
    {
        return new MqServerSideStorage(_transport, _sessionService)
        {
            AppId = appId,
            UserId = userId
        };
    }
}
