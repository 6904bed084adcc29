/*
 * Renders exactly one of three fragments, chosen by the injected instance info. Desktop wins when
 * IsDesktop is true, then web when IsWebServer is true, and otherwise mobile; a null fragment
 * renders nothing.
 */
using Melnevia.Chat.Abstraction.Client;
using Microsoft.AspNetCore.Components;

namespace Melnevia.Chat.Client.Components.GUI;

public class OnDevice : ComponentBase
{
    [Parameter]
    public RenderFragment? OnMobile { get; set; } = null;
    [Parameter]
    public RenderFragment? OnWeb { get; set; } = null;
    [Parameter]
    public RenderFragment? OnDesktop { get; set; } = null;

    [Inject]
    private IInstanceInfo InstanceInfo { get; set; } = null!;
  

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // The checks run in this order, so an instance that reports both desktop and web server
        // gets the desktop fragment.
        if (InstanceInfo.IsDesktop)
        {
            builder.AddContent(0, OnDesktop);
        }
        else if (InstanceInfo.IsWebServer)
        {
            builder.AddContent(1, OnWeb);
        }
        else 
        {
            builder.AddContent(2, OnMobile);
        }
    }
}
