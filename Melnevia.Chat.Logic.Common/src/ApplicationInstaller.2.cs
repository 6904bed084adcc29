/*
 * Maps loaded app objects to fixed string ids, then initializes them. Install matches each app's
 * assembly-qualified type name against the table from UserApplicationsList. When the type is
 * absent, it falls back to an id from IdProvider. It returns an id-keyed dictionary. That
 * dictionary has the shape InitApps takes: InitApps awaits each app's Init one at a time and
 * registers its controls with the control service, wrapping any failure in a MelneviaException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;

namespace Melnevia.Chat.Logic.Common
{
    public class ApplicationInstaller: IApplicationInstaller
    {
        private readonly ILogger<ApplicationInstaller> _logger;
        private readonly IControlService _controlService;
        /// <summary>
        /// Handed to every app's Init; the installer does not use it otherwise.
        /// </summary>
        private readonly IPlatformServices _platformServices;

        public ApplicationInstaller(ILogger<ApplicationInstaller> logger, IControlService controlService, IPlatformServices platformServices)
        {
            _logger = logger;
            _controlService = controlService;
            _platformServices = platformServices;
        }

        public async Task InitApps(Dictionary<string, IApp> apps)
        {
            // Apps are initialized one after another in the dictionary's enumeration order, and
            // the first failure propagates, so the remaining apps are not initialized.
            foreach (var app in apps)
            {
                await InitiApplication(app.Key, app.Value);
            }
        }

        public async Task InitiApplication(string id, IApp application)
        {
            try
            {
                // Init runs before RegisterControls, so an app whose Init throws never has its
                // controls registered.
                await application.Init(id, _platformServices);
                _controlService.RegisterControls(application);
            }
            catch (Exception ex)
            {
                // Failures from both Init and control registration end up here, wrapped with the
                // app's Name and with the original exception kept as the inner exception.
                throw new MelneviaException($"Failed to initialize {application.Name}", ex);
            }
        }

        public Dictionary<string, IApp> Install(List<IApp> initializedAps)
        {
            var res = new Dictionary<string, IApp>();
            // Only used to build the log text in the unknown-type branch.
            string l;

            var listOfApps = UserApplicationsList();
            string appId;
            foreach (var app in initializedAps)
            {
                // Matching uses the full assembly-qualified name, so namespace, assembly name,
                // version, culture and public key token must all equal a table entry exactly.
                var appType = app.GetType().AssemblyQualifiedName;
                // When nothing matches, FirstOrDefault returns the default tuple, whose id is
                // null, and the check below catches that.
                appId = listOfApps.FirstOrDefault(e => e.assemblyQualifiedName == appType).id;
                if (string.IsNullOrEmpty(appId))
                {
                    // An unknown type is still added under a fresh id rather than rejected. The id
                    // is not written back to the table, so a later call to Install asks IdProvider
                    // again.
                    var id = IdProvider.Get();
                    appId = id;
                    // Formats the pair like a table entry with a leading comma, for example
                    // ,("<id>","<type>"), and includes it in the log message.
                    l = $",(\"{id}\",\"{appType}\")";
                    _logger.LogError($"App not found {appType} {id} {l}");
                    // Pauses only when a debugger is attached; otherwise execution continues with
                    // the generated id.
                    if (Debugger.IsAttached)
                        Debugger.Break();
                }
                // Two apps that resolve to the same id cause a throw, for example two instances of
                // one type, or two types sharing an id in the table. The exception aborts the
                // whole call, so no partial dictionary is returned.
                if (res.ContainsKey(appId))
                {
                    _logger.LogError($"App already added {appId} {appType}");
                    throw new MelneviaException($"App already added {appId} {appType}");
                }
                res.Add(appId, app);
            }
            return res;
        }

        /// <summary>
        /// Builds a new list on each call. Some ids appear on more than one entry with different
        /// type names, so two such types cannot both be passed to one Install call without hitting
        /// the duplicate check.
        /// </summary>
        public List<(string id, string assemblyQualifiedName)> UserApplicationsList()
        {
            return [
                ("GNInmKwwdAJ4z4xrX_jTg", "Contacts.Client.ContactsApp, Contacts.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("GNInmKwwdAJ4z4xrX_jTg", "Contacts.Server.ContactsApp, Contacts.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("Bf1WF6pZO0QcvUX1hZ2Yg", "Melnevia.Chat.Client.Components.Apps.Session.App, Melnevia.Chat.Client.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("qU0RvZXegUNXtzMasGdjJ", "Melnevia.Chat.Client.Components.Apps.Settings.SettingsApp, Melnevia.Chat.Client.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("CHPZq5PJGInsBVvMRR8cx", "Chat.Client.ChatApp, Chat.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("CHPZq5PJGInsBVvMRR8cx", "Chat.Server.ChatApp, Chat.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("XHY4raKaSBsW5sTTStfba", "Ixdetia.Client.Plus10App, Ixdetia.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("XHY4raKaSBsW5sTTStfba", "Ixdetia.Server.Plus10App, Ixdetia.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("hZweDYRIw4G2LdaY6pn72", "Link.Client.LinkApp, Link.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("hZweDYRIw4G2LdaY6pn72", "Link.Server.LinkApp, Link.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("XHY4asaaSBsWasaaStfba", "SignIn.Server.SignInApp, SignIn.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("rMvAQ1ZkqHUGQHE2wwWZ2", "Storage.Client.App, Storage.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("rMvAQ1ZkqHUGQHE2wwWZ2", "Storage.Server.StorageApp, Storage.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("2BahpKJFrmb3NPggzrXGL", "Profile.Client.ProfileApp, Profile.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("PNV5TcDLhveWf79N3CDSX", "Melnevia.Chat.Client.Components.Apps.Share.ShareApp, Melnevia.Chat.Client.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("4iHwaGzJvHPxA6SHaLfqy", "Melnevia.Chat.Web.Apps.WebInstaller.WebInstallerApp, Melnevia.Chat.Web, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("Ua4mZN7dhsZVFgnPb4kIy", "PGP.Client.PGPApp, PGP.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("Ua4mZN7dhsZVFgnPb4kIy", "PGP.Server.PGPApp, PGP.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("GmAgJpbUMdSDLJ9tbMSk2", "AppManager.Client.AppManagerApp, Melnevia.Chat.Client.Components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("LZUKMcGJU2UFeZRGeS7w8", "Installer.Server.InstallerServerApp, Installer.Server, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("NDiI6uGLEunIeQBNwMMMX", "Installer.Client.AppRegistryApp, Installer.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("NGxwtEeyRGNx3u2KZPIFB", "Melnevia.Chat.JSApplication.JSApplicationManagerApp, Melnevia.Chat.JSApplication, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("g6iWRtAgBKQuQx67Mxq5Z", "SDK.Client.SdkApp, SDK.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("I28gYJKrfqsNdkzyDYthb", "Diagnostics.App, Diagnostics, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("35jsFaNihKu8zfazFfVwE", "Installer.Client.InstallerApp, Installer.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("WorkflowApp00000000001", "Workflow.Client.WorkflowApp, Workflow.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"),
                ("_vVd5S559lBRSZ15Cya4g", "Puzzle.Client.App, Puzzle.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")
            ];
        }
    }
}
