using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Common;
using Melnevia.Chat.Abstraction.Client;


namespace Melnevia.Chat.Client.Controls;

/// <summary>
/// Blazor component that resolves a control for a given <see cref="IPayload"/> 
/// and renders it dynamically, optionally with action buttons.
/// 
/// The component:
/// - Resolves a control (<see cref="IControlDefinition"/>) from <see cref="IControlService"/>
///   based on the runtime type of <see cref="Data"/>.
/// - Optionally resolves hosting <see cref="IApp"/> and <see cref="IContext"/> via
///   <see cref="IApplicationManager"/> and <see cref="IApplicationRunner"/> when the
///   control definition specifies an application type.
/// - Renders the resolved control using <see cref="DynamicComponent"/> with standardized
///   parameters, and falls back to a debug-friendly alert if no control is found.
/// </summary>
/// <remarks>
/// This component is designed to wrap user controls that are specifically associated to a <see cref="IPayload"/>.
/// The resolution of child controls is dependent upon a configured <see cref="IControlService"/>.
/// </remarks>
public class UserControl : ComponentBase
{
    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IApplicationRunner ApplicationRunner { get; set; } = null!;

    [Inject]
    private IApplicationManager ApplicationManager { get; set; } = null!;

    [Inject]
    private IControlService ControlService { get; set; } = null!;

    [Inject]
    private ILogger<DynamicUserControl> Logger { get; set; } = null!;


    /// <summary>
    /// Invoked when an application action has been started for the current <see cref="Data"/> payload.
    /// </summary>
    [Parameter]
    public EventCallback<(ApplicationActionDescription action, IPayload? resultingPayload)> OnActionStarted { get; set; }

    /// <summary>
    /// When <see langword="true"/>, renders the <see cref="FunctionsButtonControl"/> so available
    /// application actions for the current <see cref="Data"/> payload
    /// are displayed and can be executed.
    /// </summary>
    [Parameter]
    public bool ShowActions { get; set; } = false;

    /// <summary>
    /// The payload instance to be passed to the resolved control as a parameter.
    /// </summary>
    [Parameter]
    public IPayload? Data { get; set; }


    /// <summary>
    /// An <see cref="IContext"/> object for the Application that gave rise 
    /// to the <see cref="Data"/> object(s).
    /// </summary>
    [Parameter]
    public IContext? Context { get; set; }


    /// <summary>
    /// An <see cref="IApp"/> object for the Application that gave rise 
    /// to the <see cref="Data"/> object(s).
    /// </summary>
    [Parameter]
    public IApp? App { get; set; }

    /// <summary>
    /// When <see langword="true"/>, enables unit-based menus on the individual
    /// controls if there are menus specific to them.
    /// </summary>
    [Parameter]
    public bool ShowMenu { get; set; } = false;


    /// <summary>
    /// The <see cref="IFrame"/> that contains this user control.  
    /// </summary>
    [Parameter]
    public IFrame? ParentFrame { get; set; }


    /// <summary>
    /// The Control to render into this user control.  
    /// If provided, the child control will be rendered into this control and not resolved.
    /// </summary>
    [Parameter]
    public Type? Type { get; set; }


    /// <summary>
    /// Renders the resolved control, or a fallback alert showing the payload, followed by the optional action buttons.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A leading HTML comment names the rendered control type, so it can be found in the page
        // source; MarkupString keeps it from being escaped.
        builder.AddContent(0, new MarkupString(Comment()));
        // A null Type means no control was resolved, and the fallback shows the payload type and
        // its serialized form in a danger frame.
        if (Type != null)
        {
            builder.OpenComponent<DynamicComponent>(1);
            builder.AddComponentParameter(2, "Type", Type);
            builder.AddComponentParameter(3, "Parameters", Args());
            // The reference is captured on every render, so GetMelneviaPayloadControl reaches the
            // current instance.
            builder.AddComponentReferenceCapture(4, component => MelneviaPayloadControl = (DynamicComponent)component);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<FramedLine>(5);
            builder.AddComponentParameter(6, "Border", "alert alert-danger ");
            builder.AddComponentParameter(7, "Centered", false);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(9, "pre");
                content.OpenElement(10, "code");
                content.AddContent(11, Data?.GetType().ToString());
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(12, "\n        <hr>\n        ");
                content.OpenElement(13, "pre");
                content.OpenElement(14, "code");
                // Serialization runs only for a non-null payload.
                content.AddContent(15, Data == null ? null : SerializationHelper.SerializeForHumans(Data));
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        // Action buttons always come after the control or the fallback frame.
        if (ShowActions)
        {
            builder.OpenComponent<FunctionsButtonControl>(16);
            builder.AddComponentParameter(17, "Data", Data);
            // The callback is forwarded through StartApplicationAction, so the parent receives the
            // same action and payload tuple.
            builder.AddComponentParameter(18, "OnActionStarted",
                EventCallback.Factory.Create<(ApplicationActionDescription action, IPayload? resultingPayload)>(this,
                    obj => StartApplicationAction(obj)));
            builder.CloseComponent();
        }

        builder.AddContent(19, new MarkupString("<!-- Eof UserControl -->"));
    }


