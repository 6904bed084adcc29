/*
 * Enables a named action of an application type as a repeating task at a millisecond interval, and
 * disables it by type and name.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

public interface ITaskScheduler
{
    Task EnableApplicationTask<TApp>(string actionName,
        int intervalMiliseconds)
        where TApp : IApp;

    Task DisableApplicationTask<TApp>(string actionName) where TApp : IApp;
}
