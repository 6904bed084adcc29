/*
 * Storage behind ACL: records which access context an action belongs to and answers whether a
 * calling context may run it.
 */
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Abstraction;

public interface IACLTables
{
    void AddEntry(IACLContext context, ApplicationActionDescription action);
    bool IsAllowed(IContext context, ApplicationActionDescription action);
}
