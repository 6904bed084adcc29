/*
 * Renders a ToolBarControl inside a full-width FramedLine with an empty Border value.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class RichToolBarrazor : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<FramedLine>(0);
            __builder.AddComponentParameter(1, "FullWidth", (object)true);
            __builder.AddComponentParameter(2, "Border", (object)"");
            // The toolbar is passed as the FramedLine's ChildContent, so FramedLine decides where
            // it appears.
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<ToolBarControl>(4);
                childBuilder.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
