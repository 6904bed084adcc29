/*
 * Page for /app/{id} and /app/{id}/{actionName}. It looks up an interlocutor by id through
 * IApplicationManager and, when one is found, shows it in an InterlocutorControl with the
 * requested action. Otherwise it shows error text inside MainFrame.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Base;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Components.GUI;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/app/{id}")]
[Route("/app/{id}/{actionName}")]
public partial class App : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.MainFrame>(0);
        __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            // Until the lookup in OnParametersSetAsync completes, Target is null, so the first
            // render shows the error paragraph, which is still empty at that point.
            if (this.Target != null)
            {
                __builder2.OpenComponent<global::Melnevia.Chat.Client.Components.GUI.Utils.InterlocutorControl>(2);
                __builder2.AddComponentParameter(3, "Target", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Melnevia.Chat.Abstraction.Client.IInterlocutor>(this.Target));
                __builder2.AddComponentParameter(4, "RunAction", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.ActionName));
                __builder2.CloseComponent();
            }
            else
            {
                __builder2.OpenElement(5, "p");
                __builder2.AddContent(6, this.Error);
                __builder2.CloseElement();
            }
        }));
        __builder.CloseComponent();
    }
    [Parameter] public string Id { get; set; } = "";

    [Parameter] public string ActionName { get; set; } = "";
    [Inject] private IApplicationManager ApplicationManager { get; set; }
    private IInterlocutor Target { get; set; }
    public string Error { get; set; } = "";

    /// <summary>
    /// Runs on every parameter change, so navigating from one id to another reloads Target. An
    /// exception clears Target and stores its message for display. A null result without an
    /// exception leaves Error as it was, which is empty unless an earlier lookup failed.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        try
        {
            this.Target = await this.ApplicationManager.GetInterlocutor(this.Id);
        }
        catch (Exception e)
        {
            this.Target = null;
            this.Error = e.Message;
        }
    }
}
