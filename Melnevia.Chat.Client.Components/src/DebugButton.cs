/*
 * Renders a link to the tester page and a camera button, but only when the instance reports debug
 * mode. The camera button hides both controls, runs the "AppleScreenShots" action of App through
 * the application runner, then shows them again. The hidden state lives in one bool read at render
 * time, so each change to it is followed by a re-render through InvokeAsync.
 */
using Diagnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.Resources;

namespace Melnevia.Chat.Client.Components;

public class DebugButton : ComponentBase
{
    /// <summary>
    /// Cleared while the screenshot action runs, which removes both debug controls from the
    /// rendered output until it is set back.
    /// </summary>
    bool VisibleDebug = true;
    [Inject] IInstanceInfo InstanceInfo { get; set; } = null!;
    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] IApplicationRunner ApplicationRunner { get; set; } = null!;
    [Inject] IApplicationManager ApplicationManager { get; set; } = null!;

    [Inject]
    Logic.IAutoStart MelneviaClientAutoStart { get; set; } = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (InstanceInfo.IsDebug && VisibleDebug)
        {
            __builder.OpenElement(0, "a");
            __builder.AddAttribute(1, "href", "/tester");
            __builder.AddAttribute(2, "class", "btn btn-sm btn-outline-primary");
            __builder.OpenComponent<Controls.OIcon>(3);
            __builder.AddComponentParameter(4, "Name", "bug");
            __builder.AddComponentParameter(5, "Size", "2em");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(6, "\r\n    ");
            __builder.OpenElement(7, "button");
            __builder.AddAttribute(8, "class", "btn btn-sm btn-outline-primary");
            __builder.AddAttribute<MouseEventArgs>(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ScreenShot)));
            __builder.AddMarkupContent(10, "\U0001f4f8");
            __builder.CloseElement();
        }
    }

    async Task ScreenShot()
    {
        VisibleDebug = false;
        // The re-render is awaited before the action starts, so the controls are already gone from
        // the markup when it runs.
        await InvokeAsync(StateHasChanged);
        await ApplicationRunner.RunAction<App>("AppleScreenShots");
        // Restored only after RunAction completes; if the action throws, the controls stay hidden.
        VisibleDebug = true;
        await InvokeAsync(StateHasChanged);
    }
}
