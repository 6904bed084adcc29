/*
 * Renders child content in a bordered inner div inside a flex row. Parameters choose centering,
 * full or auto width, the border classes and extra classes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Melnevia.Chat.Client.Controls
{
    public class FramedLine : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public bool FullWidth { get; set; } = false;
        [Parameter]
        public bool Centered { get; set; } = false;

        public string Style => Centered ? "justify-content-center" : string.Empty;

        /// <summary>
        /// Ends with a space so that the classes appended after it stay separate; for example,
        /// FullWidth true gives "w-100 ".
        /// </summary>
        public object InternalStyle
        => (FullWidth ? "w-100" : "w-auto") + " ";
        [Parameter]
        public string Classes { get; set; } = string.Empty;
        [Parameter]
        public string Border { get; set; } = "border rounded ";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex " + Style + " ");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", InternalStyle?.ToString() + " " + Border + "  " + Classes + " ");
            if (ChildContent != null)
            {
                builder.AddContent(4, ChildContent);
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
