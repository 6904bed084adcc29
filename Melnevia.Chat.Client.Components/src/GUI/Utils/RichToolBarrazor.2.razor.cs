/*
 * Places a ToolBarControl inside a full-width FramedLine with an empty Border value. The toolbar
 * is passed as the frame's ChildContent fragment, so FramedLine decides where it appears.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class RichToolBarrazor : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FramedLine>(0);
            builder.AddComponentParameter(1, "FullWidth", true);
            builder.AddComponentParameter(2, "Border", "");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ToolBarControl>(4);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
