/*
 * Declares the registry of applications: apps are installed under an id, uninstalled by id, listed
 * as id-to-app pairs, and looked up by id, name or type.
 */
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Abstraction.Client;

public interface IApplicationManager
{
    Task Init();
    Task<IInterlocutor> GetInterlocutor(string id);
    /// <summary>
    /// Lookups by id or name return synchronously, while lookups by type are asynchronous.
    /// </summary>
    Task<IInterlocutor> GetInterlocutor<TApp>() where TApp : IApp;
    IApp GetApplication(string id);
    Task<IApp> GetApplication(Type app);
    Task<IApp> GetApplication<TApp>() where TApp : IApp;
    IApp GetApplicationByName(string name);
    IEnumerable<KeyValuePair<string, IApp>> GetApplications();
    List<ApplicationActionDescription> GetActionsForType(Type getType);

    Task Install(string id, IApp applicationInstance);
    Task Uninstall(string id);
}
