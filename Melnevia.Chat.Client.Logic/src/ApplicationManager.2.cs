/*
 * Keeps the registry of installed apps, keyed by application ID. Init collects every IApp
 * registered in the service provider and hands the list to the installer, which returns the
 * ID-keyed dictionary. It then awaits the installer's initialization of those apps. Lookups by ID,
 * type, name or action capability all read that dictionary, so Init has to run before them.
 * Install and Uninstall change the dictionary at run time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;

namespace Melnevia.Chat.Client.Logic;

public class ApplicationManager(IServiceProvider serviceProvider, IApplicationInstaller installer) : IApplicationManager
{
    /// <summary>
    /// Stays empty until Init replaces it, so lookups made before Init throw or return null.
    /// </summary>
    private Dictionary<string, IApp> _apps = new();

    public async Task Init()
    {
        var _initializedAps = ListAllApplications();
        _apps = installer.Install(_initializedAps);
        await installer.InitApps(_apps);
    }

    private List<IApp> ListAllApplications()
    {
        var apps = new List<IApp>();
        try
        {
            // GetServices builds every registered IApp. If any one constructor throws, the whole
            // list is lost and the error is rethrown as a MelneviaException with the original as
            // its inner exception.
            var appsFromDi = serviceProvider.GetServices<IApp>();
            apps.AddRange(appsFromDi.ToList());
        }
        catch (Exception e)
        {
            if (Debugger.IsAttached)
            {
                // The break happens only under an attached debugger, and the throw below still
                // follows.
                Debugger.Break();
            }
            throw new MelneviaException("One of the applications failed to init.", e);
        }

        return apps;
    }
    public async Task<IInterlocutor> GetInterlocutor(string id)
    {
        var app = GetApplication(id);
        // GetApplication throws for an unknown ID, so this never yields an interlocutor over a
        // null app. Nothing is awaited, so the task completes synchronously.
        var i = new AppInterlocutor(id, app);
        return i;
    }

    public Task<IInterlocutor?> GetInterlocutor<TApp>() where TApp : IApp
    {
        // With no match, FirstOrDefault returns a default pair whose Key is null, which the key
        // check catches. If several apps match, the first in dictionary order wins.
        var x = _apps.FirstOrDefault(e=>e.Value is TApp);
        if (x is {Key: {} } && !string.IsNullOrWhiteSpace(x.Key))
            return Task.FromResult((IInterlocutor?) new AppInterlocutor(x.Key, x.Value));
        return Task.FromResult<IInterlocutor?>(null);
    }
    public IEnumerable<KeyValuePair<string, IApp>> GetApplications()
    {
        // Select hands out a lazy sequence, so callers cannot cast it back to the dictionary.
        // Changing _apps while they enumerate it makes enumeration throw.
        return _apps.Select(e => e);
    }

    public List<ApplicationActionDescription> GetActionsForType(Type getType)
    {
        List<ApplicationActionDescription> list = new();
        foreach (KeyValuePair<string, IApp> keyValuePair in _apps)
        {
            var actions = keyValuePair.Value.GetActions();
            foreach (var action in actions)
            {
                // Results follow dictionary order, then each app's action order. Every matching
                // action of every app is included.
                if (action.CanHandle(getType))
                {
                    list.Add(action);
                }
            }
        }

        return list;
    }

    public IApp GetApplication(string id)
    {
        if (!_apps.ContainsKey(id))
        {
            throw new MelneviaException($"Application with ID {id} not found.");
        }
        return _apps[id];
    }

    public Task<IApp?> GetApplication(Type app)
    {
        // Requires an exact runtime type match, unlike GetApplication<TApp>, whose is test also
        // matches derived types. A miss yields the default pair's null Value.
        return Task.FromResult(_apps.FirstOrDefault(e=>e.Value.GetType() == app).Value);
    }
    public Task<IApp?> GetApplication<TApp>() where TApp : IApp
    {
        return Task.FromResult(_apps.FirstOrDefault(e=> e.Value is TApp).Value);
    }

    public async Task Install(string id, IApp applicationInstance)
    {
        if (_apps.ContainsKey(id))
        {
            throw new MelneviaException($"Application with ID {id} is already installed.");
        }

        // The app is initialized before it is registered, so if initialization throws, the app is
        // never added.
        await installer.InitiApplication(id, applicationInstance);
        _apps.Add(id, applicationInstance);
    }

    public async Task Uninstall(string id)
    {
        if (!_apps.ContainsKey(id))
        {
            throw new MelneviaException($"Application with ID {id} is not installed.");
        }

        // Only drops the entry from the registry; nothing on the app itself is called.
        _apps.Remove(id);
        await Task.CompletedTask;
    }

    public IApp GetApplicationByName(string name)
    {
        IApp? app = null;
        foreach (KeyValuePair<string, IApp> keyValuePair in _apps)
        {
            // Uses case-sensitive ordinal comparison. When names are duplicated, the first app in
            // dictionary order is returned.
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
