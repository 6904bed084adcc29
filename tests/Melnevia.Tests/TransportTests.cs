/*
 * Runs an in-process MQTT broker on a loopback port, with a server-side transport and a client
 * transport both connected to it, so the tests can check the request, reply and message topic
 * rules end to end. Broker.Start builds the server and wires an EchoRequest handler that records
 * each topic it receives and replies with the text plus "!". It then connects both sides, and
 * DisposeAsync disconnects them before stopping the server. The tests check the client's replies
 * and the recorded topics, and, with no broker at all, the failed connection status.
 */
using System.Net;
using System.Net.Sockets;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Base;
using Melnevia.Chat.Id;
using Melnevia.Chat.Transport;
using Melnevia.Chat.Transport.Mqtt;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MQTTnet.Server;

namespace Melnevia.Tests;

/// <summary>
/// The server side as README's "MQTT topics" gives it, on 022's BaseMqTransport.
/// </summary>
public class ServerSide(IOptions<ClientConfig> cfg) : BaseMqTransport(cfg, NullLogger<BaseMqTransport>.Instance)
{
    /// <summary>
    /// Each "+" matches one topic level. A request on melnevia/t-abc/req/42 and a message on
    /// melnevia/t-abc/msg both reach this side, but the device topic melnevia/t-abc/dev does not.
    /// </summary>
    protected override List<string> OnGetTopics(string clientId) => ["melnevia/+/req/+", "melnevia/+/msg"];

    public override Task Log(IPayload log) => Task.CompletedTask;
}

public sealed class Broker : IAsyncDisposable
{
    public MqttServer Server { get; private init; } = null!;
    public ServerSide ServerSide { get; private init; } = null!;
    public IClientTransport Client { get; private init; } = null!;
    public List<string> Topics { get; } = [];

    /// <summary>
    /// A broker on loopback, the server side answering EchoRequest as 051 BaseServerApp does (on
    /// the reply topic of a request, else on the sender's device topic), and the client transport
    /// from its own registrations, both connected.
    /// </summary>
    public static async Task<Broker> Start()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped again so the MQTT server
        // can bind that same port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var host = IPAddress.Loopback.ToString();

        var server = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint()
            .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
            .WithDefaultEndpointPort(port).Build());
        await server.StartAsync();

        // The server side uses the prefix s- and the client uses t-, so the tests can pick out the
        // client's topics by the t- segment in the patterns they match.
        var serverSide = new ServerSide(Options.Create(new ClientConfig { Prefix = "s-", Server = host, Port = port }));
        var services = new ServiceCollection();
        services.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        services.AddMqClient();
        services.ConfigureDefaultMqClient("t-", host, port, false);
        var broker = new Broker
        {
            Server = server,
            ServerSide = serverSide,
            Client = services.BuildServiceProvider().GetRequiredService<IClientTransport>()
        };

        // A topic that contains /req/ is a request, so the reply goes to the same topic with
        // /res/: melnevia/t-abc/req/42 gives melnevia/t-abc/res/42. Any other topic is a plain
        // message, answered on the sender's device topic built from the second segment:
        // melnevia/t-abc/msg gives melnevia/t-abc/dev.
        serverSide.Subscribe<EchoRequest>((topic, data, token) =>
        {
            broker.Topics.Add(topic);
            var reply = new EchoRequest { Text = data.Text + "!" };
            return topic.Contains("/req/")
                ? serverSide.Send(reply, topic.Replace("/req/", "/res/"), token)
                : serverSide.Send(reply, $"melnevia/{topic.Split('/')[1]}/dev", token);
        });
        // Start fails the test at once if either side cannot reach the broker, so no test runs
        // against a half-connected pair.
        Assert.Equal(State.Connected, (await serverSide.Connect()).State);
        Assert.Equal(State.Connected, (await broker.Client.Connect()).State);
        return broker;
    }

    public async ValueTask DisposeAsync()
    {
        await Client.Disconnect();
        await ServerSide.Disconnect();
        await Server.StopAsync();
        Server.Dispose();
    }
}

public class TransportTests
{
    static TransportTests()
    {
        IdFactory.Init();
        TypeResolver.Init();
    }

    [Fact]
    public async Task RequestIsAnsweredOnTheReplyTopicOfItsRequestTopic()
    {
        await using var broker = await Broker.Start();

        // The token x/u1 travels with the request, and the reply comes back because the handler
        // answers on the matching /res/ topic.
        var reply = await broker.Client.Request<EchoRequest>(new EchoRequest { Text = "hi" }, "x/u1");

        Assert.Equal("hi!", reply.Text);
        // Exactly one request reached the server, on the client's t- prefixed segment followed by
        // one more level.
        Assert.Matches("^melnevia/t-[^/]+/req/[^/]+$", Assert.Single(broker.Topics));
    }

    [Fact]
    public async Task SentMessageIsPushedBackToTheSubscriptionOnTheSendersDeviceTopic()
    {
        await using var broker = await Broker.Start();
        var pushed = new TaskCompletionSource<(string Topic, EchoRequest Data, string Token)>();
        // The subscription is made before Send so the pushed reply on the device topic is not
        // missed. TrySetResult keeps only the first delivery.
        broker.Client.Subscribe<EchoRequest>((topic, data, token) =>
        {
            pushed.TrySetResult((topic, data, token));
            return Task.CompletedTask;
        });

        await broker.Client.Send(new EchoRequest { Text = "hi" }, "x/u1");

        // The ten-second limit turns a lost reply into a timeout failure instead of a hung test.
        var (topic, data, token) = await pushed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("hi!", data.Text);
        // The token given to Send comes back with the pushed message, because the handler passes
        // it through unchanged.
        Assert.Equal("x/u1", token);
        var sent = Assert.Single(broker.Topics);
        Assert.Matches("^melnevia/t-[^/]+/msg$", sent);
        // The push arrives on the sender's message topic with /msg swapped for /dev.
        Assert.Equal(sent.Replace("/msg", "/dev"), topic);
    }

    [Fact]
    public async Task ConnectWithNoBrokerReportsTheErrorAndSendingFailsAtOnce()
    {
        // This is a port that was free a moment ago and that nothing listens on.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var services = new ServiceCollection();
        services.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        services.AddMqClient();
        services.ConfigureDefaultMqClient("t-", IPAddress.Loopback.ToString(), port, false);
        var client = services.BuildServiceProvider().GetRequiredService<IClientTransport>();

        var status = await client.Connect();

        // A failed connect returns a state other than Connected along with an error message. The
        // client reports that same state afterwards, and Send throws ConnectionFailure.
        Assert.NotEqual(State.Connected, status.State);
        Assert.False(string.IsNullOrEmpty(status.Error?.Message));
        Assert.Equal(status.State, client.Status);
        Assert.False(client.IsConnected);
        await Assert.ThrowsAsync<ConnectionFailure>(() => client.Send(new EchoRequest(), "x/u1"));
    }
}
