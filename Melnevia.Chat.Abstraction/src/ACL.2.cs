/*
 * Keeps one process-wide ACL table behind static helpers. Init must run first, because WithACL and
 * IsAllowed both reach the table through aclTables, which throws until a table is stored. WithACL
 * records each given context against the registration's description and returns the same
 * registration, so calls can be chained.
 */
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Abstraction;

public static class ACL
{
    static IACLTables? _aclTables;

    public static Group RooGroup()
    {
        return new Group("Root");
    }
    public static Group AllGroup()
    {
        return new Group("All");
    }

    public static Group ApplicationGroup(string groupName)
    {
        return new Group(groupName);
    }

    public static ApplicationRegistration WithACL(this ApplicationRegistration action, params IACLContext[] aclContext)
    {
        foreach (var context in aclContext)
        {
            aclTables.AddEntry(context, action.Description);
        }
        return action;
    }

    /// <summary>
    /// While _aclTables is still null, this throws NotImplementedException, so any call made before
    /// Init fails.
    /// </summary>
    static IACLTables aclTables => _aclTables ?? throw new NotImplementedException("ACL not initlized");

    public static void Init(IACLTables aclTables)
    {
        _aclTables = aclTables;
    }
    public static bool IsAllowed(IContext context, ApplicationActionDescription action)
    {
        return aclTables.IsAllowed(context, action);
    }
    public class Group : IACLContext
    {
        public string Name { get; set; } = string.Empty;
        public Group(string name)
        {
            Name = name;
        }
    }

}
