/*
 * Extends the fat client context with server services: a repository, the server transport, comms,
 * transport info, the sender's id and the server. It also starts storage for a user and
 * application, or shared storage for an application, and checks authentication.
 */
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Abstraction.Server;

public interface IMelneviaServerContext : IFatClientContext
{
    IRepository Repository { get; }
    IServerTransport Transport { get; }
    string MelneviaIdSender { get; }
    IMelneviaServer Server { get; }
    ITransportInfo TransportInfo { get; }
    ICommsService Comms { get; set; }

    /// <summary>
    /// Picks the application by type parameter, unlike the thin context's RunAction, which takes an
    /// application name.
    /// </summary>
    Task<IPayload> Run<TApp>(string actionName, IPayload argument = null) where TApp : IApp;
    void InitApplicationStorage(string melneviaUserId, string applicationId);
    void InitSharedStorage(string appId);
    bool IsNotAuthenticated();
    /// <summary>
    /// Returns a context for another user, keyed by their Melnevia id.
    /// </summary>
    IMelneviaServerContext GetForUser(string userMelneviaId);
}
