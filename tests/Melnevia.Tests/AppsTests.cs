/*
 * Exercises the client apps the way their registrations set them up. Each test adds an app's
 * services (AddChat, AddApplication<Plus10App>, AddPuzzle, AddSDKWithGUI or the shell's client
 * registrations), resolves and initialises the app, and runs its actions against NSubstitute
 * contexts, clients and crypt services. UI tests render the control chosen for a payload through
 * Shown, a DynamicComponent given the arguments UserControl passes, then click and check the
 * markup or the calls received. Chat and Plus10 share Init, which builds a context for user
 * "alice" around the given client, and Controls adds the services every control takes. The SDK
 * tests run inside InDocuments, which swaps XDG_CONFIG_HOME for a temp folder and restores it
 * afterwards.
 */
using System.Text.Json;
using Bunit;
using Chat.GUI;
using Chat.Model;
using Chat.Model.Messages;
using Ixdetia.Client;
using Ixdetia.GUI;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Components;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Id;
using Melnevia.Chat.Ixdetia;
using Melnevia.Chat.JSApplication;
using Melnevia.Chat.JSApplication.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Puzzle.Client;
using SDK.Client;
using SDK.GUI;
using SDK.Model;

namespace Melnevia.Tests;

/// <summary>Chat, Plus10, Puzzle and SDK apps through the registrations their parts (or 050) make.</summary>
// The SDK test points the process-wide XDG_CONFIG_HOME at a temp folder: no other test runs meanwhile.
[CollectionDefinition(nameof(AppsTests), DisableParallelization = true)]
[Collection(nameof(AppsTests))]
public class AppsTests
{
    /// <summary>
    /// Runs once, before the first test of this class, so every test starts with both set up.
    /// </summary>
    static AppsTests()
    {
        IdFactory.Init();
        TypeResolver.Init();
    }

    [Fact]
    public async Task MessageToAContactOpensTheirConversationWithTheSenderAndSendsItEncryptedForItsKeys()
    {
        var client = Substitute.For<IClient>();
        OpenConversationRequest? opened = null;
        // Arg.Do keeps the payload the app requests with, so the test can check the users it asked
        // for; the answer is conversation c1 with the keys kA and kB.
        client.Request<ConversationWithCryptResponse>(Arg.Do<IPayload>(p => opened = (OpenConversationRequest)p))
            .Returns(new ConversationWithCryptResponse { ConversationData = new Conversation { Id = "c1" }, PublicKeys = ["kA", "kB"] });
        var crypt = Substitute.For<ICrypt>();
        // The fake encryption writes its input and keys into the result. For example, the JSON
        // text "hi" with kA and kB becomes enc:"hi":kA,kB, so the sent payload shows both what was
        // encrypted and for whom.
        crypt.Encrypt<object>(Arg.Any<object>(), Arg.Any<List<string>>())
            .Returns(c => $"enc:{c.Arg<object>()}:{string.Join(",", c.Arg<List<string>>())}");
        var (app, context) = await Chat(new ServiceCollection(), client, crypt);

        // The sender is alice, from Init; the request names only bob.
        await app.Run("SendMessageToContact", context, new SendMessageToContactRequest { MelneviaId = "bob", MessagePayload = "hi" });

        // 045 opens a conversation only for a list of two or more users that holds the sender.
        Assert.Equal(["alice", "bob"], opened!.Users);
        // D.C carries the encrypted text built by the fake above.
        await client.Received().Send(Arg.Is<SendChatPayloadRequest>(s =>
            s.ConversationId == "c1" && s.D.C == "enc:\"hi\":kA,kB"));
    }

