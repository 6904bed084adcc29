/*
 * Fluent helper that marks a registered action's function as a utility and returns the same
 * registration, so further calls can be chained.
 */
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Base;

public static class ActionMetadataExtensions
{
    public static ApplicationRegistration AsUtility(this ApplicationRegistration action)
    {
        action.Function.IsUtility = true;
        return action;
    }
}
