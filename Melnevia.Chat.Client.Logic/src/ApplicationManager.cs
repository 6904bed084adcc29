/*
 * Keeps the installed apps in a dictionary keyed by application id. Init resolves every IApp
 * registered with the service provider, then has the installer turn them into the id map and
 * initialize them. It replaces the dictionary with the result, so it must run before any lookup,
 * and it discards apps added earlier through Install. Later Install and Uninstall calls change
 * that same dictionary, which every lookup and action query reads.
 */
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Logic.Common;

namespace Melnevia.Chat.Client.Logic
{
    public class ApplicationManager : IApplicationManager
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IApplicationInstaller _installer;
        private Dictionary<string,IApp> _apps = new();

        public ApplicationManager(IServiceProvider serviceProvider,IApplicationInstaller installer)
        {
            _serviceProvider = serviceProvider;
            _installer = installer;
        }


        public async Task Init()
        {
            var applications = ListAllApplications();

            _apps = _installer.Install(applications);
            await _installer.InitApps(_apps);
        }

        private List<IApp> ListAllApplications()
        {            
            var apps = new List<IApp>();

            try
            {
                // GetServices constructs every registered IApp here. A constructor failure is
                // caught below and rethrown as one MelneviaException, with the original as the
                // inner exception.
                var services = _serviceProvider.GetServices<IApp>();

                apps.AddRange(services.ToList());
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();

                throw new MelneviaException("One of the applications failed to init.", ex);
            }
       
            return apps;
        }

        /// <summary>
        /// Declared async with no await, so an unknown id makes GetApplication throw
        /// MelneviaException inside the returned task rather than at the call. Each call wraps the
        /// app in a new AppInterlocutor.
        /// </summary>
        public async Task<IInterlocutor> GetInterlocutor(string id)
        {
            var app = GetApplication(id);

            var applicationInterlocutor = new AppInterlocutor(id, app);

            return applicationInterlocutor;
        }

        public Task<IInterlocutor> GetInterlocutor<TApp>() where TApp : IApp
        {
            // When nothing matches, FirstOrDefault on a dictionary yields a default pair with a
            // null key. Wrapping that pair in a nullable makes it non-null, so the key check below
            // is what detects the no-match case and returns a null interlocutor.
            KeyValuePair<string, IApp>? application = _apps.FirstOrDefault(e => e.Value is TApp);

            if (application is not null)
                if (!string.IsNullOrWhiteSpace(application.Value.Key))
                    return Task.FromResult<IInterlocutor>(new AppInterlocutor(application.Value.Key, application.Value.Value));

            return Task.FromResult<IInterlocutor>(null);
        }

        public IEnumerable<KeyValuePair<string, IApp>> GetApplications()
        {
            // Hands out a lazy iterator rather than the dictionary itself, so callers cannot cast
            // it back and change it.
            return _apps.Select(e => e);
        }

        /// <summary>
        /// Gathers every action, across all installed apps, whose CanHandle accepts the type.
        /// Actions come in dictionary order, then in each app's own order, and the list is empty
        /// when none match.
        /// </summary>
        public List<ApplicationActionDescription> GetActionsForType(Type getType)
        {
            var actions = new List<ApplicationActionDescription>();

            foreach (var app in _apps)
            {
                var appActions = app.Value.GetActions();

                foreach (var action in appActions)
                {
                    if (action.CanHandle(getType))
                    {
                        actions.Add(action);
                    }
                }
            }

            return actions;
        }

        public IApp GetApplication(string id)
        {
            if (!_apps.ContainsKey(id))
                throw new MelneviaException($"Application with ID {id} not found.");

            return _apps[id];
        }

        public Task<IApp> GetApplication(Type app)
        {
            // Matches the exact runtime type only, unlike the generic overload below, which also
            // accepts subclasses and implementations; both return null when nothing matches.
            return Task.FromResult(_apps.FirstOrDefault(e => e.Value.GetType() == app).Value);
        }

        public Task<IApp> GetApplication<TApp>() where TApp : IApp
        {
            return Task.FromResult(_apps.FirstOrDefault(e => e.Value is TApp).Value);
        }

        public async Task Install(string id, IApp applicationInstance)
        {
            if (_apps.ContainsKey(id))
                throw new MelneviaException($"Application with ID {id} is already installed.");

            // The duplicate check runs before initialization, and the app is added only after the
            // installer finishes, so an app whose initialization throws is never registered.
            await _installer.InitiApplication(id, applicationInstance);

            _apps.Add(id, applicationInstance);
        }

        public async Task Uninstall(string id)
        {
            if (!_apps.ContainsKey(id))
                throw new MelneviaException($"Application with ID {id} is not installed.");

            // Only drops the dictionary entry; nothing else is called on the removed app.
            _apps.Remove(id);

            await Task.CompletedTask;
        }

        public IApp GetApplicationByName(string name)
        {
            IApp app = null;

            foreach (var keyValuePair in _apps)
            {
                // Exact, case-sensitive comparison; when two apps share a name, whichever the
                // dictionary enumerates first wins.
                if (keyValuePair.Value.Name == name)
                {
                    app = keyValuePair.Value;
                    break;
                }
            }

            if (app == null)
            {
                throw new MelneviaException($"Application with name {name} not found.");
            }

            return app;
        }
    }
}
