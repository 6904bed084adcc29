/*
 * Names and types one input of an action, as the action classes' GetArguments fill it in.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;

public class ActionArguments
{
    public ActionArguments() { }
    
    public string Name { get; set; }
    public System.Type Type { get; set; }
}
