/*
 * Renders a single Main component with no parameters as its whole output.
 */
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;

namespace Melnevia.Chat.Client.Components;

public partial class DeviceMain : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Main>(0);
        __builder.CloseComponent();
    }
}
