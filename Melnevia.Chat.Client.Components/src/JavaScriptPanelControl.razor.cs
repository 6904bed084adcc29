/*
 * Panel component that reacts when JSPanelControlService reports the panel opened. It makes the
 * GUI engine the provider's active engine, logs through it, flips sandboxFrame and re-renders.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Logic;

namespace Melnevia.Chat.Client.Components;

public partial class JavaScriptPanelControl
{
    private bool sandboxFrame = false;
    
    [Inject] private JSPanelControlService JSPanelControlService { get; set; }
    [Inject] private IJSEngine JSEngineWithGui { get; set; }
    [Inject] private IJSEngineProvider JSEngineProvider { get; set; }

    protected override async Task OnInitializedAsync()
    {
        JSPanelControlService.OnPanelOpened += async () =>
        {
            JSEngineProvider.SetEngine(JSEngineWithGui);
            await JSEngineWithGui.Log($"JavaScriptButtonControl initialized");
            // Each open event alternates the flag (false, true, false…) rather than always setting
            // it.
            sandboxFrame = !sandboxFrame;
            StateHasChanged(); 
        };
    }
}
