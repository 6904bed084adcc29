/*
 * Contracts for hosted applications and their setup. An app exposes its id, actions, controls,
 * storage and feed definitions and a translator, and IApp<TContext> runs an action by name.
 * Installers and context providers set up and serve these apps, and IIdFactory supplies the ids
 * that IdProvider hands out.
 */
namespace Melnevia.Chat.Abstraction;

using System.Threading.Tasks;
using Client;

public interface IContextProvider
{
    IContext GetContext(IApp whoIsAsking, IApplicationRunner applicationRunner, IClient client);
}

public interface IIdFactory
{
    /// <summary>
    /// IdProvider.Get relays to this method.
    /// </summary>
    string GenerateId();
}

public interface IApp
{
    string Name { get; }
    string SVGIcon { get; }
    string Id { get; }
    bool IsUtility { get; }
    bool AllowAnonymous { get; }
    /// <summary>
    /// Receives the app's id and the platform services it can use.
    /// </summary>
    Task Init(string id, IPlatformServices services);
    IEnumerable<AppsDescription.ApplicationActionDescription> GetActions();
    IEnumerable<Client.IControlDefinition> GetControls();
    IEnumerable<IStorageDefintion> GetStorageDefinitions();
    IEnumerable<IFeedDefinition> GetFeedDefinitions();
    ITranslator Translator { get; }
    IPlatformServices Services { get; }
}

/// <summary>
/// TContext is contravariant, so an app written for a base context type also serves a derived one.
/// </summary>
public interface IApp<in TContext> : IApp
    where TContext : IContext
{
    /// <summary>
    /// The argument defaults to null for actions that take no payload.
    /// </summary>
    Task<IPayload?> Run(string actionName, TContext context, IPayload? argument = null);
}

public interface IFeedDefinition
{
    string AppId { get; }
}

public interface IStorageDefintion
{
    string TypeName { get; }
    string JsonSchema { get; }
}

public interface IApplicationInstaller
{
    Dictionary<string, IApp> Install(List<IApp> initializedAps);
    Task InitApps(Dictionary<string, IApp> apps);
    Task InitiApplication(string id, IApp application);
    event ApplicationInstalledEventHandler? ApplicationInstalled;
}
