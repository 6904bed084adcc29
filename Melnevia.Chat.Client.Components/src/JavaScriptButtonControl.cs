/*
 * Renders a single "JS" button whose click only asks the shared JSPanelControlService to open the
 * panel. The panel component subscribed to that service does the actual work.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Logic;

namespace Melnevia.Chat.Client.Components;

/// <summary>
/// Sandboxed JavaScript execution component
/// </summary>
public class JavaScriptButtonControl : ComponentBase
{
    /// <summary>
    /// The service is injected by its concrete type. This button and JavaScriptPanelControl must
    /// receive the same instance for a click to reach the panel's handler.
    /// </summary>
    [Inject] private JSPanelControlService JSPanelControlService { get; set; } = null!;
    [Inject] private IJSEngine JSEngineWithGui { get; set; } = null!;
    [Inject] private IJSEngineProvider JSEngineProvider { get; set; } = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "button");
        __builder.AddAttribute(1, "class", "btn btn-outline-primary");
        __builder.AddAttribute<MouseEventArgs>(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnClick)));
        __builder.AddMarkupContent(3, "\r\n    JS\r\n");
        __builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {   
    }

    private async Task OnClick()
    {
        // open panel
        JSPanelControlService.Open();
    }
}
