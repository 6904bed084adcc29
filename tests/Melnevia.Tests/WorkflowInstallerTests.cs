/*
 * Drives the workflow, diagnostics and installer apps through a client container wired to the
 * loopback Broker. Actions run through IApplicationRunner, and forms are rendered with bUnit
 * against the same services. Client builds the services, takes a scope and initializes the
 * application manager before returning the runner, so each test gets its own app set. Tests add
 * server replies by subscribing on broker.ServerSide, then check step order, saved files, the
 * registry listing, install results and form submission.
 */
using System.Text.Json;
using Bunit;
using Diagnostics;
using Installer.Client;
using Installer.GUI;
using Installer.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.ACL;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Id;
using Melnevia.Chat.JSCommon;
using Melnevia.Chat.Messaging;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Workflow.Client;
using Workflow.Model;

namespace Melnevia.Tests;

/// <summary>
/// The workflow, diagnostics and installer apps as the client registers them (their own IoC, 026's
/// client logic), over the transport to a broker on loopback; the host's device services are
/// stand-ins.
/// </summary>
public class WorkflowInstallerTests
{
    static WorkflowInstallerTests()
    {
        IdFactory.Init();
        TypeResolver.Init();
    }

    /// <summary>
    /// Registers the client logic and state, the broker's client transport and in-memory device
    /// services, then the workflow, diagnostics and installer apps. IApplicationManager.Init runs
    /// here, so the apps are in place before any test lists or runs them.
    /// </summary>
    private static async Task<(IServiceProvider Services, IApplicationRunner Runner)> Client(Broker broker)
    {
        var services = new ServiceCollection();
        services.AddSingleton(typeof(ILogger<>), typeof(NullLogger<>));
        // As 033 and 009 register them on the client.
        services.RegisterACLTables();
        services.AddMelneviaClientLogic();
        services.AddClientStateForMobileAndDesktop();
        services.AddSingleton(broker.Client);
        services.AddSingleton<IPocoCreator, ArgumentCreator>();
        services.AddSingleton<ISerializationService, SerializationService>();
        services.AddScoped<IDialogService, DialogService>();
        services.AddSingleton<IDeviceStorage, MemoryDeviceStorage>();
        services.AddSingleton<IInstanceInfo, NoDevice>();
        services.AddSingleton<IControlService, NoDevice>();
        var window = Substitute.For<IWindowHandler>();
        // The window substitute hands back the base64 of the bytes of "shot". The screenshot test
        // later reads those same bytes from the saved files.
        window.ScreenShotBase64().Returns(Convert.ToBase64String("shot"u8.ToArray()));
        services.AddSingleton(window);
        services.AddWorkflow();
        services.AddDiagnostics();
        services.AddInstallerGUI();
        // Everything is resolved from one scope, so scoped registrations such as IDialogService
        // are shared for the whole test.
        var provider = services.BuildServiceProvider().CreateScope().ServiceProvider;
        await provider.GetRequiredService<IApplicationManager>().Init();
        return (provider, provider.GetRequiredService<IApplicationRunner>());
    }

    [Fact]
    public async Task WorkflowRunsItsStepsInOrderWithParameterFilesAndStopsAtAFailingStep()
    {
        await using var broker = await Broker.Start();
        var (services, runner) = await Client(broker);
        // Installed app ids are the keys of GetApplications, and the diagnostics app's id becomes
        // the uninstall target.
        var diagnosticsId = Assert.Single(services.GetRequiredService<IApplicationManager>().GetApplications(),
            a => a.Value is Diagnostics.App).Key;
        var parameters = Path.GetTempFileName();
        // The parameter file holds the serialized envelope of an UninstallRequest, which the
        // Uninstall step loads through ParameterFilePath.
        File.WriteAllText(parameters, new PayloadEnvelope(new UninstallRequest { Id = diagnosticsId }).Serialize());
        // The steps are listed out of Order, and the results come back sorted by Order. Step 1
        // opens the install form and step 2 uninstalls the diagnostics app. Step 3 then fails
        // because Diagnostics.App is gone, and step 4 never runs, because execution stops at the
        // failure.
        var workflow = JsonSerializer.Deserialize<WorkflowDefinition>($$"""
            {"Name":"w","Steps":[
              {"Order":2,"ApplicationName":"Installer.Client.InstallerApp","ActionName":"Uninstall","ParameterFilePath":"{{parameters}}"},
              {"Order":1,"ApplicationName":"Installer.Client.InstallerApp","ActionName":"ShowInstallFromGithub"},
              {"Order":3,"ApplicationName":"Diagnostics.App","ActionName":"ScreenShot"},
              {"Order":4,"ApplicationName":"Installer.Client.InstallerApp","ActionName":"ShowInstallFromGithub"}]}
            """)!;

        var response = await runner.RunAction<WorkflowApp>("ExecuteWorkflow", new ExecuteWorkflowRequest(workflow));
        File.Delete(parameters);

        var results = Assert.IsType<ExecuteWorkflowResponse>(response).D;
        Assert.Equal(["ShowInstallFromGithub", "Uninstall", "ScreenShot"], results.Select(r => r.ActionName));
        Assert.Equal([true, true, false], results.Select(r => r.Success));
        // The uninstall result names the removed id, and the screenshot step's error names the app
        // that can no longer be found.
        Assert.Contains("Successfully uninstalled " + diagnosticsId, results[1].Result);
        Assert.Contains("Diagnostics.App not found", results[2].Error);
    }

