/*
 * Describes which payload types a control can display and which app owns it. The first form gets
 * its owner set after construction, as BaseApp.AddControl does. The second takes its owner from a
 * type argument, as the IoC helpers use.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Base;

public class ControlDefinition<T>(params Type[] supportedTypes) : IControlDefinition
    where T : IMelneviaPayloadControl, IBasePayloadControl, new()
{
    public Type ApplicationType { get; set; }
    public bool Shows(Type getType)
    {
        // True when any supported type is the given type or a base or interface of it. For
        // example, supporting IPayload shows every payload type that implements it.
        return supportedTypes.Any(s => s.IsAssignableFrom(getType));
    }

    public Type ControlType { get; set; } = typeof(T);
}

public class ControlDefinition<T, TApp>(params Type[] supportedTypes) : IControlDefinition
    where T : IMelneviaPayloadControl, IBasePayloadControl, new()
    where TApp : IApp
{
    public Type ApplicationType { get; set; } = typeof(TApp);
    public bool Shows(Type getType)
    {
        return supportedTypes.Any(s => s.IsAssignableFrom(getType));
    }

    public Type ControlType { get; set; } = typeof(T);
}
