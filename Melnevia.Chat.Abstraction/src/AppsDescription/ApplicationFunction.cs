/*
 * Wraps a delegate that takes a context and one payload and returns a payload. TArgument is listed
 * as the only argument, so a description built from this action can be chosen by that payload
 * type.
 */
namespace Melnevia.Chat.Abstraction.AppsDescription;
using System.Reflection;

public class ApplicationFunction<TContext, TArgument, TResponse>(
    Func<TContext, TArgument, Task<TResponse>> actionDelegate) : ApplicationAction<TContext>(GetActionName(actionDelegate))
    where TArgument : IPayload
    where TResponse : IPayload
{
    private static string GetActionName(Func<TContext, TArgument, Task<TResponse>> action) =>
        GetName(action.GetMethodInfo());

    public override List<ActionArguments> GetArguments()
    {
        return new List<ActionArguments>()
        {
            new()
            {
                Name = typeof(TArgument).Name,
                Type = typeof(TArgument)
            }
        };
    }

    public override async Task<IPayload?> Call(TContext context, IPayload? args)
    {
        // A payload of another type throws InvalidCastException before the delegate runs.
        var argument = (TArgument)args;
        return await actionDelegate(context, argument);
    }
}
