/*
 * Renders a button showing Label that toggles Visible on each click. The child content appears
 * right after the button only while Visible is true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Melnevia.Chat.Client.Controls
{
    public class DetailButton : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public bool Visible { get; set; }

        private void Open(MouseEventArgs obj)
        {
            // Flips the component's own copy of the parameter. When the parent re-renders and
            // passes Visible again, that value overwrites the toggled one.
            Visible = !Visible;
        }

        [Parameter]
        public string Label { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "btn");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Open));
            builder.AddContent(3, Label);
            builder.CloseElement();
            if (Visible)
            {
                builder.AddContent(4, ChildContent);
            }
        }
    }
}
