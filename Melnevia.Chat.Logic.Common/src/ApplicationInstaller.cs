/*
 * Assigns each app instance a string id by matching its assembly-qualified type name against a
 * hard-coded table, then initializes the apps one by one. Install builds the id-to-app dictionary,
 * and InitApps takes that dictionary and calls InitiApplication for each entry. InitiApplication
 * initializes the app, registers its controls and raises ApplicationInstalled. Client and server
 * types of one app share a single id in the table, so passing both to one Install call makes it
 * throw on the duplicate id. Types missing from the table get an id from IdProvider.Get and an
 * error log line.
 */
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;

namespace Melnevia.Chat.Logic.Common;

public class ApplicationInstaller : IApplicationInstaller
{
    private readonly ILogger<ApplicationInstaller> _logger;
    /// <summary>
    /// Receives each app only after its Init has completed, so control registration can rely on the
    /// app already knowing its id and platform services.
    /// </summary>
    private readonly IControlService _controlService;
    private readonly IPlatformServices _platformServices;

    /// <summary>
    /// Raised once per app, only after both Init and RegisterControls succeed. It is not raised for
    /// an app whose initialization throws.
    /// </summary>
    public event ApplicationInstalledEventHandler? ApplicationInstalled;

    public ApplicationInstaller(ILogger<ApplicationInstaller> logger, IControlService controlService, IPlatformServices platformServices)
    {
        _logger = logger;
        _controlService = controlService;
        _platformServices = platformServices;
    }

    /// <summary>
    /// Apps are awaited one at a time in dictionary enumeration order. The first failure propagates
    /// and ends the loop, leaving the remaining apps uninitialized.
    /// </summary>
    public async Task InitApps(Dictionary<string, IApp> apps)
    {
        foreach (var (key, value) in apps)
        {
            await InitiApplication(key, value);
        }
    }    
    
    /// <summary>
    /// Any exception from Init, RegisterControls or an ApplicationInstalled handler is rethrown as
    /// MelneviaException naming the app, with the original as inner exception.
    /// </summary>
    public async Task InitiApplication(string id, IApp application)
    {
        try
        {
            await application.Init(id, _platformServices);
            _controlService.RegisterControls(application);
            ApplicationInstalled?.Invoke(this, application);
        }
        catch (Exception e)
        {
            throw new MelneviaException("Failed to initialize " + application.Name, e);
        }
    }

    /// <summary>
    /// The result is keyed by id. For example, a list holding both Chat.Client.ChatApp and
    /// Chat.Server.ChatApp resolves both to the same id, and the second one throws.
    /// </summary>
    public Dictionary<string, IApp> Install(List<IApp> initializedAps)
    {
        var apps = new Dictionary<string, IApp>();
        var userApplicationsList = UserApplicationsList();
        foreach (var app in initializedAps)
        {
            var appType = app.GetType().AssemblyQualifiedName;
            // The match is an exact string comparison that includes version, culture and token.
            // When nothing matches, FirstOrDefault returns the default tuple, so Item1 is null and
            // the check below takes the fallback.
            var id = userApplicationsList.FirstOrDefault(e => e.Item2 == appType).Item1;
            
            if (string.IsNullOrEmpty(id))
            {
                // The fallback id comes from IdProvider.Get rather than the table. The logged text
                // is built in the same shape as an entry of UserApplicationsList.
                var guid = IdProvider.Get();
                var tableEntry = $",(\"{guid}\",\"{appType}\")";
                _logger.LogError($"App not found {appType} {guid} {tableEntry}");
                id = guid.ToString();
            }
            // Checked before Add so that a repeated id is logged and raised as MelneviaException
            // rather than as Dictionary.Add's ArgumentException. This catches two instances of the
            // same type as well as client and server types that share an id.
            if (apps.ContainsKey(id))
            {
                _logger.LogError("App already added " + id + " " + appType);
                throw new MelneviaException("App already added " + id + " " + appType);
            }
            apps.Add(id, app);
        }

        return apps;
    }
    