    [Fact]
    public async Task ScreenShotIsSavedToTheDesktopUnderTheNextFreeNumber()
    {
        await using var broker = await Broker.Start();
        var (_, runner) = await Client(broker);
        // ScreenShot returns a ScreenShotFile carrying the substituted image. Its name is replaced
        // with a random GUID so the saved files cannot clash with existing desktop files.
        var shot = Assert.IsType<ScreenShotFile>(await runner.RunAction<Diagnostics.App>("ScreenShot", null!));
        shot.FileName = Guid.NewGuid() + ".png";
        var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        // Saving the same name twice is expected to give a 0_ file and then a 1_ file, so
        // SaveToDesktop takes the next free numeric prefix.
        var saved = new[] { "0_", "1_" }.Select(i => Path.Combine(desktop, i + shot.FileName)).ToArray();

        try
        {
            await runner.RunAction<Diagnostics.App>("SaveToDesktop", shot);
            await runner.RunAction<Diagnostics.App>("SaveToDesktop", shot);

            Assert.All(saved, f => Assert.Equal("shot"u8.ToArray(), File.ReadAllBytes(f)));
        }
        finally
        {
            // Deleting in finally removes both files even when an assertion fails. File.Delete
            // does nothing for a path that does not exist.
            Array.ForEach(saved, File.Delete);
        }
    }

    [Fact]
    public async Task RegisteredAppsComeFromTheServerWithTheOnesInstalledOnTheDevice()
    {
        await using var broker = await Broker.Start();
        // The server answers the registry listing with one registration, r1 with repo o/r, and
        // IsRoot set, replying on the /res/ topic of the request.
        broker.ServerSide.Subscribe<ListRegisteredAppsRequest>((topic, _, token) =>
            broker.ServerSide.Send(new ListRegisteredAppsResponse([new AppRegistrationEntity { Id = "r1", Repo = "o/r" }]) { IsRoot = true },
                topic.Replace("/req/", "/res/"), token));
        var (_, runner) = await Client(broker);
        var installer = (IThinClientContext)await runner.GetContext<InstallerApp>();
        // The device records two installs. Only the RegisteredApp entry r1 is expected among
        // InstalledRegistrationIds, and the GithubPackage entry g1 is left out.
        await installer.DeviceStorage.Store(new InstalledApplications
        {
            Applications =
            [
                new() { Type = InstallationReference.TypeEnum.RegisteredApp, RegistrationId = "r1" },
                new() { Type = InstallationReference.TypeEnum.GithubPackage, RegistrationId = "g1" }
            ]
        });

        // ShowRegisteredApps combines the server's list with the device's installed registrations,
        // and IsRoot is carried over from the server response.
        var shown = await runner.RunAction<ShowRegisteredAppsRequest>("Installer.Client.AppRegistryApp", "ShowRegisteredApps", null!);

        Assert.Equal("o/r", Assert.Single(shown.D).Repo);
        Assert.Equal("r1", Assert.Single(shown.InstalledRegistrationIds));
        Assert.True(shown.IsRoot);
    }

    [Fact]
    public async Task InstallFormRunsTheInstallWithTheTypedRepoAndShowsTheResult()
    {
        await using var broker = await Broker.Start();
        var (services, runner) = await Client(broker);
        using var ctx = new BunitContext();
        // The bUnit container falls back to the client's services, so the controls resolve the
        // same app logic and transport.
        ctx.Services.AddFallbackServiceProvider(services);
        // The form hands its outcome to ParentFrame. The substitute records that call so the test
        // can read its first argument.
        var frame = Substitute.For<IFrame>();
        var context = await runner.GetContext<InstallerApp>();
        var form = ctx.Render<InstallFromGithubControl>(p => p
            .Add(c => c.Payload, new InstallFromGithubRequest())
            .Add(c => c.App, services.GetServices<IApp>().OfType<InstallerApp>().Single())
            .Add(c => c.Ctx, context)
            .Add(c => c.ParentFrame, frame));

        // The repo "no-owner" has no owner/name slash, and the result that comes back carries the
        // code INVALID_REPO.
        form.Find("#installFromGithubRepo").Change("no-owner");
        await form.Find("button.btn-primary").ClickAsync(new());

        // Single requires the click to have made exactly one call on the frame.
        var result = Assert.IsType<InstallationResult>(frame.ReceivedCalls().Single().GetArguments()[0]);
        Assert.Equal("INVALID_REPO", result.Code);
        // The result control shows the error code inside a danger alert.
        var shown = ctx.Render<InstallationResultControl>(p => p.Add(c => c.Payload, result).Add(c => c.App, form.Instance.App));
        Assert.Contains("INVALID_REPO", shown.Find("div.alert-danger").TextContent);
    }

