/*
 * Wraps a delegate that takes a context and one payload and gives no result. The action is named
 * after the delegate's method through GetName, and TArgs is reported as its single argument.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;
using System.Reflection;

public class ApplicationAction<TContext, TArgs>(Func<TContext, TArgs, Task> action)
    : ApplicationAction<TContext>(GetActionName(action))
    where TArgs : IPayload
    where TContext : IContext
{
    private static string GetActionName(Func<TContext, TArgs, Task> action) => GetName(action.GetMethodInfo());

    public override List<ActionArguments> GetArguments()
    {
        return new List<ActionArguments>()
        {
            new()
            {
                Name = typeof(TArgs).Name,
                Type = typeof(TArgs)
            }
        };
    }

    public override async Task<IPayload?> Call(TContext context, IPayload? args)
    {
        // A payload of another type throws InvalidCastException here. The call always yields null
        // because the delegate has no result.
        var arg = (TArgs)args;
        await action(context, arg);
        return null;
    }
}
