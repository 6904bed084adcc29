/*
 * Blazor component base classes that render a payload inside a bordered div and run named actions
 * through the injected dialog service. The base class binds a typed payload and also exposes it as
 * the untyped Data parameter. The generic subclass adds an application and context pair and runs
 * actions on that application with the current context. The fat-client subclass can also reach
 * actions of another application by name through an injected runner.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Client.Base.Abstractions;

public class BasePayloadControl<T> : ComponentBase, IMelneviaPayloadControl, IBasePayloadControl
    where T : class, IPayload
{
    [Inject]
    protected ICultureManager CultureManager { get; set; } = null!;

    [Inject]
    protected IDialogService DialogService { get; set; } = null!;

    [Parameter]
    public T Payload { get; set; } = null!;
    public Type PayloadType => typeof(T);
    [Parameter]
    public IPayload Data { get => (Payload as IPayload)!; set => Payload = (value as T)!; }

    [Parameter]
    public IFrame ParentFrame { get; set; } = null!;

    private readonly string _html = "<h1>???</h1>";
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "border border-1 mb-1");
        // The string from Render is added as raw markup; subclasses override Render to supply
        // their HTML, otherwise the placeholder in _html is shown.
        builder.AddMarkupContent(2, Render());
        builder.CloseElement();
    }
    protected virtual string Render() => _html;
    public virtual bool HasActions => false;

    public string GetCulture()
    {
        return CultureManager.Current;
    }
}


public class BasePayloadControlGeneric<T, TApp, TContext> : BasePayloadControl<T>, IControlWithContext<TContext>, IApplicationWithContext<TApp, TContext>
    where T : class, IPayload
    where TApp : IApp<TContext>
    where TContext : IContext
{
    [Parameter]
    public IContext Ctx { get => (Context as IContext)!; set => Context = (TContext)value; }
    [Parameter]
    public IApp App { get => (Application as IApp)!; set => Application = (TApp)value; }

    [Parameter] public TContext Context { get; set; } = default!;
    [Parameter] public TApp Application { get; set; } = default!;

    public async Task<IPayload> RunAction(string actionName, IPayload data)
        => await DialogService.Handle(async () => await Application.Run(actionName, Context, data));


    public async Task<TArgs> RunAction<TArgs>(string actionName, IPayload? data = null)
        where TArgs : IPayload
        => (TArgs)await RunAction(actionName, data);

    [Obsolete("Use overload without dialogService parameter instead")]
    public async Task<IPayload> RunAction(IDialogService dialogService, string actionName, IPayload data)
        => await RunAction(actionName, data);

    [Obsolete("Use overload without dialogService parameter instead")]
    public async Task<TArgs> RunAction<TArgs>(IDialogService dialogService, string actionName, IPayload data)
        where TArgs : IPayload
        => await RunAction<TArgs>(actionName, data);
}

public class BasePayloadControlFatClient<T, TApp> : BasePayloadControlGeneric<T, TApp, IFatClientContext>
    where T : class, IPayload
    where TApp : IApp<IFatClientContext>
{
    [Inject]
    public IApplicationRunner ApplicationRunner { get; set; } = null!;

    public async Task<TResult> RunAction<TResult>(string applicationName, string actionName, IPayload data)
        where TResult : class, IPayload
    {
        TResult result = await DialogService.Handle<TResult>(async () =>
        {
            // ApplicationRunner looks up the application by name, so this does not use this
            // control's Application or Context.
            TResult actionResult = await ApplicationRunner.RunAction<TResult>(applicationName, actionName, data);
            return actionResult;
        });
        return result;
    }
}
public class BasePayloadControlThinClient<T, TApp> : BasePayloadControlGeneric<T, TApp, IThinClientContext>
    where T : class, IPayload
    where TApp : IApp<IThinClientContext>
{
}
