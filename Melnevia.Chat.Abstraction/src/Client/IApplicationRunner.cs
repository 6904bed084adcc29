using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Abstraction.Client
{
    public interface IApplicationRunner
    {
        Task<IPayload> RunAction(ApplicationActionDescription a, IPayload data = null);
        /// <summary>
        /// Resolves the app from the type TAap rather than by name.
        /// </summary>
        Task<IPayload> RunAction<TAap>(string actionName, IPayload data = null) where TAap : IApp;

        Task<IPayload> RunAction(string applicationName, string actionName, IPayload argument);
        /// <summary>
        /// Run from a chat's view; no context carries the chat yet, so it runs as the overload above.
        /// </summary>
        Task<IPayload> RunAction(string applicationName, string actionName, IPayload argument, string? chatId)
            => RunAction(applicationName, actionName, argument);
        /// <summary>
        /// Typed overload where TResult must be a class implementing IPayload.
        /// </summary>
        Task<TResult> RunAction<TResult>(string applicationName, string actionName, IPayload argument) where TResult : class, IPayload; 
        
        IContext GetContext(IApp melneviaClientApp);
        Task<IContext> GetContext<T>() where T: IApp;
    }
}
