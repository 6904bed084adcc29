/*
 * Gives a control a settable context whose type must implement IContext.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IControlWithContext<T> where T : IContext
{
     T Context { get; set; }
}
