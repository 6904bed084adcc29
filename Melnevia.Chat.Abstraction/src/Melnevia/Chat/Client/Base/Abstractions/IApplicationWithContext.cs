/*
 * Binds an application to its context type, and constrains the application to accept that context.
 * Runs actions by name with a dialog service, returning either a plain payload or a typed one.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Base.Abstractions;

public interface IApplicationWithContext<TApp, TContext>
    where TApp : IApp<TContext> where TContext : IContext
{
    TApp Application { get; set; }
    TContext Context { get; set; }
    Task<IPayload> RunAction(IDialogService dialogService, 
        string actionName, IPayload data);
    Task<T> RunAction<T>(IDialogService dialogService, 
        string actionName, IPayload data)
        where T : IPayload;
}
