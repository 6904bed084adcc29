/*
 * Pairs a registered action with its owning application and a description built from both, which
 * ACL.WithACL files under access contexts.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;

public class ApplicationRegistration
{
    public ApplicationRegistration(IApplicationAction function, IApp application)
    {
        Function = function;
        // Reads application.Id at this point, so the application's id must already be set.
        Description = new ApplicationActionDescription(function, application.Id);
        Application = application;
    }

    public IApplicationAction Function { get; }
    public ApplicationActionDescription Description { get; }
    public IApp Application { get; }
}
