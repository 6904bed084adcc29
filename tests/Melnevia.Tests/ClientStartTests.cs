using System.Reflection;
using System.Threading.Channels;
using Chat.Model.Messages;
using Melnevia.Chat.Abstraction;
using Installer.Model;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client;
using Melnevia.Chat.Client.Components;
using Melnevia.Chat.Client.Components.Apps.Settings;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Client.Shared;
using Melnevia.Chat.Crypt;
using Melnevia.Chat.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Org.BouncyCastle.Bcpg.OpenPgp;
using PGP.Model;

namespace Melnevia.Tests;

/// <summary>
/// The client program as the Linux head starts it: MauiProgram.CreateMauiApp, its preInit pointing
/// MainHelpers at a loopback broker that isn't started (nothing connects while the client starts).
/// The app's data folder (XDG_DATA_HOME on Linux) is a new one for each test.
/// </summary>
public class ClientStartTests : IDisposable
{
    private readonly DirectoryInfo _data = Directory.CreateTempSubdirectory();
    private readonly string? _previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    public ClientStartTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data.FullName);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previous);
        _data.Delete(true);
    }

    private static MauiApp StartClient(int port = 1) => MauiProgram.CreateMauiApp(preInit: () =>
    {
        MainHelpers.Url = "127.0.0.1";
        MainHelpers.Port = port;
        MainHelpers.UseWebSocket = false;
        return Task.CompletedTask;
    });

    [Fact]
    public async Task TheClientStartsWithItsAppsAndTheServicesItsScreensInject()
    {
        var app = StartClient();

        // The autostart installed the apps, the phone book's Contacts and the desktop's Diagnostics too.
        var apps = app.Services.GetRequiredService<IApplicationManager>().GetApplications().Select(a => a.Value.Name).ToList();
        Assert.Contains("Contacts.Client.ContactsApp", apps);
        Assert.Contains("Diagnostics.App", apps);

        // Every service that a component of the client's assemblies injects resolves in a page's scope.
        var assemblies = new List<Assembly> { typeof(MauiProgram).Assembly };
        for (var i = 0; i < assemblies.Count; i++)
        {
            assemblies.AddRange(assemblies[i].GetReferencedAssemblies()
                .Where(a => !a.Name!.StartsWith("System") && !a.Name.StartsWith("Microsoft") && assemblies.All(x => x.GetName().Name != a.Name))
                .Select(Assembly.Load));
        }
        var injected = assemblies.SelectMany(a => a.GetTypes())
            .Where(t => typeof(IComponent).IsAssignableFrom(t) && !t.ContainsGenericParameters)
            .SelectMany(t => t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(p => p.IsDefined(typeof(InjectAttribute)))
            .Select(p => p.PropertyType).Distinct().ToList();
        await using var scope = app.Services.CreateAsyncScope();
        Assert.Contains(typeof(IClient), injected);
        Assert.Empty(injected.Where(t => scope.ServiceProvider.GetService(t) == null).ToList());

        // The window the app opens shows the components' device root in a BlazorWebView.
        var window = (Window)app.Services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(new MauiContext(app.Services)));
        var webView = Assert.IsType<BlazorWebView>(Assert.IsType<MainPage>(window.Page).Content);
        Assert.Equal("wwwroot/index.html", webView.HostPage);
        Assert.Equal(typeof(DeviceMain), Assert.Single(webView.RootComponents).ComponentType);
    }

    [Fact]
    public async Task TheSessionSurvivesConcurrentLoadsAndARestartInTheAppDataFolder()
    {
        var sessions = StartClient().Services.GetRequiredService<ISessionService>();
        await sessions.SetSession(new VerifyTokenResponse
        {
            LoggedUserId = "tester", AuthToken = "token/tester", Expires = DateTimeOffset.Now.AddDays(1)
        });
        // A page load reads the session from several places at once.
        await Task.WhenAll(Enumerable.Range(0, 50).Select(_ => Task.Run(sessions.LoadSession)));

        var session = await StartClient().Services.GetRequiredService<ISessionService>().LoadSession();

        Assert.Equal("token/tester", session?.Token);
        Assert.True(File.Exists(Path.Combine(_data.FullName, "Melnevia.Chat.Client", "melnevia-session")));
    }

    /// <summary>
    /// The client started as the head starts it, against the server stand-in: once its user signs
    /// in (Settings never opened), a message to a contact goes out encrypted for both users' keys;
    /// the contact decrypts what the server relays, and the sender's own copy reads back decrypted
    /// in a page's scope. A payload shared with the contact reaches it the same way.
    /// </summary>
    [Fact]
    public async Task AfterASignInAChatMessageIsSentEncryptedAndReadsBackDecrypted()
    {
        var (host, port, outbox) = await ServerTests.StartServer(("tester", "tester@mail.example", "Tester"), ("friend", "friend@mail.example", "Friend"));
        using var _ = host;
        using var friend = ClientLogicTests.Client(new MemoryDeviceStorage(), port);
        await friend.ServiceProvider.GetRequiredService<ISessionService>().LoadSession();
        await ServerTests.SignIn(friend.ServiceProvider.GetRequiredService<IClient>(), "friend@mail.example", outbox);
        await friend.ServiceProvider.GetRequiredService<IApplicationManager>().Init();
        var friendCrypt = ActivatorUtilities.CreateInstance<PgpCryptService>(friend.ServiceProvider);
        await friendCrypt.Init(friend.ServiceProvider.GetRequiredService<IClient>());
        var relayed = Channel.CreateUnbounded<string>();
        friend.ServiceProvider.GetRequiredService<IClientTransport>().Subscribe<IncomingChatPayloadRequest>((_, d, _) => Task.FromResult(relayed.Writer.TryWrite(d.D.C)));

        var services = StartClient(port).Services;
        await services.GetRequiredService<IAutoStart>().SecondInit();
        var ownCopy = new TaskCompletionSource<string>();
        services.GetRequiredService<IClientTransport>().Subscribe<IncomingChatPayloadRequest>((_, d, _) => Task.FromResult(ownCopy.TrySetResult(d.D.C)));
        await ServerTests.SignIn(services.GetRequiredService<IClient>(), "tester@mail.example", outbox);
        var runner = services.GetRequiredService<IApplicationRunner>();
        await PublishedKey(runner);

        await runner.RunAction("Chat.Client.ChatApp", "SendMessageToContact",
            new SendMessageToContactRequest { MelneviaId = "friend", MessagePayload = "hello friend" });

        Assert.Equal("\"hello friend\"", await friendCrypt.Decrypt<string>(await relayed.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10))));
        // The chat screens decrypt with the crypto service of their page's scope.
        await using var page = services.CreateAsyncScope();
        Assert.Equal("\"hello friend\"", await page.ServiceProvider.GetRequiredService<ICrypt>().Decrypt<string>(await ownCopy.Task.WaitAsync(TimeSpan.FromSeconds(10))));

        // The share screen's Send: a request in its envelope, shared with the contact as a chat message.
        await runner.RunAction("Melnevia.Chat.Client.Components.Apps.Share.ShareApp", "SendSharedData",
            new SendShare { Data = new PayloadEnvelope(new InstallFromGithubRequest { Repo = "octo/tiny", Tag = "v1" }), UserIds = ["friend"] });

        var shared = await friendCrypt.Decrypt<string>(await relayed.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Contains("\"TypeName\":\"Installer.Model.InstallFromGithubRequest\"", shared);
        Assert.Contains("\"Repo\":\"octo/tiny\",\"Tag\":\"v1\"", shared);
        await host.StopAsync();
    }

    /// <summary>
    /// Settings' Import Key on the client the head starts, signed in and its keys made and published:
    /// the user's own recovery phrase recovers the key the server has and is accepted, the server's
    /// key staying; a phrase of another key is refused.
    /// </summary>
    [Fact]
    public async Task ImportKeyAcceptsTheUsersOwnPhraseAndRefusesAnothers()
    {
        var (host, port, outbox) = await ServerTests.StartServer(("tester", "tester@mail.example", "Tester"));
        using var _ = host;
        var services = StartClient(port).Services;
        await services.GetRequiredService<IAutoStart>().SecondInit();
        await ServerTests.SignIn(services.GetRequiredService<IClient>(), "tester@mail.example", outbox);
        var runner = services.GetRequiredService<IApplicationRunner>();
        var published = await PublishedKey(runner);
        const string settings = "Melnevia.Chat.Client.Components.Apps.Settings.SettingsApp";
        var phrase = ((MelneviaIdentityResponse)await runner.RunAction(settings, "GetIdentity", null)).MnemonicPhrase!;
        async Task<ImportKeyResponse> Import(string mnemonic) => (ImportKeyResponse)await runner.RunAction(settings, "ImportKey", new ImportKeyRequest { MnemonicPhrase = mnemonic });

        static IEnumerable<object> UserIds(string key) =>
            new PgpPublicKeyRing(PgpUtilities.GetDecoderStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(key)))).GetPublicKey().GetUserIds().Cast<object>();

        var own = await Import(phrase);
        Assert.True(own.Success, own.Message);
        Assert.Equal(UserIds(published!), UserIds(own.PublicKey!));
        Assert.Equal(published, await PublishedKey(runner));
        Assert.False((await Import(CryptHelper.GenerateKeyPair("friend@chat.example").MnemonicPhrase)).Success);
        await host.StopAsync();
    }

    /// <summary>
    /// Settings' identity, opened several times while a user is signed in, sets the crypto service up
    /// again each time; that user signs out and a new user with no key signs in on the same client:
    /// the key pair its sign-in makes is the one kept on the device and held by the server, so a
    /// message to that user decrypts.
    /// </summary>
    [Fact]
    public async Task ANewUserAfterSettingsWasOpenedKeepsTheKeyTheServerHolds()
    {
        var (host, port, outbox) = await ServerTests.StartServer(("tester", "tester@mail.example", "Tester"), ("newbie", "newbie@mail.example", "Newbie"));
        using var _ = host;
        var services = StartClient(port).Services;
        await services.GetRequiredService<IAutoStart>().SecondInit();
        var client = services.GetRequiredService<IClient>();
        var runner = services.GetRequiredService<IApplicationRunner>();
        const string settings = "Melnevia.Chat.Client.Components.Apps.Settings.SettingsApp";
        async Task<string?> SignIn(string email)
        {
            await ServerTests.SignIn(client, email, outbox);
            return await PublishedKey(runner);
        }
        await SignIn("tester@mail.example");
        // Each Settings page opened is a page's scope, with its own client.
        for (var i = 0; i < 5; i++)
        {
            await using var page = services.CreateAsyncScope();
            await page.ServiceProvider.GetRequiredService<IApplicationRunner>().RunAction(settings, "GetIdentity", null);
        }
        // Settings' Sign Out.
        await services.GetRequiredService<ISessionService>().SetSession(null);
        await client.Init();

        var published = await SignIn("newbie@mail.example");

        Assert.Equal(published, ((MelneviaIdentityResponse)await runner.RunAction(settings, "GetIdentity", null)).PublicKey);
        var crypt = services.GetRequiredService<ICrypt>();
        Assert.Equal("hello newbie", await crypt.Decrypt<string>(await crypt.Encrypt("hello newbie", [published!])));
        await host.StopAsync();
    }

    /// <summary>
    /// The key the server holds for the signed-in user, waited for: the keys are made and published
    /// on a task of their own once the sign-in is heard.
    /// </summary>
    private static async Task<string?> PublishedKey(IApplicationRunner runner)
    {
        string? key = null;
        for (var i = 0; i < 300 && string.IsNullOrEmpty(key = ((UserPublicKeyResponse)await runner.RunAction("PGP.Client.PGPApp", "GetUserPublicKey", new UserPublicKeyRequest())).PublicKey); i++)
            await Task.Delay(100);
        return key;
    }

    /// <summary>The shape of 009's internal SendShareRequest, which the share screen sends.</summary>
    private class SendShare : BasePayload
    {
        public PayloadEnvelope? Data { get; set; }
        public List<string> UserIds { get; set; } = [];
    }
}
