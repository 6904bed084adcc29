/*
 * Declares async handlers that receive a topic, a payload and a token, and a transport that
 * subscribes them by payload type, given either as a generic parameter or as a runtime Type, and
 * sends log payloads.
 */
namespace Melnevia.Chat.Abstraction.Client;

public delegate Task IncomingMessageHandler(string incomingTopic, IPayload data, string token);
public delegate Task IncomingMessageHandler<T>(string incomingTopic, T data, string token) where T : IPayload;
public interface ITransport : IConnection
{
    void Subscribe<T>(IncomingMessageHandler<T> handle) where T : IPayload;
    void Subscribe(Type payloadType, IncomingMessageHandler handle);
    Task Log(IPayload log);
}
