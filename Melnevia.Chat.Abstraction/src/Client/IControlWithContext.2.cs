/*
 * A control that carries a settable context of type T, constrained to IContext.
 */
namespace Melnevia.Chat.Abstraction.Client;

public interface IControlWithContext<T> where T : IContext
{
    T Context { get; set; }
}
