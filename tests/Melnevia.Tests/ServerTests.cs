using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Web;
using Chat.Client;
using Chat.Model;
using Installer.Model;
using Link.Client;
using Link.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Ixdetia;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NSubstitute;
using PGP.Model;
using Profile.Model;
using Puzzle.Client;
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
        var (host, port, outbox) = await StartServer(("u1", "Ann@Mail.Example", "Ann"));
        using var _ = host;
        using var scope = ClientLogicTests.Client(new MemoryDeviceStorage(), port);
        var client = scope.ServiceProvider.GetRequiredService<IClient>();
        var session = scope.ServiceProvider.GetRequiredService<ISessionService>();
        await session.LoadSession();
        // Signed out, the web apps with their repository tokens are refused.
        Assert.Equal("NotAuthenticated", (await client.Request<GetWebAppsResponse>(new GetWebAppsRequest())).Code);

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
        var (host, port, outbox) = await StartServer(("u2", "bo@mail.example", "Bo"));
        using var _ = host;
        using var scope = ClientLogicTests.Client(new MemoryDeviceStorage(), port);
        await scope.ServiceProvider.GetRequiredService<ISessionService>().LoadSession();
        await SignIn(scope.ServiceProvider.GetRequiredService<IClient>(), "bo@mail.example", outbox);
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
    /// The client organization app, registered beside the chat app by 043 AddChatClientApp, creates
    /// an organization and two rooms in it: each a new conversation of the user alone, named as
    /// asked and linked to the organization, which the list then shows. The chat app's keys go unused.
    /// </summary>
    [Fact]
    public async Task OrganizationRoomIsANewConversationOfItsNameLinkedToTheOrganization()
    {
        var (host, port, outbox) = await StartServer(("u7", "gil@mail.example", "Gil"));
        using var _ = host;
        using var scope = ClientLogicTests.Client(new MemoryDeviceStorage(), port, s => s.AddChatClientApp().AddSingleton(Substitute.For<ICrypt>()));
        await scope.ServiceProvider.GetRequiredService<ISessionService>().LoadSession();
        await SignIn(scope.ServiceProvider.GetRequiredService<IClient>(), "gil@mail.example", outbox);
        await scope.ServiceProvider.GetRequiredService<IApplicationManager>().Init();
        var runner = scope.ServiceProvider.GetRequiredService<IApplicationRunner>();
        Task<IPayload> Run(string action, IPayload request) => runner.RunAction("Chat.Client.OrganizationApp", action, request);

        var created = (CreateOrganizationResponse)await Run("CreateOrganization", new CreateOrganizationRequest { Name = " Acme " });
        await Run("CreateRoom", new CreateOrganizationRoomRequest { OrganizationId = created.Organization.Id!, Name = "Lobby" });
        await Run("CreateRoom", new CreateOrganizationRoomRequest { OrganizationId = created.Organization.Id!, Name = "Desk" });
        var organization = Assert.Single(((ListOrganizationsResponse)await Run("ListOrganizations", new ListOrganizationsRequest())).Organizations);
        Assert.Equal("Acme", organization.Name);
        Assert.Equal(["Desk", "Lobby"], organization.Rooms.Select(r => r.Name).Order());

        await scope.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
        await host.StopAsync();
        Directory.Delete(outbox, true);
    }

    /// <summary>Signs a seeded user in with the code the server stand-in mailed to the outbox.</summary>
    internal static async Task SignIn(IClient client, string email, string outbox)
    {
        await client.Request<SignInResponse>(new SignInRequest { Email = email });
        var mail = await File.ReadAllTextAsync(Directory.GetFiles(outbox, $"*{email}.eml").Max()!);
        await client.Request<VerifyTokenResponse>(new VerifyToken { Email = email, Code = Regex.Match(mail, @">(\d{9})<").Groups[1].Value });
    }

    /// <summary>
    /// Puzzle's ConfigurePublicLink keeps one of a user's three play links, deleting the others
    /// through the client Link app and the Link server, and the kept one lists its description;
    /// another user's delete of it is refused with "notFound", the owner's own delete removes it.
    /// </summary>
    [Fact]
    public async Task PublicLinkKeepsOnePlayLinkAndOnlyItsOwnerDeletesIt()
    {
        var (host, port, outbox) = await StartServer(("u3", "cy@mail.example", "Cy"), ("u4", "di@mail.example", "Di"));
        using var _ = host;
        async Task<IServiceScope> SignIn(string email)
        {
            var scope = ClientLogicTests.Client(new MemoryDeviceStorage(), port, s => { s.AddApplication<LinkApp>(); s.AddPuzzle(); });
            await scope.ServiceProvider.GetRequiredService<ISessionService>().LoadSession();
            await ServerTests.SignIn(scope.ServiceProvider.GetRequiredService<IClient>(), email, outbox);
            await scope.ServiceProvider.GetRequiredService<IApplicationManager>().Init();
            return scope;
        }
        using var owner = await SignIn("cy@mail.example");
        using var other = await SignIn("di@mail.example");
        var runner = owner.ServiceProvider.GetRequiredService<IApplicationRunner>();
        var enveloper = owner.ServiceProvider.GetRequiredService<IPlatformServices>().EnveloperService;
        async Task<List<UserLink>> Links() => ((LinkList)await runner.RunAction("Link.Client.LinkApp", "List", null)).D;
        Task<IPayload> Delete(IServiceScope scope, string id) => scope.ServiceProvider.GetRequiredService<IApplicationRunner>()
            .RunAction("Link.Client.LinkApp", "DeleteLink", new DeleteLinkRequest { Id = id });

        for (var i = 0; i < 3; i++)
            await runner.RunAction("Link.Client.LinkApp", "GenerateLinkWithData",
                new GenerateMelneviaPayloadEntityLinkRequest(new PlayHouseData { Name = "PlayHouse for Cy" }, enveloper, "Play Puzzle Game"));
        var first = (await Links())[0].Id;
        var data = (PlayHouseData)await runner.RunAction("Puzzle.Client.App", "ConfigurePublicLink", null);

        Assert.Equal("PlayHouse for Cy", data.Name);
        var kept = Assert.Single(await Links());
        Assert.Equal((first, "Play Puzzle Game"), (kept.Id, kept.Description));
        Assert.Equal("notFound", ((BasePayloadWithError)await Delete(other, first)).Code);
        Assert.Equal("notFound", ((BasePayloadWithError)await Delete(owner, "no-such-link")).Code);
        Assert.Single(await Links());
        Assert.False(((BasePayloadWithError)await Delete(owner, first)).IsError());
        Assert.Empty(await Links());

        await owner.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
        await other.ServiceProvider.GetRequiredService<IClientTransport>().Disconnect();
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
        var (host, port, outbox) = await StartServer(("u5", "cy@mail.example", "Cy"));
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
        Assert.Equal(("dee@mail.example", "Join me", Plus10Invitation.Status.Sent, "u5"),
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
        var (host, port, outbox) = await StartServer(("u6", "fay@mail.example", "Fay"));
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
        await SignIn(client, email, outbox);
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
    /// The server stand-in's host and broker on a free loopback port, with the users seeded and the
    /// mails written to a new folder.
    /// </summary>
    internal static async Task<(IHost Host, int Port, string Outbox)> StartServer(params (string Id, string Email, string Name)[] users)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var outbox = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        var host = MelneviaServer.Program.CreateHost([$"--Server:Port={port}", $"--Server:Outbox={outbox}",
            .. users.SelectMany((u, i) => new[] { $"--Server:Users:{i}:Id={u.Id}", $"--Server:Users:{i}:Email={u.Email}", $"--Server:Users:{i}:Name={u.Name}" })]);
        await host.StartAsync();
        return (host, port, outbox);
    }
}
