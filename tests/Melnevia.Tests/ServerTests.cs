using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Web;
using Link.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Ixdetia;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using PGP.Model;
using Profile.Model;
using Storage.Client;

namespace Melnevia.Tests;

public class ServerTests
{
    /// <summary>
    /// The server stand-in's host and broker on loopback, the client's own services (026 and the
    /// client transport) pointed at it: a seeded user signs in with the code mailed to the outbox
    /// and reads its own profile; with a token of no session, the same request gets no answer.
    /// </summary>
    [Fact]
    public async Task SeededUserSignsInWithTheMailedCodeAndOnlyItsSessionReadsItsProfile()
    {
        var (host, port, outbox) = await StartServer("u1", "Ann@Mail.Example", "Ann");
        using var _ = host;
        using var scope = ClientLogicTests.Client(new MemoryDeviceStorage(), port);
        var client = scope.ServiceProvider.GetRequiredService<IClient>();
        var session = scope.ServiceProvider.GetRequiredService<ISessionService>();
        await session.LoadSession();

        var signIn = await client.Request<SignInResponse>(new SignInRequest { Email = "ann@mail.example" });
        Assert.Equal(SignInResponse.Status.OK, signIn.State);
        var mail = await File.ReadAllTextAsync(Assert.Single(Directory.GetFiles(outbox)));
        Assert.Contains("To: ann@mail.example", mail);
        var code = Regex.Match(mail, @">(\d{9})<").Groups[1].Value;

        var verified = await client.Request<VerifyTokenResponse>(new VerifyToken { Email = "ann@mail.example", Code = code });
        Assert.False(verified.IsError());
        Assert.Equal("u1", verified.LoggedUserId);
        Assert.EndsWith("/u1", verified.AuthToken);
        Assert.Equal(verified.AuthToken, session.State().Token);

        var profile = await client.Request<GetProfileResponse>(new GetProfileRequest());
        Assert.Equal(("u1", "Ann"), (profile.User.Id, profile.User.Name));
        // A token the server never gave a session to, though it names the same user.
        await session.SetSession(new VerifyTokenResponse { LoggedUserId = "u1", AuthToken = "forged/u1", Expires = verified.Expires });
        await Assert.ThrowsAsync<TimeoutFailure>(() => client.Request<GetProfileResponse>(new GetProfileRequest()));

        await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
        await host.StopAsync();
        Directory.Delete(outbox, true);
    }

    /// <summary>
    /// A signed-in user publishes a public key through the client PGP app, which the server sets
    /// once; recreating the keys replaces it, and only the replacing handler answers.
    /// </summary>
    [Fact]
    public async Task PublishedKeyIsSetOnceAndReplacedOnlyByRecreation()
    {
        var (host, port, outbox) = await StartServer("u2", "bo@mail.example", "Bo");
        using var _ = host;
        using var scope = ClientLogicTests.Client(new MemoryDeviceStorage(), port);
        var client = scope.ServiceProvider.GetRequiredService<IClient>();
        await scope.ServiceProvider.GetRequiredService<ISessionService>().LoadSession();
        await client.Request<SignInResponse>(new SignInRequest { Email = "bo@mail.example" });
        var code = Regex.Match(await File.ReadAllTextAsync(Directory.GetFiles(outbox).Single()), @">(\d{9})<").Groups[1].Value;
        await client.Request<VerifyTokenResponse>(new VerifyToken { Email = "bo@mail.example", Code = code });
        await scope.ServiceProvider.GetRequiredService<IApplicationManager>().Init();
        var runner = scope.ServiceProvider.GetRequiredService<IApplicationRunner>();
        async Task<string?> ServerKey() =>
            ((UserPublicKeyResponse)await runner.RunAction("PGP.Client.PGPApp", "GetUserPublicKey", new UserPublicKeyRequest())).PublicKey;

        var first = (UserCryptoProfileResponse)await runner.RunAction("PGP.Client.PGPApp", "UpdateUserProfile", new UserCryptoProfileRequest { PublicKey = "key-1" });
        var again = (UserCryptoProfileResponse)await runner.RunAction("PGP.Client.PGPApp", "UpdateUserProfile", new UserCryptoProfileRequest { PublicKey = "key-2" });
        Assert.False(first.IsError());
        Assert.Equal("cannotOverridePublicKey", again.Code);
        Assert.Equal("key-1", await ServerKey());

        var recreated = (UserCryptoProfileResponse)await runner.RunAction("PGP.Client.PGPApp", "RecreateUserProfile", new UserCryptoProfileRequest { PublicKey = "key-3" });
        Assert.False(recreated.IsError());
        Assert.Equal("key-3", await ServerKey());

        await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
        await host.StopAsync();
        Directory.Delete(outbox, true);
    }

