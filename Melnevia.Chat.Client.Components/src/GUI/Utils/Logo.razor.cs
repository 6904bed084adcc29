/*
 * Renders the chat icon at 10em followed by a span with the text melnevia and a bottom margin
 * class.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class Logo : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<OIcon>(0);
            __builder.AddComponentParameter(1, "Name", (object)"chat");
            __builder.AddComponentParameter(2, "Size", (object)"10em");
            __builder.CloseComponent();
            // Adds whitespace between the icon and the caption.
            __builder.AddMarkupContent(3, "\r\n");
            __builder.AddMarkupContent(4, "<span class=\"mb-4\">melnevia</span>");
        }
    }
}
