// Stand-in for the MQTT broker the Melnevia server program works with: MQTTnet's own server,
// listening on 127.0.0.1 and the port of Server:Port only.
using System.Net;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MQTTnet.Server;

namespace MelneviaServer;

public class Broker(IOptions<ServerOptions> options, ILogger<Broker> logger) : IHostedService
{
    private MqttServer? _server;

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        var factory = new MqttServerFactory();
        _server = factory.CreateMqttServer(factory.CreateServerOptionsBuilder()
            .WithDefaultEndpoint()
            .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
            .WithDefaultEndpointBoundIPV6Address(IPAddress.None)
            .WithDefaultEndpointPort(options.Value.Port)
            .Build());
        await _server.StartAsync();
        logger.LogInformation("MQTT broker listening on 127.0.0.1:{Port}", options.Value.Port);
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        if (_server != null)
            await _server.StopAsync();
    }
}
