/*
 * Generic component that, during initialization, asks the application manager for the interlocutor
 * of app type TIapp and keeps it as Target. ShowHeader and HandleBorder both default to true.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.GUI;

public partial class RootAppControl<TIapp>: ComponentBase where TIapp : IApp
{
    [Inject]
    private IApplicationManager ApplicationManager { get; set; } = default!;
    [Parameter]
    public bool ShowHeader { get; set; } = true;
    [Parameter]
    public bool HandleBorder { get; set; } = true;
    private AppInterlocutor? Target { get; set; }
    protected override async Task OnInitializedAsync()
    {
        await Init();
    }
    protected virtual async Task Init()
    {
        var interlocutor = await ApplicationManager.GetInterlocutor<TIapp>();
        if (interlocutor != null)
        {
            // The as cast gives null when the interlocutor is another type, so Target stays null
            // in that case as well as when none is found.
            Target = interlocutor as AppInterlocutor;
        }
    }
}