    /// <summary>
    /// A signed-in user invites an e-mail of nobody through the client Plus10 app: the mail holds
    /// the sender, the message and the public link, which opens the invitation to that e-mail as
    /// the /url page opens it (the link, then the stored invitation it shows).
    /// </summary>
    [Fact]
    public async Task InvitationMailCarriesTheSenderTheMessageAndTheLinkThatOpensTheInvitation()
    {
        var (host, port, outbox) = await StartServer("u3", "cy@mail.example", "Cy");
        using var _ = host;
        using var scope = ClientLogicTests.Client(new MemoryDeviceStorage(), port);
        var (app, context, client) = await SignedInPlus10(scope.ServiceProvider, outbox, "cy@mail.example");

        var invitation = (Plus10Invitation)await app.Run("CreateInvitation", context);
        invitation.EmailAddres = "dee@mail.example";
        invitation.CustomMessage = "Join me";
        Assert.Null(((Plus10InvitationSendResult)await app.Run("SendInvitation", context, invitation)).Code);
        var mail = await File.ReadAllTextAsync(Directory.GetFiles(outbox, "*-dee@mail.example.eml").Single());
        Assert.Contains("<p>Cy: Join me</p>", mail);

        var link = await OpenMailedLink(client, outbox, "dee@mail.example");
        Assert.Equal(MelneviaAction.Show, link.Action);
        var found = await client.Request<FindInStoreResult>(new FindInStore
            { Repository = link.Data.Single(d => d.K == "type").V, Id = link.Data.Single(d => d.K == "id").V });
        var shown = found.TypedData<Plus10Invitation>()!;
        Assert.Equal(("dee@mail.example", "Join me", Plus10Invitation.Status.Sent, "u3"),
            (shown.EmailAddres, shown.CustomMessage, shown.State, shown.InvitationOwner));

        await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
        await host.StopAsync();
        Directory.Delete(outbox, true);
    }

    /// <summary>
    /// The client Plus10 app's ListInvitations gives the server's summary: ten left at first; after
    /// two invitations sent, one of them accepted by its invitee and an empty e-mail refused, one
    /// sent, one accepted and eight left.
    /// </summary>
    [Fact]
    public async Task ListInvitationsGivesTheSummaryOfSentAcceptedAndLeftInvitations()
    {
        var (host, port, outbox) = await StartServer("u4", "fay@mail.example", "Fay");
        using var _ = host;
        using var scope = ClientLogicTests.Client(new MemoryDeviceStorage(), port);
        var (app, context, client) = await SignedInPlus10(scope.ServiceProvider, outbox, "fay@mail.example");
        async Task<(int, int?, int)> Summary()
        {
            var summary = (Plus10InvitationsSummary)await app.Run("ListInvitations", context);
            return (summary.Sent, summary.Available, summary.Accepted);
        }
        async Task<Plus10InvitationSendResult> Send(string email) =>
            (Plus10InvitationSendResult)await app.Run("SendInvitation", context, new Plus10Invitation { EmailAddres = email });

        Assert.Equal((0, 10, 0), await Summary());
        await Send("gus@mail.example");
        await Send("hal@mail.example");
        Assert.Equal("Bad Email", (await Send("")).Message);
        var link = await OpenMailedLink(client, outbox, "gus@mail.example");
        var accepted = await client.Request<Plus10AcceptResponse>(new Plus10AcceptRequest
            { Id = link.Data.Single(d => d.K == "id").V, Email = "gus@mail.example", DisplayName = "Gus" });
        Assert.True(accepted.Success);
        Assert.Equal((1, 8, 1), await Summary());

        await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
        await host.StopAsync();
        Directory.Delete(outbox, true);
    }

    /// <summary>
    /// The client of services signs in with the code mailed to email, and the client Plus10 app,
    /// registered as 050 registers it, asks the server through it.
    /// </summary>
    private static async Task<(IApp<IFatClientContext>, IFatClientContext, IClient)> SignedInPlus10(IServiceProvider services, string outbox, string email)
    {
        var client = services.GetRequiredService<IClient>();
        await services.GetRequiredService<ISessionService>().LoadSession();
        await client.Request<SignInResponse>(new SignInRequest { Email = email });
        var code = Regex.Match(await File.ReadAllTextAsync(Directory.GetFiles(outbox).Single()), @">(\d{9})<").Groups[1].Value;
        await client.Request<VerifyTokenResponse>(new VerifyToken { Email = email, Code = code });
        var (app, context) = await AppsTests.Plus10(new ServiceCollection(), client);
        return (app, context, client);
    }

    /// <summary>The public link of the mail to email, opened as the /url page opens its ?i=.</summary>
    private static async Task<GetPublicLinkResponse> OpenMailedLink(IClient client, string outbox, string email)
    {
        var mail = await File.ReadAllTextAsync(Directory.GetFiles(outbox, $"*-{email}.eml").Single());
        var link = new Uri(Regex.Match(mail, "href=\"([^\"]+)\"").Groups[1].Value);
        return await client.Request<GetPublicLinkResponse>(new GetPublicLinkRequest { Id = HttpUtility.ParseQueryString(link.Query)["i"] });
    }

    /// <summary>
    /// The server stand-in's host and broker on a free loopback port, with one user seeded and the
    /// mails written to a new folder.
    /// </summary>
    private static async Task<(IHost Host, int Port, string Outbox)> StartServer(string id, string email, string name)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var outbox = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        var host = MelneviaServer.Program.CreateHost($"--Server:Port={port}", $"--Server:Outbox={outbox}",
            $"--Server:Users:0:Id={id}", $"--Server:Users:0:Email={email}", $"--Server:Users:0:Name={name}");
        await host.StartAsync();
        return (host, port, outbox);
    }
}
