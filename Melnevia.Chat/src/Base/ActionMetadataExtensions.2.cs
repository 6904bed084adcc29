/*
 * AsUtility sets IsUtility on the registration's Function in place and returns the same
 * registration, so calls can be chained.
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
