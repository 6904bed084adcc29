/*
 * Adds payload-type dispatch on top of the MQTT connection: handlers registered through Subscribe
 * go into a Subscriptions registry, and each decoded envelope reaching OnMessage is handed to that
 * registry with its topic and token. Exceptions collected by the registry return to the base class
 * for logging; subclasses still supply OnGetTopics and Log.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Transport.Mqtt;

public abstract class BaseMqTransport : BaseMqConnection, IDisposable, ITransport, IConnection
{
    private readonly ILogger<BaseMqTransport> _logger;

    protected BaseMqTransport(IOptions<ClientConfig> cfg, ILogger<BaseMqTransport> logger) : base(cfg, logger)
    {
        _logger = logger;
        Subscriptions = new Subscriptions();
    }

    private Subscriptions Subscriptions { get; }

    public void Subscribe<T>(IncomingMessageHandler<T> handle) where T : IPayload
    {
        Subscriptions.Subscribe<T>(handle.Invoke);
    }
    public void Subscribe(Type payloadType, IncomingMessageHandler handle)
    {
        Subscriptions.Subscribe<IPayload>(payloadType, handle.Invoke);
    }

    public override async Task<List<Exception>> OnMessage(string topic, PayloadEnvelope e, string? token)
    {
        return await Subscriptions.Handle(topic, e, token);
    }

    public abstract Task Log(IPayload log);

    public override string ToString()
        => $"{base.ToString()}Subscriptions: {Subscriptions} {Environment.NewLine}";
}
