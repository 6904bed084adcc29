/*
 * Debug button code-behind. Its screenshot handler hides the debug UI and re-renders so the hidden
 * state is drawn. It then runs the Diagnostics App screenshot action through the application
 * runner, and finally shows the UI and re-renders again.
 */
using Diagnostics;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components;

public partial class DebugButton
{
    [Inject] private IInstanceInfo InstanceInfo { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private IApplicationRunner ApplicationRunner { get; set; }
    [Inject] private IApplicationManager ApplicationManager { get; set; }
    [Inject] private IAutoStart MelneviaClientAutoStart { get; set; }

    private bool VisibleDebug = true;

    private async Task ScreenShot()
    {
        // Clearing this before the action runs keeps the debug controls out of the captured
        // screen.
        VisibleDebug = false;
        await InvokeAsync(StateHasChanged);

        await ApplicationRunner.RunAction<global::Diagnostics.App>(nameof(global::Diagnostics.App.AppleScreenShots));

        VisibleDebug = true;
        await InvokeAsync(StateHasChanged);
    }
}
