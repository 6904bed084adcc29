/*
 * Tests the client's service graph against an in-memory device storage and, in the first test, a
 * loopback MQTT broker. Client builds a new scoped provider from the same registrations each time
 * it is called, and registers the storage instance it is given, so providers built from one
 * storage share saved entities. The first test starts an MQTTnet broker on a free port and a
 * ServerSide connection that answers public-key requests on the mirrored /res/ topic. The other
 * two tests start no broker and use the default port 1.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.JSCommon;
using Melnevia.Chat.Transport;
using Melnevia.Chat.Transport.Mqtt;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MQTTnet.Server;
using PGP.Model;

namespace Melnevia.Tests;

/// <summary>
/// Stands in for 005's MauiFileSystem: one JSON text per entity id.
/// </summary>
public class MemoryDeviceStorage : IDeviceStorage
{
    /// <summary>
    /// Keyed by entity Id, so saving an entity whose Id is already present overwrites its text.
    /// </summary>
    public Dictionary<string, string> Files { get; } = [];

    public Task Save(IEntity entity)
    {
        // Serializing with the runtime type keeps the properties of derived entities that
        // serializing as IEntity would leave out; a null Id makes the dictionary indexer throw.
        Files[entity.Id!] = JsonSerializer.Serialize(entity, entity.GetType());
        return Task.CompletedTask;
    }

    /// <summary>
    /// An unknown id yields null even though T is not nullable, so callers must check the result.
    /// </summary>
    public Task<T> Load<T>(string id) where T : class, IEntity =>
        Task.FromResult(Files.TryGetValue(id, out var file) ? JsonSerializer.Deserialize<T>(file)! : null!);

    /// <summary>
    /// Removing an id that is not present is not an error; the bool from Remove is wrapped in the
    /// task.
    /// </summary>
    public Task Remove<T>(string id) where T : class, IEntity => Task.FromResult(Files.Remove(id));
}

/// <summary>
/// What 005 and 009 register beside 026 that these tests don't reach: device info and controls.
/// </summary>
public class NoDevice : IInstanceInfo, IControlService
{
    public string GetBuildInfo() => "test";
    public bool IsDebug => false;
    public bool IsLinux => true;
    public bool IsDesktop => true;
    public bool IsWebServer => false;
    public IEnumerable<IControlDefinition> GetControlsShowing(Type controlType) => [];
    public void RegisterControls(IApp applicationInstance) { }
}

/// <summary>
/// An app installed at run time (as 019 and 053 do) whose action keeps a mark in its device storage.
/// </summary>
public class TickApp : BaseApp<IFatClientContext>
{
    /// <summary>
    /// A field, so Interlocked can increment it while the scheduler runs Tick on other threads and
    /// the test reads it between delays.
    /// </summary>
    public int Ticks;

    protected override Task OnInit()
    {
        AddAction<BasePayload>(Tick);
        return Task.CompletedTask;
    }

    private async Task<BasePayload> Tick(IFatClientContext context)
    {
        // The scheduler test expects this entity under the key "u1_tick_mark", which combines the
        // signed-in user, the installed app name and the entity id.
        await context.DeviceStorage.Store(new BaseUserEntity("mark"));
        Interlocked.Increment(ref Ticks);
        return new BasePayload();
    }
}

public class ClientLogicTests
{
    /// <summary>
    /// The client's services as 033 AddMelneviaMobileClient and 005 MauiProgram register them, with
    /// the transport pointed at port on this machine and the apps a test adds.
    /// </summary>
    internal static IServiceScope Client(MemoryDeviceStorage storage, int port = 1, Action<IServiceCollection>? apps = null)
    {
        var services = new ServiceCollection();
        // An open generic registration, so any ILogger<T> resolves to NullLogger<T>.
        services.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        services.AddSingleton<IDeviceStorage>(storage);
        services.AddSingleton<IInstanceInfo, NoDevice>();
        services.AddSingleton<IControlService, NoDevice>();
        services.AddSingleton<IPocoCreator, ArgumentCreator>();
        services.AddSingleton<ISerializationService, SerializationService>();
        services.AddMelneviaClientLogic();
        services.AddCryptoGraphy();
        services.AddClientStateForMobileAndDesktop();
        services.AddPGP();
        apps?.Invoke(services);
        services.AddMqClient();
        services.ConfigureDefaultMqClient("w-", IPAddress.Loopback.ToString(), port, false);
        // Scope validation makes resolving a scoped service from the root throw; disposing the
        // returned scope disposes its scoped services.
        return services.BuildServiceProvider(true).CreateScope();
    }

    /// <summary>
    /// A negative hours value gives a session that has already expired, as the restart test uses
    /// with -1.
    /// </summary>
    private static VerifyTokenResponse SignedIn(int hours) =>
        new() { LoggedUserId = "u1", AuthToken = "tok", DisplayName = "Ann", Expires = DateTimeOffset.Now.AddHours(hours) };

    [Fact]
    public async Task ClientRequestIsAnsweredOnTheReplyTopicAPushReachesItsSubscriptionAndNoAnswerTimesOut()
    {
        // Binding port 0 has the OS pick a free port, which is read and released so that the
        // broker can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder().WithDefaultEndpoint()
            .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build());
        await broker.StartAsync();
        var server = new ServerSide(Options.Create(new ClientConfig { Prefix = "s-", Server = IPAddress.Loopback.ToString(), Port = port }));
        var requests = new List<(string Topic, string Token)>();
        // Each request's topic and token is recorded in arrival order, so requests[1] is the
        // second request, sent after sign-in.
        server.Subscribe<UserPublicKeyRequest>((topic, data, token) =>
        {
            requests.Add((topic, token));
            return server.Send(new UserPublicKeyResponse { PublicKey = "key" }, topic.Replace("/req/", "/res/"), token);
        });
        await server.Connect();

        using var scope = Client(new MemoryDeviceStorage(), port);
        var services = scope.ServiceProvider;
        await services.GetRequiredService<IApplicationManager>().Init();
        var runner = services.GetRequiredService<IApplicationRunner>();
        var client = services.GetRequiredService<IClient>();
        var signedIn = new TaskCompletionSource<bool>();
        client.SignedInStatusChange += status => Task.FromResult(signedIn.TrySetResult(status.IsConnected));

        // PGPApp's action asks the server through its context's client; the client connects first.
        var reply = await runner.RunAction<UserPublicKeyResponse>("PGP.Client.PGPApp", "GetUserPublicKey", new UserPublicKeyRequest());
        Assert.Equal("key", reply.PublicKey);
        var (topic, token) = Assert.Single(requests);
        // The first request goes out before any sign-in, so it carries no token.
        Assert.True(string.IsNullOrEmpty(token));

        // The server pushes a sign-in to the device topic of the connection the request came from.
        await server.Send(SignedIn(1), $"melnevia/{topic.Split('/')[1]}/dev", null);
        // TrySetResult in the handler lets later status events pass without throwing; the wait
        // gives up after ten seconds.
        Assert.True(await signedIn.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.True(client.IsSignedIn);
        Assert.Equal("u1", services.GetRequiredService<ISessionService>().State().MelneviaUserId);

        // Signed in, a request carries the session's token.
        await client.Request<UserPublicKeyResponse>(new UserPublicKeyRequest());
        Assert.Equal("tok", requests[1].Token);

        // Nobody answers this request type.
        await Assert.ThrowsAsync<TimeoutFailure>(() => client.Request<UserCryptoProfileResponse>(new UserCryptoProfileRequest()));

        // Settings' Sign Out empties the session and has the client tell the page so at once.
        var heard = new List<bool>();
        client.SignedInStatusChange += status => { heard.Add(status.IsConnected); return Task.CompletedTask; };
        await services.GetRequiredService<ISessionService>().SetSession(null);
        // With the session emptied, Init reports false and raises exactly one status event,
        // carrying false.
        Assert.False(await client.Init());
        Assert.Equal([false], heard);

        // The client disconnects first, then the server connection, then the broker stops.
        await services.GetRequiredService<IClientTransport>().Disconnect();
        await server.Disconnect();
        await broker.StopAsync();
    }

    [Fact]
    public async Task SchedulerRunsAnAppActionWithItsUsersContextUntilDisabled()
    {
        var storage = new MemoryDeviceStorage();
        using var scope = Client(storage);
        var services = scope.ServiceProvider;
        // The session is set before Init and Install, so the context the scheduler builds for Tick
        // belongs to u1.
        await services.GetRequiredService<ISessionService>().SetSession(SignedIn(1));
        var manager = services.GetRequiredService<IApplicationManager>();
        await manager.Init();
        var app = new TickApp();
        await manager.Install("tick", app);
        var scheduler = services.GetRequiredService<ITaskScheduler>();

        await scheduler.EnableApplicationTask<TickApp>("Tick", 20);
        // This polls every 10 ms, for at most 500 rounds, until the 20 ms task has ticked three
        // times.
        for (var i = 0; app.Ticks < 3 && i < 500; i++)
            await Task.Delay(10);
        await scheduler.DisableApplicationTask<TickApp>("Tick");
        // The 50 ms pause lets a run already in progress finish, and then the count is taken.
        // Another 100 ms with no change shows that disabling stopped the task.
        await Task.Delay(50);
        var ticks = app.Ticks;
        await Task.Delay(100);

        Assert.True(ticks >= 3);
        Assert.Equal(ticks, app.Ticks);
        // Device storage of the signed-in user and this app.
        Assert.Contains("u1_tick_mark", storage.Files.Keys);
    }

    [Fact]
    public async Task StoredSessionSignsTheClientInAfterARestartUnlessItHasExpired()
    {
        var storage = new MemoryDeviceStorage();
        // The first provider is disposed after saving; only the shared storage carries the session
        // on to the next one.
        using (var first = Client(storage))
            await first.ServiceProvider.GetRequiredService<ISessionService>().SetSession(SignedIn(1));

        using (var restarted = Client(storage))
        {
            Assert.True(await restarted.ServiceProvider.GetRequiredService<IClient>().Init());
            Assert.Equal("tok", restarted.ServiceProvider.GetRequiredService<ISessionService>().State().Token);
            // This overwrites the stored session with one that expired an hour ago.
            await restarted.ServiceProvider.GetRequiredService<ISessionService>().SetSession(SignedIn(-1));
        }

        using var expired = Client(storage);
        // An expired stored session makes Init return false and leaves the state without a user
        // id.
        Assert.False(await expired.ServiceProvider.GetRequiredService<IClient>().Init());
        Assert.Null(expired.ServiceProvider.GetRequiredService<ISessionService>().State().MelneviaUserId);
    }
}
