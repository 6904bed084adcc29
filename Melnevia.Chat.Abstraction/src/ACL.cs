/*
 * Keeps one process-wide IACLTables and forwards every call to it. Init stores the tables, WithACL
 * records a registered action's description under each given context, and IsAllowed asks the
 * tables whether a context may run an action. Init must run before either call, or the aclTables
 * getter throws.
 */
namespace Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;

public static class ACL
{
    private static IACLTables? _aclTables;
    
    /// <summary>
    /// Each call builds a new Group. Group does not override equality, so two calls give separate
    /// objects that share only their Name.
    /// </summary>
    public static Group RooGroup() => new Group("Root");
    public static Group AllGroup() => new Group("All");
    public static Group ApplicationGroup(string groupName) => new Group(groupName);
    
    public class Group : IACLContext
    {
        public string Name { get; set; } = string.Empty;

        public Group(string name)
        {
            Name = name;
        }
    }
    
    /// <summary>
    /// Returns the same registration so calls can be chained. With no contexts, nothing is
    /// recorded.
    /// </summary>
    public static ApplicationRegistration WithACL(this ApplicationRegistration action, params IACLContext[] aclContext)
    {
        foreach (var context in aclContext)
        {
            aclTables.AddEntry(context, action.Description);
        }

        return action;
    }

    private static IACLTables aclTables
    {
        get
        {
            if (_aclTables == null)
                throw new NotImplementedException("ACL not initlized");
            return _aclTables;
        }
    }

    public static void Init(IACLTables aclTables)
    {
        _aclTables = aclTables;
    }
    
    public static bool IsAllowed(IContext context, ApplicationActionDescription action)
    {
        return aclTables.IsAllowed(context, action);
    }
}
