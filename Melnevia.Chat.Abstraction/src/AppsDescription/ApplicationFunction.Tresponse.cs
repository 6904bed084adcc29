/*
 * Wraps a delegate that takes only a context and returns a payload, naming the action after the
 * delegate's method.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;
using System.Reflection;

public class ApplicationFunction<TContext, TResponse>(Func<TContext, Task<TResponse>> actionDelegate)
    : ApplicationAction<TContext>(GetActionName(actionDelegate))
    where TResponse : IPayload
{
    private static string GetActionName(Func<TContext, Task<TResponse>> action) => GetName(action.GetMethodInfo());

    public override List<ActionArguments> GetArguments()
    {
        // Because no arguments are listed, CanHandle on a description built from this action is
        // always false.
        return new List<ActionArguments>();
    }

    public override async Task<IPayload?> Call(TContext context, IPayload? args)
    {
        // Any payload passed in is ignored.
        return await actionDelegate(context);
    }
}
