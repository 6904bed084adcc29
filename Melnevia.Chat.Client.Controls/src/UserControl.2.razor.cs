/*
 * Renders a payload with the control registered for the runtime type of Data, unless the parent
 * supplies Type. SetupControl runs on initialization and again on every parameter update. It asks
 * the control service for matching controls and may replace App and Context with those resolved
 * for the control's application type. BuildRenderTree then renders the chosen type through
 * DynamicComponent. When no type is found, it shows a red-bordered frame with Data's type name and
 * serialized form instead. An optional actions button forwards started actions to OnActionStarted.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Common;

namespace Melnevia.Chat.Client.Controls;

public class UserControl : ComponentBase
{
    /// <summary>
    /// Filled by the reference capture during rendering, so it stays null until the dynamic
    /// component has been rendered at least once.
    /// </summary>
    private DynamicComponent? MelneviaPayloadControl { get; set; } = null;

    [Parameter] public EventCallback<(ApplicationActionDescription,IPayload)> OnActionStarted { get; set; }
    [Parameter] public IPayload? Data { get; set; }
    [Parameter] public bool ShowActions { get; set; } = false;
    [Parameter] public IContext? Context { get; set; } = null;
    [Parameter] public IApp? App { get; set; } = null;
    [Parameter] public bool ShowMenu { get; set; } = false;
    [Parameter] public IFrame? ParentFrame { get; set; } = null;

    [Parameter] public Type? Type { get; set; } = null;

    /// <summary>
    /// True only when the latest parameter set carried a non-null Type; an update that omits Type
    /// makes it false again.
    /// </summary>
    private bool _typeSupplied;

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Read from the incoming view before the base call assigns the properties, so it reflects
        // what the parent passed this time rather than a type chosen by SetupControl.
        _typeSupplied = parameters.TryGetValue<Type?>(nameof(Type), out var suppliedType) && suppliedType != null;
        return base.SetParametersAsync(parameters);
    }

    [Inject] private IDialogService? DialogService { get; set; } = null;
    [Inject] private IApplicationRunner? ApplicationRunner { get; set; } = null;
    [Inject] private IApplicationManager? ApplicationManager { get; set; } = null;
    [Inject] private IControlService? ControlService { get; set; } = null;
    [Inject] private ILogger<DynamicUserControl>? Logger { get; set; } = null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With no Type the marker reads "<!-- UserControl:  -->", because concatenating a null
        // name adds nothing.
        builder.AddContent(0, (MarkupString)Comment());
        if (Type != null)
        {
            builder.OpenComponent<DynamicComponent>(1);
            builder.AddComponentParameter(2, "Type", Type);
            builder.AddComponentParameter(3, "Parameters", Args());
            // The captured reference lets GetMelneviaPayloadControl reach the rendered control
            // instance after the first render.
            builder.AddComponentReferenceCapture(4, component => MelneviaPayloadControl = (DynamicComponent)component);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<FramedLine>(5);
            builder.AddComponentParameter(6, "Border", "alert alert-danger ");
            builder.AddComponentParameter(7, "Centered", false);
            // Fallback content; with null Data both code blocks render empty.
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(9, "pre");
                content.OpenElement(10, "code");
                content.AddContent(11, Data?.GetType().ToString());
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(12, "\r\n        <hr>\r\n        ");
                content.OpenElement(13, "pre");
                content.OpenElement(14, "code");
                content.AddContent(15, Data == null ? null : SerializationHelper.SerializeForHumans(Data));
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        if (ShowActions)
        {
            builder.OpenComponent<FunctionsButtonControl>(16);
            builder.AddComponentParameter(17, "Data", Data);
            // Rebinds the parent's callback with this component as receiver, and the action and
            // payload tuple passes through unchanged.
            builder.AddComponentParameter(18, "OnActionStarted",
                EventCallback.Factory.Create<(ApplicationActionDescription, IPayload)>(this,
                    action => OnActionStarted.InvokeAsync(action)));
            builder.CloseComponent();
        }

        builder.AddContent(19, (MarkupString)"<!-- Eof UserControl -->");
    }
    
    /// <summary>
    /// Returns null before the dynamic component has rendered, or when its instance does not
    /// implement IMelneviaPayloadControl.
    /// </summary>
    public IMelneviaPayloadControl? GetMelneviaPayloadControl()
    {
        var controlInstance = MelneviaPayloadControl?.Instance;
        if(controlInstance == null) return null;
        var control  = controlInstance as IMelneviaPayloadControl;
        return control;
    }
    
    private string Comment() => "<!-- UserControl: " + Type?.Name + " -->";
    
    private Dictionary<string, object?> Args()
    {
        // Payload is always present, even when null. For example, with App set and Context null,
        // the keys are only Payload and App. ParentFrame is added only together with Ctx, and then
        // even if it is null.
        var args = new Dictionary<string, object?>(){ {"Payload",Data} };
        if(App != null) args.Add("App",App);
        if(Context != null) args.Add("Ctx",Context);
        if(Context != null) args.Add("ParentFrame",ParentFrame);
        return args;
    }

    private async Task SetupControl()
    {
        if(Data is not null)
        {
            var dataType = Data.GetType();

            try
            {
                // Materialized once, so the count check and the first pick see the same results.
                var controlList = ControlService!.GetControlsShowing(dataType).ToList();

                // Duplicates are reported to the user, but rendering still goes on with the first
                // match.
                if (controlList.Count > 1)
                {
                    DialogService!.Error($"More than one control found for {dataType.Name}",
                        string.Join(", ", controlList.Select(c => c.ControlType.Name)));
                    System.Diagnostics.Debug.WriteLine($"More than one control for this type: {dataType.Name}");

                }

                var controlDefinition = controlList.FirstOrDefault();

                if (controlDefinition is not null)
                {
                    if (controlDefinition.ApplicationType != null)
                    {
                        // These overwrite any App and Context the parent passed as parameters.
                        App = await ApplicationManager!.GetApplication(controlDefinition.ApplicationType);
                        Context = ApplicationRunner!.GetContext(App);

                    }

                    // An explicitly supplied Type wins; otherwise the registry's choice is used.
                    if (Type == null) Type = controlDefinition.ControlType;
                }
                else
                {
                    Logger!.LogError($"Control not found for {dataType}");
                }
            }
            catch (Exception e)
            {
                // Any failure here is only logged; Type keeps its value, so a null Type leads to
                // the fallback frame.
                Logger!.LogError(e, "Error getting control");
            }
        }
        else
        {
            // Without Data nothing is looked up, and unless Type was supplied the fallback frame
            // renders.
            Logger!.LogError("Data is null");
        }

    }
    
    /// <summary>
    /// On first render this lookup runs, and OnParametersSetAsync then runs it a second time.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await SetupControl();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Unless the parent supplied a Type, clearing it first makes every parameter update look
        // the control up again for the current Data; otherwise the type chosen for an earlier
        // payload would stay.
        if (!_typeSupplied) Type = null;
        await SetupControl();
    }


}
