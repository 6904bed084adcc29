using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.AppsDescription;

namespace Melnevia.Chat.Abstraction.Client
{
    public interface IApplicationRunner
    {
        Task<IPayload> RunAction(ApplicationActionDescription a, IPayload data);
        /// <summary>
        /// Resolves the app from the type TAap rather than by name.
        /// </summary>
        Task<IPayload> RunAction<TAap>(string actionName, IPayload data) where TAap : IApp;

        Task<IPayload> RunAction(string applicationName, string actionName, IPayload argument);
        /// <summary>
        /// Typed overload where TResult must be a class implementing IPayload.
        /// </summary>
        Task<TResult> RunAction<TResult>(string applicationName, string actionName, IPayload argument) where TResult : class, IPayload; 
        
        IContext GetContext(IApp melneviaClientApp);
        Task<IContext> GetContext<T>() where T: IApp;
    }
}
