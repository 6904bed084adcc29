/*
 * Pairs an application with a context type it is bound to, and runs named actions through a dialog
 * service.
 */
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Base.Abstractions;

public interface IApplicationWithContext<TApp, TContext> where TApp:IApp<TContext> where TContext:IContext
{
    TApp Application { get;  set; }
    TContext Context { get; set; }
    Task<IPayload> RunAction(IDialogService dialogService, string actionName, IPayload data);
    /// <summary>
    /// The generic overload returns the action result typed as T.
    /// </summary>
    Task<T> RunAction<T>(IDialogService dialogService, string actionName, IPayload data) where T : IPayload;
}
