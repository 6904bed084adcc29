/*
 * Hosts one application's interlocutor inside MainFrame and forwards the header and border flags
 * to InterlocutorControl. During initialization the target is looked up asynchronously from the
 * application manager by the type argument. A render before that lookup finishes passes a null
 * Target.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.GUI;

public class RootAppControl<TIapp> : ComponentBase where TIapp : IApp
{
    [Parameter]
    public bool ShowHeader { get; set; } = true;

    [Parameter]
    public bool HandleBorder { get; set; } = true;

    [Inject]
    private Abstraction.Client.IApplicationManager ApplicationManager { get; set; } = null!;

    private AppInterlocutor? Target { get; set; } = null;

    protected override async Task OnInitializedAsync()
    {
        await Init();
    }

    /// <summary>
    /// Being virtual, a derived component can replace this lookup; OnInitializedAsync always goes
    /// through it.
    /// </summary>
    protected virtual async Task Init()
    {
        var app = await ApplicationManager.GetInterlocutor<TIapp>();
        if (app != null)
        {
            // An interlocutor that is not an AppInterlocutor makes the as-cast yield null, so
            // Target stays null just as when none is found.
            Target = app as AppInterlocutor;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainFrame>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(frame =>
        {
            frame.OpenComponent<Utils.InterlocutorControl>(2);
            frame.AddComponentParameter(3, "ShowHeader", ShowHeader);
            frame.AddComponentParameter(4, "HandleBorder", HandleBorder);
            frame.AddComponentParameter(5, "Target", (IInterlocutor?)Target);
            frame.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
