/*
 * Routes /chat to RootAppControl hosting ChatApp, with ShowHeader and HandleBorder both turned on.
 */
using Chat.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.GUI;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/chat")]
public class Chat : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RootAppControl<ChatApp>>(0);
        builder.AddComponentParameter(1, "ShowHeader", true);
        builder.AddComponentParameter(2, "HandleBorder", true);
        builder.CloseComponent();
    }
}
