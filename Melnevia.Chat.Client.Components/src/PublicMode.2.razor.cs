/*
 * Shows the logo inside a LogoPanel followed by the caller's Details fragment; Main's not-found
 * view uses it to show 404.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Components.GUI.Utils;

namespace Melnevia.Chat.Client.Components;

public class PublicMode : ComponentBase
{
    [Parameter] public RenderFragment? Details { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LogoPanel>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(panel =>
        {
            panel.OpenComponent<Logo>(2);
            panel.CloseComponent();
            panel.AddMarkupContent(3, "\r\n    ");
            // A null Details adds nothing, which leaves only the logo.
            panel.AddContent(4, Details);
        }));
        builder.CloseComponent();
    }
}
