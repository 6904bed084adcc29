/*
 * Centers its ChildContent both ways in a full-height flex column; a null ChildContent leaves an
 * empty container.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class LogoPanel : ComponentBase
    {
        [Parameter]
        public RenderFragment ? ChildContent { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column h-100 justify-content-center align-items-center");
            // Because of flex-column, children stack vertically, such as an icon above a label.
            builder.AddContent(2, ChildContent);
            builder.CloseElement();
        }
    }
}
