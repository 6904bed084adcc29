/*
 * Wraps one action declared in a JavaScript application's manifest so it can be called like any
 * other application action. Each call gets an engine from the provider and re-runs the wrapper's
 * script injection. It then calls CallMethod<T> through reflection, where T is the action's result
 * type or BasePayload when none was matched. CallMethod runs the named function in the "main"
 * module, and failures at either stage surface as MelneviaException.
 */
using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.JSApplication;

public class JSApplicationAction : Melnevia.Chat.Abstraction.AppsDescription.ApplicationAction<Melnevia.Chat.Abstraction.Client.IThinClientContext>
{
    private readonly Melnevia.Chat.Abstraction.Client.IJSEngineProvider provider;
    private readonly JSApplicationWrapper jSApplicationWrapper;
    private string functionName;

    public JSApplicationAction(Abstraction.Client.IJSEngineProvider provider, string name, string description, string functionName, JSApplicationWrapper jSApplicationWrapper, Type argumentType = null, Type resultTypeName = null) : base(name)
    {
        Name = name;
        this.provider = provider;
        Description = description;
        ArgumentType = argumentType;
        ResultTypeName = resultTypeName;
        this.jSApplicationWrapper = jSApplicationWrapper;
        this.functionName = functionName;
    }

    public string Description { get; }
    public Type ArgumentType { get; }
    public Type ResultTypeName { get; }

    public override async Task<IPayload> Call(Abstraction.Client.IThinClientContext context, IPayload args)
    {
        var engine = provider.GetEngine();
        if (engine == null)
        {
            throw new Abstraction.Exceptions.MelneviaException("JavaScript engine is not available");
        }
        try
        {
            // This runs on every call, so every non-empty .js file is injected again and the
            // manifest is re-read; the returned manifest is discarded here.
            await jSApplicationWrapper.InitInGUIScripts(provider);
        }
        catch (Exception ex)
        {
            throw new Abstraction.Exceptions.MelneviaException($"Failed to initialize JavaScript application", ex);
        }

        try
        {
            // GetMethod(string) only finds public members, so CallMethod must stay public or this
            // returns null and the call fails.
            var callMethod = this.GetType().GetMethod(nameof(CallMethod));
            // T is only known at runtime, so the generic method is closed here; a type that lacks
            // a parameterless constructor or IPayload breaks the constraint and throws, which the
            // catch wraps.
            var genericMethod = callMethod.MakeGenericMethod(ResultTypeName ?? typeof(Abstraction.Base.BasePayload));
            // A null args is replaced by an empty BasePayload.
            var method = genericMethod.Invoke(this, new object[] { engine, args ?? new Abstraction.Base.BasePayload() });
            // Invoke returns the Task<T> as object, so dynamic is needed to await it and read its
            // result.
            dynamic awaitable = method;
            var result = await awaitable;
            return result;
        }
        catch (Exception ex)
        {
            throw new Abstraction.Exceptions.MelneviaException($"Failed to invoke JavaScript function '{Name}'", ex);
        }
    }

    public async Task<T> CallMethod<T>(IJSEngine engine, IPayload args)
        where T : IPayload, new()
    {
        Console.WriteLine($"Calling method '{functionName}' with args: {args?.ToString() ?? "null"} and result type: {typeof(T).Name}");
        // "main" is the same module key the manifest is read from.
        var result = await engine.CallMethod<T>("main", functionName, args);
        return result;
    }
}
