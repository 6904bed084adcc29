/*
 * Places ChildContent in a full-height flex column that centres it both vertically and
 * horizontally.
 */
using Microsoft.AspNetCore.Components;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class LogoPanel : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex flex-column h-100 justify-content-center align-items-center");
            // A null ChildContent leaves the div empty.
            __builder.AddContent(2, ChildContent);
            __builder.CloseElement();
        }

        [Parameter]
        public RenderFragment ChildContent { get; set; }
    }
}
