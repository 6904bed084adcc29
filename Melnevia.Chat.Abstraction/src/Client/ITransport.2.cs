/*
 * Adds payload subscriptions and log sending to a connection; subscriptions are keyed either by
 * generic type or by a runtime Type.
 */
using System;
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

public delegate Task IncomingMessageHandler(string incomingTopic, IPayload data, string token);
/// <summary>
/// Contravariant in T, so a handler written for a base payload type is accepted where a handler for
/// a derived type is expected.
/// </summary>
public delegate Task IncomingMessageHandler<in T>(string incomingTopic, T data, string token) where T : IPayload;

public interface ITransport:IConnection
{
    void Subscribe<T>(IncomingMessageHandler<T> handle) where T : IPayload;
    void Subscribe(Type payloadType, IncomingMessageHandler handle);
    Task Log(IPayload log);
}
