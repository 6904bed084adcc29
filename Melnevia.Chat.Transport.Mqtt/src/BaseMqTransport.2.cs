/*
 * Adds payload-type routing to the connection: handlers registered through either Subscribe
 * overload are stored in one Subscriptions instance, and every decoded message reaching OnMessage
 * is handed to it with topic and token.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Transport.Mqtt;

public abstract class BaseMqTransport : BaseMqConnection, ITransport
{
    private readonly ILogger<BaseMqTransport> _logger;

    protected BaseMqTransport(IOptions<ClientConfig> cfg, ILogger<BaseMqTransport> logger) : base(cfg, logger)
    {
        _logger = logger;
        Subscriptions = new Subscriptions();
    }

    /// <summary>
    /// Created once in the constructor and shared by both Subscribe overloads and OnMessage.
    /// </summary>
    private Subscriptions Subscriptions { get; }
    
    public void Subscribe<T>(IncomingMessageHandler<T> handle) where T : IPayload
    {
        Subscriptions.Subscribe<T>(handle.Invoke);
    }

    public void Subscribe(Type payloadType, IncomingMessageHandler handle)
    {
        Subscriptions.Subscribe<IPayload>(payloadType, handle.Invoke);
    }

    public abstract Task Log(IPayload log);

    /// <summary>
    /// The returned exceptions go back to the base receive handler, which logs the first one.
    /// </summary>
    public override async Task<List<Exception>> OnMessage(string topic, PayloadEnvelope e, string? token)
    {
        return await Subscriptions.Handle(topic, e, token);
    }
    
    public override string ToString()
    {
        return $"{base.ToString()}" +
               $"Subscriptions: {Subscriptions} {Environment.NewLine}";
    }
}
