/*
 * Describes an installed application by its name, a fresh id and the action descriptions the
 * application reports.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;

using System.Collections.Generic;
using System.Linq;

public class ApplicationDescription
{
    public ApplicationDescription() { }
    
    public ApplicationDescription(IApp application)
    {
        Name = application.Name;
        // Draws a new id from IdProvider, which must be initialized first.
        Id = IdProvider.Get();
        Actions.AddRange(application.GetActions());
    }
    
    public string Name { get; set; }
    public List<ApplicationActionDescription> Actions { get; set; } = new();
    public string Id { get; set; }
    
    public List<ApplicationActionDescription> MatchesName(string name)
    {
        // Can return several actions, for example "save" finds both "A.Save" and "B.Save", and
        // returns an empty list when none match.
        return Actions.Where(a => a.MatchesName(name)).ToList();
    }
}