    [Fact]
    public async Task ChatOpenedByIdShowsItsHistoryDecryptedAndSendsWhatIsTypedEncrypted()
    {
        using var ctx = new BunitContext();
        // In Loose mode, a JS call without a setup returns a default value instead of failing the
        // render.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        var client = Substitute.For<IClient>();
        // Loading c1 gives one entry, l1 by bob, and bob's key kB.
        client.Request<LoadConversationResponse>(Arg.Any<IPayload>()).Returns(new LoadConversationResponse
        {
            D = new ConversationWithCryptResponse { ConversationData = new Conversation { Id = "c1", Entries = [new Entry { Id = "l1", AuthorId = "bob" }] }, PublicKeys = ["kB"] }
        });
        // The entry payloads request gives l1's encrypted text, which the decrypt answer below
        // turns into "hello".
        client.Request<EntriesPayloadsResponse>(Arg.Any<IPayload>())
            .Returns(new EntriesPayloadsResponse { D = [new CommunicationLine { Id = "l1", D = "enc:hello" }] });
        var crypt = Substitute.For<ICrypt>();
        crypt.Decrypt<string>("enc:hello").Returns("hello");
        // Encrypt answers only for "hi" with exactly the key list [kB], so the send check further
        // down also proves that the conversation's keys were used.
        crypt.Encrypt<object>("hi", Arg.Is<List<string>>(k => k.SequenceEqual(new[] { "kB" }))).Returns("enc:hi");
        var (app, context) = await Chat(ctx.Services, client, crypt);
        var controls = ctx.Services.GetServices<IControlDefinition>().ToList();
        // Each nested DynamicUserControl is replaced by Shown for its own data, so controls the
        // chat renders inside itself get the same app and context.
        ctx.ComponentFactories.AddStub<DynamicUserControl>(p => Shown(controls, p.Get(c => c.Data)!, app, context));
        // Navigating first puts chatId=c1 in the query before the main control renders.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("/chat?chatId=c1");

        var cut = ctx.Render(Shown(controls, new ChatMainResponse(), app, context));

        // The history loads asynchronously, so the check is retried until the decrypted line
        // shows.
        cut.WaitForAssertion(() => Assert.Equal("hello", cut.Find("div.alert-primary p").TextContent));
        // Only the ids of the loaded entries, here l1, are requested for their payloads.
        await client.Received().Request<EntriesPayloadsResponse>(Arg.Is<EntriesPayloadsRequest>(r =>
            r.ConversationId == "c1" && r.D.SequenceEqual(new[] { "l1" })));

        cut.Find("textarea").Change("hi");
        // Typing alone sends nothing; the button click sends the encrypted text to c1.
        cut.Find("button.btn-outline-light").Click();
        await client.Received().Send(Arg.Is<SendChatPayloadRequest>(s => s.ConversationId == "c1" && s.D.C == "enc:hi"));
    }

    [Fact]
    public async Task Plus10InvitationIsBlankWhileInvitationsAreLeftElseItCarriesTheReason()
    {
        var client = Substitute.For<IClient>();
        client.IsSignedIn.Returns(true);
        // Two return values: the first request gets Available 3 and every later one gets 0.
        // MelneviaMain therefore sees 3 and gives a blank invitation, and CreateInvitation sees 0
        // and gives the reason.
        client.Request<Plus10InvitationsSummary>(Arg.Any<IPayload>())
            .Returns(new Plus10InvitationsSummary { Available = 3 }, new Plus10InvitationsSummary { Available = 0 });
        var (app, context) = await Plus10(new ServiceCollection(), client);

        Assert.Null(((Plus10Invitation)await app.Run("MelneviaMain", context)).Code);
        Assert.Equal("No more invitation available", ((Plus10Invitation)await app.Run("CreateInvitation", context)).Message);
        // Once signed out, the reason changes, though the summary answer stays the same.
        client.IsSignedIn.Returns(false);
        Assert.Equal("You are not signed in.", ((Plus10Invitation)await app.Run("MelneviaMain", context)).Message);
    }