    /// <summary>
    /// Each pair is (id, assembly-qualified type name), and several ids appear twice, once with a
    /// client type and once with a server type. Install uses the first pair whose type name
    /// matches.
    /// </summary>
    public List<(string, string)> UserApplicationsList()
    {
        var result = new List<(string, string)>
        {
            ("GNInmKwwdAJ4z4xrX_jTg","Contacts.Client.ContactsApp, Contacts.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("GNInmKwwdAJ4z4xrX_jTg", "Contacts.Server.ContactsApp, Contacts.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("Bf1WF6pZO0QcvUX1hZ2Yg","Melnevia.Chat.Client.Components.Apps.Session.App, Melnevia.Chat.Client.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("qU0RvZXegUNXtzMasGdjJ","Melnevia.Chat.Client.Components.Apps.Settings.SettingsApp, Melnevia.Chat.Client.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("CHPZq5PJGInsBVvMRR8cx","Chat.Client.ChatApp, Chat.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("CHPZq5PJGInsBVvMRR8cx","Chat.Server.ChatApp, Chat.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("RvrZmkJT6Hb29GWS7PL6s","Chat.Client.OrganizationApp, Chat.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("RvrZmkJT6Hb29GWS7PL6s","Chat.Server.OrganizationApp, Chat.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("XHY4raKaSBsW5sTTStfba", "Ixdetia.Client.Plus10App, Ixdetia.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("XHY4raKaSBsW5sTTStfba","Ixdetia.Server.Plus10App, Ixdetia.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("hZweDYRIw4G2LdaY6pn72","Link.Client.LinkApp, Link.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("hZweDYRIw4G2LdaY6pn72","Link.Server.LinkApp, Link.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("XHY4asaaSBsWasaaStfba","SignIn.Server.SignInApp, SignIn.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("rMvAQ1ZkqHUGQHE2wwWZ2","Storage.Client.App, Storage.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("rMvAQ1ZkqHUGQHE2wwWZ2","Storage.Server.StorageApp, Storage.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("2BahpKJFrmb3NPggzrXGL","Profile.Client.ProfileApp, Profile.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("2BahpKJFrmb3NPggzrXGL","Profile.Server.ProfileApp, Profile.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("PNV5TcDLhveWf79N3CDSX","Melnevia.Chat.Client.Components.Apps.Share.ShareApp, Melnevia.Chat.Client.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("4iHwaGzJvHPxA6SHaLfqy","Melnevia.Chat.Web.Apps.WebInstaller.WebInstallerApp, Melnevia.Chat.Web, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("Ua4mZN7dhsZVFgnPb4kIy","PGP.Client.PGPApp, PGP.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("Ua4mZN7dhsZVFgnPb4kIy","PGP.Server.PGPApp, PGP.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("GmAgJpbUMdSDLJ9tbMSk2","AppManager.Client.AppManagerApp, Melnevia.Chat.Client.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("LZUKMcGJU2UFeZRGeS7w8","Installer.Server.InstallerServerApp, Installer.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("NDiI6uGLEunIeQBNwMMMX","Installer.Client.AppRegistryApp, Installer.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("NGxwtEeyRGNx3u2KZPIFB","Melnevia.Chat.JSApplication.JSApplicationManagerApp, Melnevia.Chat.JSApplication, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("g6iWRtAgBKQuQx67Mxq5Z","SDK.Client.SdkApp, SDK.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("I28gYJKrfqsNdkzyDYthb","Diagnostics.App, Diagnostics, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("35jsFaNihKu8zfazFfVwE","Installer.Client.InstallerApp, Installer.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("WorkflowApp00000000001","Workflow.Client.WorkflowApp, Workflow.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
            ("_vVd5S559lBRSZ15Cya4g","Puzzle.Client.App, Puzzle.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
        };

        // A new list is built on every call, so changing the returned list does not affect later
        // calls or later Install runs.
        return result;
    }

}
