/*
 * Declares the app-installed event delegate and the ACL table contract that ACL writes entries
 * into and queries.
 */
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Abstraction;

public delegate void ApplicationInstalledEventHandler(object sender, IApp application);

public interface IACLTables
{
    void AddEntry(IACLContext context, ApplicationActionDescription action);
    bool IsAllowed(IContext context, ApplicationActionDescription action);
}
