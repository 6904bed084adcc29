// Stand-in for the server transport of the Melnevia server program, on 022's BaseMqTransport and
// the topic scheme of README "MQTT topics": it takes requests from "melnevia/+/req/+" and
// messages from "melnevia/+/msg", answers a request on its "/res/" topic and pushes to a device
// on "melnevia/{connection id}/dev".
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Transport.Mqtt;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace MelneviaServer;

public class MqServerTransport : BaseMqTransport, IServerTransport
{
    private readonly ILogger<BaseMqTransport> _logger;

    public MqServerTransport(IOptions<ClientConfig> cfg, ILogger<BaseMqTransport> logger) : base(cfg, logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// The sender's connection id: the second segment of every client topic.
    /// </summary>
    public static string ConnectionIdOf(string topic) => topic.Split('/')[1];

    protected override List<string> OnGetTopics(string clientId) => ["melnevia/+/req/+", "melnevia/+/msg"];

    public Task RespondOnRequest(IPayload result, string payloadIncomingTopic, string token)
        => Send(result, payloadIncomingTopic.Replace("/req/", "/res/"), token);

    public Task RequestToDevice(IPayload result, string incomingTopic, string token)
        => SendToDevice(result, ConnectionIdOf(incomingTopic), token);

    public Task SendToDevice(IPayload payload, string device, string token)
        => Send(payload, $"melnevia/{device}/dev", token);

    public Task SendFromServer(IPayload payload, string token)
        => throw new NotSupportedException("No server app sends without a device.");

    public override Task Log(IPayload log)
    {
        _logger.LogInformation("{Log}", log);
        return Task.CompletedTask;
    }
}
