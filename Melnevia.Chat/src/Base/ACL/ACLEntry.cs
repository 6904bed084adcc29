/*
 * Pairs an ACL context with the description of the application action it covers.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Base.ACL;

public class ACLEntry
{
    public IACLContext Context { get; set; }
    public ApplicationActionDescription Action { get; set; }
}
