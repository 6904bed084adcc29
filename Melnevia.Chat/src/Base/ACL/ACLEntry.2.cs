/*
 * Defines one stored permission record that pairs an ACL context with an application action.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Base.ACL;

public class ACLEntry
{
    public IACLContext Context { get; set; } = null!;
    public ApplicationActionDescription Action { get; set; } = null!;
}
