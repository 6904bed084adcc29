/*
 * Component that takes optional content fragments for mobile, web and desktop, together with
 * injected instance info.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.GUI;

public partial class OnDevice: ComponentBase
{
    [Parameter]
    public RenderFragment? OnMobile { get; set; }
    [Parameter]
    public RenderFragment? OnWeb { get; set; }
    [Parameter]
    public RenderFragment? OnDesktop { get; set; }
    [Inject]
    private IInstanceInfo InstanceInfo { get; set; } = default!;
}
