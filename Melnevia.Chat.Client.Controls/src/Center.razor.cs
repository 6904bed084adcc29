/*
 * Renders its child content inside one div whose flex utility classes center it both horizontally
 * and vertically across the full available height, scrolling when the content overflows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Melnevia.Chat.Client.Controls
{
    public class Center : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex h-100 justify-content-center align-items-center p-0 overflow-auto");
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }
}
