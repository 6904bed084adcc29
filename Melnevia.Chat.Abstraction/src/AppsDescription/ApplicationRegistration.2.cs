/*
 * Bundles an action with its owning app and builds the action's description once, at construction,
 * from the action and application.Id.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;

public class ApplicationRegistration
{
    public ApplicationRegistration(IApplicationAction function, IApp application)
    {
        Function = function;
        Description = new ApplicationActionDescription(function, application.Id);
        Application = application;

    }
    public IApplicationAction Function { get; }
    public ApplicationActionDescription Description { get; }
    public IApp Application { get; }
}
