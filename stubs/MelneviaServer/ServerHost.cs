// Stand-in for the Melnevia server program that loads the server apps, which is not part of this
// code. It does the host's part and no more: seeds the users of its settings, installs and
// initialises the registered server apps through 015's ApplicationInstaller, connects the server
// transport and lets each app listen; it builds the context of each message and delivers what
// the apps send to a user to that user's live sessions.
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Server.Logic;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace MelneviaServer;

public class ServerHost(
    IEnumerable<IMelneviaServerApp> apps,
    IApplicationInstaller installer,
    IServerTransport transport,
    IUserSessions sessions,
    MemoryRepository repository,
    IOptions<ServerOptions> options,
    ILogger<ServerHost> logger) : IMelneviaServer, ICommsService, IHostedService
{
    public IRepository Repository => repository;
    public IRepoProvider RepoProvider => repository;
    public IServerTransport Transport => transport;
    public IUserSessions Sessions => sessions;
    public List<IApp> Apps { get; } = [];

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        await Init();
        var status = await transport.Connect();
        if (status.State != State.Connected)
            throw new InvalidOperationException($"The server transport could not connect: {status}");

        foreach (var app in Apps.Cast<IMelneviaServerApp>())
        {
            app.StartListening(transport, this);
            logger.LogInformation("Listening for {App} ({Id}): {Payloads}", app.Name, app.Id,
                string.Join(", ", app.GetActions().SelectMany(a => a.Arguments ?? []).Select(a => a.Type.Name)));
        }
    }

    public Task StopAsync(CancellationToken cancellationToken) => transport.Disconnect();

    public async Task Init()
    {
        foreach (var user in options.Value.Users)
        {
            var melneviaUser = await repository.Insert(new MelneviaUser { Id = user.Id, Name = user.Name });
            await repository.Insert(new EmailProfile { Id = user.Email.ToLowerInvariant(), MelneviaUserId = melneviaUser.Id });
            logger.LogInformation("User {Email} seeded with id {Id}", user.Email, melneviaUser.Id);
        }

        var installed = installer.Install(apps.Cast<IApp>().ToList());
        await installer.InitApps(installed);
        Apps.AddRange(installed.Values);
    }

    public IMelneviaServerContext GetContext(string incomingTopic, string melneviaUserId, string payloadToken)
        => new ServerContext(this, new TransportInfo
        {
            Token = payloadToken,
            UserId = melneviaUserId,
            SenderConnectionId = MqServerTransport.ConnectionIdOf(incomingTopic)
        });

    public Task SendPing<T>() => throw new NotSupportedException("No server app pings.");

    public IEnumerable<IMelneviaUserSession> GetSessions(string to) => sessions.GetSessions(to);

    public async Task Send(IPayload data, string melneviaUserId)
    {
        foreach (var session in GetSessions(melneviaUserId).ToList())
            await transport.SendToDevice(data, session.ConnectionId, session.Token);
    }
}
