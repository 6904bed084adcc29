/*
 * Maps a control type to the payload types it can display. The single-parameter form leaves
 * ApplicationType to be set by the caller, as BaseApp.AddControl does; the two-parameter form
 * fixes it from TApp and is used by the IoC helpers.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Base;

public class ControlDefinition<T> : IControlDefinition where T : IMelneviaPayloadControl, IBasePayloadControl, new()
{
    public Type ApplicationType { get; set; } = null!;
    private readonly Type[] _supportedTypes;

    public ControlDefinition(params Type[] supportedTypes)
    {
        _supportedTypes = supportedTypes;
        ControlType = typeof(T);
    }

    public bool Shows(Type getType)
    {
        // True when the type equals, derives from or implements any supported type; registering an
        // interface therefore matches every payload class that implements it.
        return _supportedTypes.Any(s => s.IsAssignableFrom(getType));
    }

    public Type ControlType { get; set; }
}

public class ControlDefinition<T, TApp> : IControlDefinition where T : IMelneviaPayloadControl, IBasePayloadControl, new() where TApp : IApp
{
    private readonly Type[] _supportedTypes;

    public ControlDefinition(params Type[] supportedTypes)
    {
        _supportedTypes = supportedTypes;
        ControlType = typeof(T);
        ApplicationType = typeof(TApp);
    }
    public Type ApplicationType { get; set; }

    public bool Shows(Type getType)
    {
        // Uses the same matching rule as the single-parameter variant above.
        return _supportedTypes.Any(s => s.IsAssignableFrom(getType));
    }

    public Type ControlType { get; set; }
}
