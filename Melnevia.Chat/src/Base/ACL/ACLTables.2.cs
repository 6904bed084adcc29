/*
 * Keeps permitted actions in an in-memory list: AddEntry appends one record per call, keeping
 * duplicates, and IsAllowed scans the list for a match.
 */
using System.Collections.Generic;
using System.Linq;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Base.ACL;

public class ACLTables : IACLTables
{
    private List<ACLEntry> Entries { get; set; } = new();
    public void AddEntry(IACLContext context, ApplicationActionDescription action)
    {
        Entries.Add(new ACLEntry()
        {
            Context = context,
            Action = action,
        });
    }

    /// <summary>
    /// Returns true at the first entry whose action has the same ApplicationId and Name; with an
    /// empty list it returns false.
    /// </summary>
    public bool IsAllowed(IContext context, ApplicationActionDescription action)
    {
        return Entries.Any(e =>
            e.Action.ApplicationId == action.ApplicationId &&
            e.Action.Name == action.Name);
    }
}
