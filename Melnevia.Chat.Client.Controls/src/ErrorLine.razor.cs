/*
 * Renders its child content as a centered warning alert box. The inner paragraph keeps pre-wrap
 * whitespace, so line breaks and spacing in multi-line error text show as written instead of
 * collapsing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Melnevia.Chat.Client.Controls
{
    public class ErrorLine : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The outer flex row centers the auto-width alert and adds bottom margin between
            // stacked lines.
            builder.AddAttribute(1, "class", "d-flex  mb-1 justify-content-center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "border rounded p-2 w-auto alert alert-warning");
            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "class", "mb-0");
            builder.AddAttribute(6, "style", "white-space: pre-wrap;");
            builder.AddContent(7, ChildContent);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