    [Fact]
    public async Task InviteeAcceptsTheInvitationThenSignsInWithItsAddress()
    {
        using var ctx = new BunitContext();
        var client = Substitute.For<IClient>();
        client.Request<Plus10AcceptResponse>(Arg.Any<IPayload>()).Returns(new Plus10AcceptResponse { Success = true });
        client.Request<SignInResponse>(Arg.Any<IPayload>()).Returns(new SignInResponse());
        // The same client is put in the container as well as in the context from Init.
        ctx.Services.AddSingleton(client);
        // As 050 registers the invitation control.
        ctx.Services.AddFatControl<Plus10InvitationControl, Plus10App>();
        var (app, context) = await Plus10(ctx.Services, client);
        // A sent invitation from tess to eve, as the form receives it.
        var invitation = new Plus10Invitation { Id = "i1", State = Plus10Invitation.Status.Sent, EmailAddres = "eve@example.org", InvitationOwner = "tess" };
        var cut = ctx.Render(Shown(ctx.Services.GetServices<IControlDefinition>(), invitation, app, context));
        // The texts show the sender and the link the form was opened from.
        Assert.Contains("You received an invitation for tess.", cut.Markup);
        Assert.Contains("<a href=\"http://localhost/\">http://localhost/</a>", cut.Markup);

        // The first input takes the display name, the second the address.
        cut.FindAll("input")[0].Input("Eve");
        cut.FindAll("input")[1].Input("eve@example.org");
        cut.Find("button.btn-primary").Click();

        await client.Received().Request<Plus10AcceptResponse>(Arg.Is<Plus10AcceptRequest>(r =>
            r.Id == "i1" && r.Email == "eve@example.org" && r.DisplayName == "Eve"));
        // A successful accept replaces the form with the sign-in prompt.
        Assert.Contains("Please sign in", cut.Markup);
        cut.Find("button.btn-success").Click();
        // The address is escaped in the path, so @ becomes %40.
        Assert.EndsWith("/authcode/eve%40example.org", ctx.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task PuzzleBoardShowsOnceRandomizedAndTheWinningMoveOrGenerateSuccessShowsTheResult()
    {
        using var ctx = new BunitContext();
        ctx.Services.AddPuzzle();
        Controls(ctx.Services);
        // GetRequiredService<IApp> gives the last IApp registered, here the puzzle app.
        var app = (Puzzle.Client.App)ctx.Services.GetRequiredService<IApp>();
        await app.Init("puzzle", null!);
        var context = Substitute.For<IThinClientContext>();
        var game = (MovePuzzleBoardResponse)await app.Run("MelneviaMainGame", context);
        ctx.ComponentFactories.AddStub<DynamicUserControl>(p => Shown(app.GetControls(), p.Get(c => c.Data)!, app, context));
        var cut = ctx.Render(Shown(app.GetControls(), game, app, context));
        // Before the board is randomized, no tiles are shown.
        Assert.Empty(cut.FindAll("button.btn-dark"));

        cut.Find("button.btn-outline-info").Click();
        // The info button randomizes the board, and all 16 cells, the gap included, become dark
        // buttons.
        Assert.Equal(16, cut.FindAll("button.btn-dark").Count);
        // One move from the end: the 15 sits in the corner, the gap beside it.
        for (var i = 0; i < 16; i++) game.Board[i % 4, i / 4] = i + 1;
        (game.Board[2, 3], game.Board[3, 3]) = (0, 15);
        cut.FindAll("button.btn-dark")[15].Click();

        Assert.Contains("Gratulations", cut.Markup);
        Assert.Contains("Moves: 1", cut.Markup);

        // The board's GenerateSuccess action ends the game as the board stands.
        game.Steps = 3;
        // GenerateSuccess receives the game as its argument and returns the result payload, which
        // is rendered through its own control.
        var result = (GameResult)await app.Run("GenerateSuccess", context, game);
        var end = ctx.Render(Shown(app.GetControls(), result, app, context)).Markup;
        Assert.Contains("Moves: 3", end);
        Assert.Contains($"Board number: {game.Seed}", end);
    }

    [Fact]
    public Task SdkProjectCreatedIsListedAndOpensAsAPackageOfItsFiles() => InDocuments(async () =>
    {
        using var ctx = new BunitContext();
        ctx.Services.AddSDKWithGUI();
        Controls(ctx.Services);
        // The JS engine and the application list are substitutes; the list is empty, so no project
        // counts as installed.
        ctx.Services.AddSingleton(Substitute.For<IJSEngine>());
        var applications = Substitute.For<IApplicationManager>();
        applications.GetApplications().Returns([]);
        ctx.Services.AddSingleton(applications);
        var app = (SdkApp)ctx.Services.GetRequiredService<IApp>();
        await app.Init("sdk", null!);
        var context = Substitute.For<IThinClientContext>();
        context.User.Returns(new UserReference { Id = "alice" });

        // The action name is used as the app defines it. The project it returns is the one that
        // ListProjects should list.
        var project = (MelneviaApplicationProject)await app.Run("CreatNewApplication", context);
        var list = (ProjectList)await app.Run("ListProjects", context);
        var frame = Substitute.For<IFrame>();
        // The frame is passed as ParentFrame; the test reads what the click hands to it.
        var cut = ctx.Render(Shown(ctx.Services.GetServices<IControlDefinition>(), list, app, context, frame));
        cut.Find("li button").Click();
        // The click's handler reads the project's files before it shows the package.
        cut.WaitForAssertion(() => Assert.Single(frame.ReceivedCalls()));

        // The package is the first argument of the only call the frame received.
        var package = (JSApplicationPackage)frame.ReceivedCalls().Single().GetArguments()[0]!;
        Assert.Equal(project.Name, package.Name);
        Assert.Equal("alice", package.AuthorId);
        // Sorted by ordinal so the check does not depend on the order the files are listed in.
        Assert.Equal(["README.md", "main.js", "package.json"], package.Files.Select(f => f.FileName).Order(StringComparer.Ordinal));
    });

    [Fact]
    public Task SdkPackageInstallsInTheSandboxThatTheMenusJSButtonOpensAndIsThenKnownAsInstalled() => InDocuments(async () =>
    {
        await using var ctx = new BunitContext();
        // Registers the client services that the shell page Main takes.
        ShellTests.ClientRegistrations(ctx.Services);
        // The page's sandbox, 009's melneviaScript.js that 034's engine imports: it takes the
        // package's modules and answers the manifest read with one action.
        var sandbox = ctx.JSInterop.SetupModule("./_content/Melnevia.Chat.Client.Components/melneviaScript.js");
        // The sandbox set-up calls return at once, so the page's JS button can finish opening it.
        sandbox.SetupVoid("initializeSandbox", "js-sandbox-iframe").SetVoidResult();
        sandbox.Setup<bool>("injectPredefinedModuleInSandbox", _ => true).SetResult(true);
        Answer(sandbox, "evaluateInSandbox", typeof(JSManifest), """{"success":true,"result":{"actions":[{"name":"Hello","functionName":"hello"}]}}""");
        // Main renders the desktop menu that the assertions below read.
        var page = ctx.Render<Main>();
        var apps = ctx.Services.GetRequiredService<IApplicationManager>().GetApplications().Select(a => a.Value).ToList();
        var sdk = apps.OfType<SdkApp>().Single();
        var context = Substitute.For<IThinClientContext>();
        context.User.Returns(new UserReference { Id = "alice" });
        var project = (MelneviaApplicationProject)await sdk.Run("CreatNewApplication", context);
        // Load turns the created project into the package that the JS application manager's
        // control installs.
        var package = (JSApplicationPackage)await sdk.Run("Load", context, project);
        var control = ctx.Render(Shown(ctx.Services.GetServices<IControlDefinition>(), package, apps.OfType<JSApplicationManagerApp>().Single(), context));

        page.FindAll("#melneviaDesktopMenu button").Single(b => b.TextContent.Trim() == "JS").Click();
        // The install button of the package control.
        control.Find("button.btn-success").Click();

        // The menu gains an entry for the installed app, shown as its name in brackets, as its
        // last item.
        page.WaitForAssertion(() => Assert.Equal($"[{project.Name}]", page.FindAll("#melneviaDesktopMenu .dropdown-item").Last().TextContent));
        // The first module put into the sandbox is main.
        Assert.Equal("main", sandbox.Invocations["injectPredefinedModuleInSandbox"][0].Arguments[0]);
        // A second Load of the same project fails, wrapped in RunActionException, with the reason
        // in the inner exception.
        var again = await Assert.ThrowsAsync<RunActionException>(() => sdk.Run("Load", context, project));
        Assert.Contains("already installed", again.InnerException!.Message);
    });

    /// <summary>Runs a test with the user's documents folder, which XDG's user-dirs.dirs names on Linux, a new one.</summary>
    private static async Task InDocuments(Func<Task> test)
    {
        var documents = Directory.CreateTempSubdirectory();
        // user-dirs.dirs in the folder that XDG_CONFIG_HOME names points the documents folder at
        // that same temp folder.
        File.WriteAllText(Path.Combine(documents.FullName, "user-dirs.dirs"), $"XDG_DOCUMENTS_DIR=\"{documents.FullName}\"\n");
        // The old value is kept, even when it is null, and put back after the test; setting null
        // removes the variable.
        var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", documents.FullName);
        try
        {
            await test();
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
            // Deletes the folder with everything the test wrote into it.
            documents.Delete(true);
        }
    }

    /// <summary>Answers a sandbox call with 034's result wrapper around a value of the given type (the wrapper is 034's own).</summary>
    private static void Answer(BunitJSInterop module, string identifier, Type valueType, string json)
    {
        // The wrapper type is found by name through reflection. For example, valueType JSManifest
        // gives ResultWrapper<JSManifest>.
        var wrapper = typeof(MelneviaJsInterop).Assembly.GetType("Melnevia.Chat.Client.Controls.ResultWrapper`1")!.MakeGenericType(valueType);
        // Picks the Setup<TResult> overload that takes a module, an identifier and a matcher, so
        // it can be made generic over a type known only at run time.
        var setup = typeof(BunitJSInteropSetupExtensions).GetMethods().Single(m => m.Name == "Setup"
            && m.GetParameters().Select(p => p.ParameterType).SequenceEqual([typeof(BunitJSInterop), typeof(string), typeof(InvocationMatcher)]));
        // The matcher accepts every call to the identifier.
        var handler = setup.MakeGenericMethod(wrapper).Invoke(null, [module, identifier, (InvocationMatcher)(_ => true)])!;
        // The JSON is read with web options (camelCase names), so "success" and "result" map onto
        // the wrapper's properties.
        handler.GetType().GetMethod("SetResult")!.Invoke(handler, [JsonSerializer.Deserialize(json, wrapper, JsonSerializerOptions.Web)]);
    }

    /// <summary>The chat app from 044's AddChat (the first app it registers), with the platform's pieces it takes.</summary>
    private static async Task<(IApp<IFatClientContext>, IFatClientContext)> Chat(IServiceCollection services, IClient client, ICrypt crypt)
    {
        // Registers the chat app and its controls; the substitutes below fill the services they
        // take.
        services.AddChat();
        Controls(services);
        services.AddSingleton(crypt);
        services.AddSingleton(Substitute.For<IClientTransport>());
        services.AddSingleton(Substitute.For<IWindowAppManager>());
        services.AddSingleton(Substitute.For<IApplicationManager>());
        return await Init(services, "chat", client);
    }

    /// <summary>The Plus10 app and its texts as 050 registers them.</summary>
    internal static async Task<(IApp<IFatClientContext>, IFatClientContext)> Plus10(IServiceCollection services, IClient client)
    {
        // The translations are added as 050 does, so the controls show the English texts that the
        // tests look for.
        services.AddApplication<Plus10App>();
        services.AddTranslations<Ixdetia.Model.Translations>();
        Controls(services);
        return await Init(services, "plus10", client);
    }

    private static async Task<(IApp<IFatClientContext>, IFatClientContext)> Init(IServiceCollection services, string id, IClient client)
    {
        // A bUnit context's Services is itself a provider and is used as it is; a plain
        // ServiceCollection is built first. In both cases the first IApp registered is taken.
        var app = (services as IServiceProvider ?? services.BuildServiceProvider()).GetServices<IApp>().First() as IApp<IFatClientContext>;
        // The id is the one the app is installed under.
        await app!.Init(id, null!);
        var context = Substitute.For<IFatClientContext>();
        // Every context is for alice, with the given client.
        context.User.Returns(new UserReference { Id = "alice" });
        context.Client.Returns(client);
        return (app, context);
    }

    /// <summary>What every payload control injects.</summary>
    private static void Controls(IServiceCollection services)
    {
        // The culture manager gives the texts, and the dialog service is scoped, as in a page.
        services.AddSingleton<ICultureManager, CultureManager>();
        services.AddScoped<IDialogService, DialogService>();
        // The runner is a substitute, so nothing a control runs through it has an effect.
        services.AddSingleton(Substitute.For<IApplicationRunner>());
    }

    /// <summary>Renders the control registered for the payload's type with the arguments UserControl gives it.</summary>
    private static RenderFragment Shown(IEnumerable<IControlDefinition> controls, IPayload data, IApp app, IContext context, IFrame? frame = null) => b =>
    {
        b.OpenComponent<DynamicComponent>(0);
        // Single throws unless exactly one registered control shows the payload's type, so two
        // controls for one payload type fail the test.
        b.AddComponentParameter(1, "Type", controls.Single(c => c.Shows(data.GetType())).ControlType);
        // The same four parameters UserControl gives; the frame may be null when a test passes
        // none.
        b.AddComponentParameter(2, "Parameters", new Dictionary<string, object> { ["Payload"] = data, ["App"] = app, ["Ctx"] = context, ["ParentFrame"] = frame! });
        b.CloseComponent();
    };
}
