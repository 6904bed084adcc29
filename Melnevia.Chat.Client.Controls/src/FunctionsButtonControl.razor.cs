using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Controls;

/// <content>
/// Provides backing fields, properties, and action handling for the <c>FunctionsButtonControl</c> Blazor
/// component that displays application actions applicable to a payload. It supports displaying available
/// actions for the payload's type and invoking actions with progress and error handling.
/// 
/// Usage: Set the <see cref="Data"/> parameter to an <see cref="IPayload"/> instance to determine which
/// actions are available based on the payload's runtime type. Provide an <see cref="OnActionStarted"/> 
/// callback to be notified when an action is started and to receive a resulting payload (if any).
/// </content>
public class FunctionsButtonControl : ComponentBase
{

    [Inject] private IDialogService DialogService { get; set; } = null!;

    [Inject] private IApplicationRunner ApplicationRunner { get; set; } = null!;


    [Inject] private IApplicationManager ApplicationManager { get; set; } = null!;


    /// <summary>
    /// The payload to display actions for.
    /// </summary>
    [Parameter] public IPayload? Data { get; set; }

    [Parameter] public EventCallback<(ApplicationActionDescription action, IPayload? resultingPayload)> OnActionStarted { get; set; }


    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Available actions for the data type.
    /// </summary>
    public List<ApplicationActionDescription> Actions => GetAvailableActionsForType(Data?.GetType());

    /// <summary>
    /// A missing type yields an empty list, so no buttons are rendered.
    /// </summary>
    private List<ApplicationActionDescription> GetAvailableActionsForType(Type? getType)
    {
        if (getType == null) return [];
        return ApplicationManager.GetActionsForType(getType);
    }

    /// <summary>
    /// Renders one button per available action, or an error line when no payload is set.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without a payload a visible error line is drawn instead of an empty frame; its sequence
        // numbers 9 to 12 stay apart from the 0 to 8 used by the normal branch.
        if (Data == null)
        {
            builder.OpenComponent<ErrorLine>(9);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(11, "FunctionsButtonControl");
                content.AddContent(12, ": No data provided");
            }));
            builder.CloseComponent();
            return;
        }

        // With no applicable actions nothing is rendered at all, including ChildContent.
        if (!Actions.Any()) return;

        builder.OpenComponent<FramedLine>(0);
        builder.AddComponentParameter(1, "FullWidth", true);
        builder.AddComponentParameter(2, "Classes", "p-2");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // Actions is recomputed on every read, so this loop queries the application manager
            // again.
            foreach (var a in Actions)
            {
                var translator = ApplicationManager.GetApplication(a.ApplicationId).Translator;
                content.OpenElement(4, "button");
                content.AddAttribute(5, "class", "btn btn-outline-primary me-1 mb-1");
                // Each foreach iteration has its own variable, so every button runs the action it
                // was drawn for.
                content.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RunAction(a)));
                // The label is looked up in the translator of the application that owns the
                // action, keyed by the action name.
                content.AddContent(7, translator[a.Name]);
                content.CloseElement();
            }

            content.AddContent(8, ChildContent);
        }));
        builder.CloseComponent();
    }


    /// <summary>
    /// Runs a selected action for the displayed payload.
    /// </summary>
    /// <param name="a">Action description to run.</param>
    /// <returns>The resulting payload from the action, or null.</returns>
    private async Task<IPayload?> RunAction(ApplicationActionDescription a)
    {
        try
        {
            var resultingPayload = await DialogService.Handle(async () =>
            {
                DialogService.StartAction(a.Name ?? "");
                var x = await ApplicationRunner.RunAction(a, Data);
                return x;
            });

            // The callback fires only after the action has finished without throwing; an exception
            // from the callback itself is also caught below and shown as an error.
            await OnActionStarted.InvokeAsync((a, resultingPayload));
            return resultingPayload;
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            DialogService.Error(e);
            return null;
        }
        finally
        {
            // EndAction runs on success and on failure, so the started action is always closed.
            DialogService.EndAction();
        }
    }
}
