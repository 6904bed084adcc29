/*
 * Enables a named application action with an interval in milliseconds, or disables it by action
 * name.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Client;

public interface ITaskScheduler
{
    Task EnableApplicationTask<TApp>(string actionName, int intervalMiliseconds) where TApp:IApp;
    Task DisableApplicationTask<IApp>(string actionName);
}
