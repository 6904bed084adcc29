using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Transport.Mqtt;

/// <summary>
/// Message handlers by payload type. An incoming envelope goes to every handler registered for
/// the exact runtime type of its payload.
/// </summary>
internal class Subscriptions
{
    private readonly Dictionary<Type, List<IncomingMessageHandler>> _handlers = new();

    public void Subscribe<T>(IncomingMessageHandler<T> handler) where T : IPayload
    {
        Subscribe(typeof(T), handler);
    }

    public void Subscribe<T>(Type payloadType, IncomingMessageHandler<T> handler) where T : IPayload
    {
        lock (_handlers)
        {
            if (!_handlers.TryGetValue(payloadType, out var list))
            {
                list = [];
                _handlers[payloadType] = list;
            }

            list.Add((topic, data, token) => handler(topic, (T)data, token));
        }
    }

    /// <summary>
    /// Runs the handlers one after another; the exceptions they throw are collected, not thrown.
    /// </summary>
    public async Task<List<Exception>> Handle(string topic, PayloadEnvelope e, string? token)
    {
        List<IncomingMessageHandler> handlers = [];
        lock (_handlers)
        {
            if (e.D != null && _handlers.TryGetValue(e.D.GetType(), out var list))
                handlers = [.. list];
        }

        var exceptions = new List<Exception>();
        foreach (var handler in handlers)
        {
            try
            {
                await handler(topic, e.D, token);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        return exceptions;
    }

    public override string ToString()
    {
        lock (_handlers)
        {
            return string.Join(',', _handlers.Select(e => $"{e.Key.Name}({e.Value.Count})"));
        }
    }
}
