/*
 * Snapshot of an action's name, id, arguments and utility flag, tied to its owning application's
 * id, with checks for picking it by payload type or by name.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;

public class ApplicationActionDescription
{
    public ApplicationActionDescription(IApplicationAction action, string applicationId)
    {
        Name = action.Name;
        Id = action.Id;
        ApplicationId = applicationId;
        Arguments = action.GetArguments();
        IsUtility = action.IsUtility;
    }

    public string ApplicationId { get; private set; }
    public string Name { get; set; }
    public string Id { get; private set; }
    public List<ActionArguments> Arguments { get; set; }
    public bool IsUtility { get; set; }

    public bool CanHandle(Type getType)
    {
        if (Arguments.Count == 0)
        {
            return false;
        }
        
        // True only for a single argument of exactly that type, so an action with two arguments,
        // or a subtype of the argument type, is refused.
        return Arguments.Count == 1 && Arguments[0].Type == getType;
    }
    
    public bool MatchesName(string name)
    {
        // Matches the whole name or a dot-separated tail, ignoring case: "App.Notes.Save" matches
        // "save" and "notes.save" but not "ave".
        return string.Equals(Name, name, StringComparison.InvariantCultureIgnoreCase) ||
               Name.EndsWith("." + name, StringComparison.InvariantCultureIgnoreCase);
    }
}