    [Fact]
    public async Task AppFromAReleaseIsInstalledKeptOnTheDeviceAndInstalledAgainAtStart()
    {
        await using var broker = await Broker.Start();
        var (services, runner) = await Client(broker);
        var manager = services.GetRequiredService<IApplicationManager>();
        // The temporary releases tree owner/hello/v1 gets a freshly compiled HelloApp.dll, a class
        // derived from BaseThinClientApp. It is compiled against every loaded assembly that has a
        // file location, so the base type resolves.
        var releases = Directory.CreateTempSubdirectory();
        var release = Directory.CreateDirectory(Path.Combine(releases.FullName, "owner", "hello", "v1"));
        CSharpCompilation.Create("HelloApp", [CSharpSyntaxTree.ParseText("public class HelloApp() : Melnevia.Chat.Base.BaseThinClientApp(null) { }")],
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.Location != "").Select(a => MetadataReference.CreateFromFile(a.Location)),
            new(OutputKind.DynamicallyLinkedLibrary)).Emit(Path.Combine(release.FullName, "HelloApp.dll"));
        // The releases host listens on a free port and serves that directory. Its single URL
        // becomes InstallerApp.GithubApiUrl, a static setting that stays set for the rest of the
        // process.
        await using var github = GitHubReleases.Program.CreateApp("--Port=0", "--Releases=" + releases.FullName);
        await github.StartAsync();
        InstallerApp.GithubApiUrl = github.Urls.Single();

        // owner/hello at tag v1 has a release directory and installs. owner/none has none and
        // yields GITHUB_ERROR.
        var installed = await runner.RunAction<InstallationResult>("Installer.Client.InstallerApp", "InstallFromGithub", new InstallFromGithubRequest { Repo = "owner/hello", Tag = "v1" });
        var unknown = await runner.RunAction<InstallationResult>("Installer.Client.InstallerApp", "InstallFromGithub", new InstallFromGithubRequest { Repo = "owner/none" });
        // A restart leaves only what the device keeps.
        await manager.Uninstall(installed.InstalledAppId);
        // InstallUserApplications reinstalls from the list the device keeps. A single
        // INSTALL_SUCCESS shows that the earlier install was recorded there, and GetApplication
        // finds HelloApp again under the same id.
        var again = await runner.RunAction<BatchInstallationResult>("Installer.Client.InstallerApp", "InstallUserApplications", null!);
        releases.Delete(true);

        // A successful single install leaves Code null, while the batch install reports
        // INSTALL_SUCCESS for each app.
        Assert.Null(installed.Code);
        Assert.Equal("INSTALL_SUCCESS", Assert.Single(again.InstallationResults).Code);
        Assert.Equal("HelloApp", manager.GetApplication(installed.InstalledAppId).Name);
        Assert.Equal("GITHUB_ERROR", unknown.Code);
    }

    [Fact]
    public async Task RegistrationFormSubmitsTheRequestAndShowsTheRegisteredApps()
    {
        await using var broker = await Broker.Start();
        var registered = new List<AppRegistrationEntity>();
        // Registrations go into a list that the listing handler returns, so a registration
        // followed by a listing shows it back.
        broker.ServerSide.Subscribe<RegisterAppRequest>((topic, request, token) =>
        {
            registered.Add(request.D);
            return broker.ServerSide.Send(new RegisterAppResponse(), topic.Replace("/req/", "/res/"), token);
        });
        broker.ServerSide.Subscribe<ListRegisteredAppsRequest>((topic, _, token) =>
            broker.ServerSide.Send(new ListRegisteredAppsResponse(registered), topic.Replace("/req/", "/res/"), token));
        var (services, runner) = await Client(broker);
        using var ctx = new BunitContext();
        ctx.Services.AddFallbackServiceProvider(services);
        var frame = Substitute.For<IFrame>();
        var context = await runner.GetContext<AppRegistryApp>();
        var form = ctx.Render<RegisterAppControl>(p => p
            .Add(c => c.Payload, new ShowRegisterAppRequest(new AppRegistrationEntity { Repo = "owner/hello" }))
            .Add(c => c.App, services.GetServices<IApp>().OfType<AppRegistryApp>().Single())
            .Add(c => c.Ctx, context)
            .Add(c => c.ParentFrame, frame));

        // The form's first input takes the app name. Submitting sends a RegisterAppRequest, and
        // the form then passes a ShowRegisteredAppsRequest holding the server's list to the frame.
        form.Find("input").Change("Hello");
        await form.Find("button.btn-primary").ClickAsync(new());

        var shown = Assert.IsType<ShowRegisteredAppsRequest>(frame.ReceivedCalls().Single().GetArguments()[0]);
        Assert.Equal("Hello", Assert.Single(shown.D).AppName);
    }
}
