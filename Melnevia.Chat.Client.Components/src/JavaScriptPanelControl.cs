/*
 * Shows or hides a JavaScriptSandbox frame each time the shared panel service raises
 * OnPanelOpened. On each event it makes the GUI-backed engine the provider's current engine, logs
 * through it, then toggles the flag and re-renders.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Logic;

namespace Melnevia.Chat.Client.Components;

/// <summary>
/// Sandboxed JavaScript execution component
/// </summary>
public class JavaScriptPanelControl : ComponentBase
{
    [Inject] private JSPanelControlService JSPanelControlService { get; set; } = null!;
    [Inject] private IJSEngine JSEngineWithGui { get; set; } = null!;
    [Inject] private IJSEngineProvider JSEngineProvider { get; set; } = null!;

    /// <summary>
    /// Toggled, not set, so a second open event removes the frame again, and with it the sandbox
    /// component and its iframe.
    /// </summary>
    bool sandboxFrame = false;


    protected override async Task OnInitializedAsync()
    {
        JSPanelControlService.OnPanelOpened += async () => {
            JSEngineProvider.SetEngine(JSEngineWithGui);
            await JSEngineWithGui.Log("JavaScriptButtonControl initialized");
            sandboxFrame = !sandboxFrame;
            StateHasChanged();
        };
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (sandboxFrame)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "sandbox-frame");
            __builder.OpenComponent<JavaScriptSandbox>(2);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }
}