    /// <summary>
    /// Notifies the parent about the application action that has been requested/started.
    /// </summary>
    /// <param name="obj">A tuple containing the action description and the payload for the action.</param>
    /// <returns>A <see cref="Task"/> that completes after the parent has been notified.</returns>
    public async Task StartApplicationAction((ApplicationActionDescription action, IPayload? resultingPayload) obj)
    {
        await OnActionStarted.InvokeAsync(obj);
    }


    /// <summary>
    /// Get the Control that represents this component, defined by the <see cref="Type"/> it renders or a type defined in
    /// the associated control service.
    /// </summary>
    /// <returns></returns>
    public IMelneviaPayloadControl? GetMelneviaPayloadControl()
    {
        // This is null until the first render has captured the component, and the method also
        // returns null when the rendered control does not implement IMelneviaPayloadControl.
        var instance = MelneviaPayloadControl?.Instance;
        if (instance == null) return null;
        return instance as IMelneviaPayloadControl;
    }

    private DynamicComponent? MelneviaPayloadControl { get; set; }

    private Type? _resolvedType;



    /// <summary>
    /// HTML-style comment used for debugging to show the resolved control type.
    /// </summary>
    private string Comment()
    {
        return "<!-- UserControl: " + Type?.Name + " -->";
    }

    /// <summary>
    /// Arguments passed to the dynamically rendered control.
    /// </summary>
    private Dictionary<string, object> Args()
    {
        // Payload is always passed, even when Data is null, so resolved controls must accept a
        // null payload.
        var args = new Dictionary<string, object>()
        {
            { "Payload", Data! }
        };
        // App and Ctx are passed only when set; a resolved control must not require them.
        if (App != null)
        {
            args.Add("App", App);
        }

        if (Context != null)
        {
            args.Add("Ctx", Context);
        }

        if (Context != null)
        {
            args.Add("ParentFrame", ParentFrame!);
        }

        return args;
    }
    /// <summary>
    /// Loads the control for a payload type
    /// </summary>
    private async Task SetupControl()
    {
        if (Data != null)
        {
            var payloadType = Data.GetType();
            try
            {
                // Controls are matched on the runtime type of the payload, not the declared
                // interface.
                var matches = ControlService!.GetControlsShowing(payloadType).ToList();
                // Several matches are reported to the user, but the first one is still used.
                if (matches.Count > 1)
                {
                    DialogService.Error("More than one control found for " + payloadType.Name, 
                        string.Join(", ", matches.Select(c => c.ControlType.Name)));
                }
                var controlDefinition = matches.FirstOrDefault();

                if (controlDefinition != null)
                {
                    // An application-bound definition overwrites any App and Context the parent
                    // passed in.
                    if (controlDefinition.ApplicationType != null)
                    {
                        App = await ApplicationManager!.GetApplication(controlDefinition.ApplicationType);
                        Context = ApplicationRunner!.GetContext(App!);
                    }

                    if (Type == null)
                    {
                        Type = controlDefinition.ControlType;
                        _resolvedType = Type;
                    }
                }
                else
                {
                    // With no match Type keeps its current value; after OnParametersSetAsync that
                    // is null unless the parent supplied one, so the fallback alert renders.
                    Logger!.LogError($"Control not found for {payloadType}");
                }
            }
            catch (Exception e)
            {
                // Lookup failures are only logged, so rendering continues with whatever Type
                // holds.
                Logger!.LogError(e, "Error getting control");
            }
        }
        else
        {
            Logger!.LogError("Data is null");
        }
    }


    /// <summary>
    /// On first render SetupControl runs here and again in OnParametersSetAsync, so resolution
    /// happens twice.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await SetupControl();
    }

    /// <summary>
    /// Called after component parameters are set.
    /// Captures payload type, resolves control/app/context via DI/services, and chooses the target component <see cref="Type"/>.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Force control re-render; a Type supplied by the parent is kept
        if (Type != null && Type == _resolvedType)
        {
            Type = null;
        }
        _resolvedType = null;
        // A resolved Type was cleared just before, so a new payload is matched afresh and a control chosen
        // for an earlier payload type is not kept.
        await SetupControl();
    }

    private void TriangleMenu()
    {
    }
}
