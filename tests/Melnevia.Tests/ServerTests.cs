using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Transport;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Profile.Model;

namespace Melnevia.Tests;

public class ServerTests
{
    /// <summary>
    /// The server stand-in's host and broker on loopback, the client transport from its own
    /// registrations: a seeded user signs in with the code mailed to the outbox, then reads its own
    /// profile; the same request with a token that names the user but no session gets no answer.
    /// </summary>
    [Fact]
    public async Task SeededUserSignsInWithTheMailedCodeAndOnlyItsSessionReadsItsProfile()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var outbox = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        using var host = MelneviaServer.Program.CreateHost($"--Server:Port={port}", $"--Server:Outbox={outbox}",
            "--Server:Users:0:Id=u1", "--Server:Users:0:Email=Ann@Mail.Example", "--Server:Users:0:Name=Ann");
        await host.StartAsync();
        var services = new ServiceCollection();
        services.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        services.AddMqClient();
        services.ConfigureDefaultMqClient("t-", IPAddress.Loopback.ToString(), port, false);
        var client = services.BuildServiceProvider().GetRequiredService<IClientTransport>();
        Assert.Equal(State.Connected, (await client.Connect()).State);

        var signIn = await client.Request<SignInResponse>(new SignInRequest { Email = "ann@mail.example" }, null);
        Assert.Equal(SignInResponse.Status.OK, signIn.State);
        var mail = await File.ReadAllTextAsync(Assert.Single(Directory.GetFiles(outbox)));
        Assert.Contains("To: ann@mail.example", mail);
        var code = Regex.Match(mail, @">(\d{9})<").Groups[1].Value;

        var verified = await client.Request<VerifyTokenResponse>(new VerifyToken { Email = "ann@mail.example", Code = code }, null);
        Assert.False(verified.IsError());
        Assert.Equal("u1", verified.LoggedUserId);
        Assert.EndsWith("/u1", verified.AuthToken);

        var profile = await client.Request<GetProfileResponse>(new GetProfileRequest(), verified.AuthToken);
        Assert.Equal(("u1", "Ann"), (profile.User.Id, profile.User.Name));
        await Assert.ThrowsAsync<TimeoutFailure>(() => client.Request<GetProfileResponse>(new GetProfileRequest(), "forged/u1"));

        await client.Disconnect();
        await host.StopAsync();
        Directory.Delete(outbox, true);
    }
}
