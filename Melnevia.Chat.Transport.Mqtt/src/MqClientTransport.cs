using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Transport.Mqtt;

namespace Melnevia.Chat.Transport;

/// <summary>
/// The client's MQTT transport. Everything it publishes goes under "melnevia/{client id}", so the
/// server reads the sender's connection id from the topic: requests on ".../req/{id}" answered on
/// ".../res/{id}", messages on ".../msg", logs on ".../log". The server pushes to the client on
/// "melnevia/{client id}/dev", the only topic subscribed on connect.
/// </summary>
public class MqClientTransport : BaseMqTransport, IClientTransport
{
    public MqClientTransport(IOptions<ClientConfig> cfg, ILogger<BaseMqTransport> logger) : base(cfg, logger)
    {
    }

    private string ClientTopic => $"melnevia/{ConnectionId}";

    protected override List<string> OnGetTopics(string clientId) => [$"melnevia/{clientId}/dev"];

    public Task Send(IPayload payload, string token) => Send(payload, $"{ClientTopic}/msg", token);

    public Task<T> Request<T>(IPayload payload, string token) where T : IPayload
        => Request<T>(payload, ClientTopic, token);

    public override Task Log(IPayload log) => Send(log, $"{ClientTopic}/log", null);
}
