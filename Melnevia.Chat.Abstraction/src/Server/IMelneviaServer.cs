/*
 * Initialises the server, builds a context from topic, user id and token, sends typed pings and
 * lists sessions.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IMelneviaServer
{
    IMelneviaServerContext GetContext(string incomingTopic, string melneviaUserId, string payloadToken);
    Task Init();
    Task SendPing<T>();

    IEnumerable<IMelneviaUserSession> GetSessions(string to);
}
