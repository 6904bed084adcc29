/*
 * Routed page that resolves an interlocutor by the id in the URL. It hands that interlocutor, the
 * optional action name and the chatId query value to InterlocutorControl inside MainFrame. When
 * the lookup fails, it shows the exception message instead.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Components.GUI.Utils;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/app/{id}")]
[Route("/app/{id}/{actionName}")]
public class App : ComponentBase
{
    [Inject] private IApplicationManager ApplicationManager { get; set; } = null!;
    [Parameter] public string Id { get; set; } = "";
    [Parameter] public string? ActionName { get; set; }
    [SupplyParameterFromQuery(Name = "chatId")] public string? ChatIdFromQuery { get; set; }
    /// <summary>
    /// Set only on failure and never cleared. It renders only while Target is null, so a stale
    /// message stays hidden after a later successful lookup.
    /// </summary>
    public string Error { get; set; } = "";
    private IInterlocutor? Target { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainFrame>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(frame =>
        {
            // If the lookup is still pending at the first render, Target is null and Error is
            // empty, so an empty paragraph shows until the lookup finishes.
            if (Target != null)
            {
                frame.OpenComponent<InterlocutorControl>(2);
                frame.AddComponentParameter(3, "Target", Target);
                frame.AddComponentParameter(4, "RunAction", ActionName);
                frame.AddComponentParameter(5, "ChatId", ChatIdFromQuery);
                frame.CloseComponent();
            }
            else
            {
                frame.OpenElement(6, "p");
                frame.AddContent(7, Error);
                frame.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on every parameter change, so a new id reloads the target; a failed lookup clears the
    /// previous Target.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        try
        {
            Target = await ApplicationManager.GetInterlocutor(Id);
        }
        catch (Exception e)
        {
            Target = null;
            Error = e.Message;
        }
    }
}
