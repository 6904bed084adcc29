/*
 * Routes /url to the link application by hosting LinkApp inside RootAppControl with ShowHeader set
 * to false, so that control renders the page without its header.
 */
using Link.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Client.Components.GUI;

namespace Melnevia.Chat.Client.Components.Pages;

[Route("/url")]
public class Url : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RootAppControl<LinkApp>>(0);
        builder.AddComponentParameter(1, "ShowHeader", false);
        builder.CloseComponent();
    }
}
