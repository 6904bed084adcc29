using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Melnevia.Chat.Client.Controls;

/// <summary>
/// Code-behind for the RootPanel component. Provides the ChildContent parameter
/// so consumers can render arbitrary markup inside this panel container.
/// </summary>
public class RootPanel : ComponentBase
{
    /// <summary>
    /// Renders the panel wrapper and the provided child content.
    /// Markup produced:
    /// <div class="h-100 vh-100 p-0 d-flex flex-column bg-black mb-0">ChildContent</div>
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // vh-100 makes the panel fill the viewport height, and the flex column stacks children so
        // they can grow inside it.
        builder.AddAttribute(1, "class", "h-100 vh-100 p-0 d-flex flex-column bg-black mb-0");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
