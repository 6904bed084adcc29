/*
 * Renders a growing black panel around its child content, choosing scroll and border classes from
 * parameters and optionally wrapping the content in a centering column. It captures the rendered
 * div so that ScrollToBottom can hand that element to the injected JS engine.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Controls
{
    public class CentralPanel : ComponentBase
    {
        [Inject]
        private IJSEngine MelneviaJsInterop { get; set; } = null!;

        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public bool Scroll { get; set; } = true;
        [Parameter]
        public bool CenterContent { get; set; } = false;
        [Parameter]
        public bool Border { get; set; } = false;

        private string ScrollStyle => Scroll ? "overflow-y-auto" : "overflow-hidden";

        private string BorderStyle => Border ? "border rounded" : "";

        /// <summary>
        /// Filled by the reference capture during rendering. ScrollToBottom should only run after
        /// the first render; before that this holds a default reference.
        /// </summary>
        private ElementReference _referenceToDiv;

        public async Task ScrollToBottom()
        {
            await MelneviaJsInterop.ScrollToEnd(_referenceToDiv);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex-grow-1 bg-black " + BorderStyle + " m-0 " + ScrollStyle);
            builder.AddElementReferenceCapture(2, reference => _referenceToDiv = reference);
            // The content gets sequence 5 in one branch and 6 in the other. This lets the diff
            // treat the two layouts as distinct frames when CenterContent changes.
            if (CenterContent)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "p-0 d-flex flex-column justify-content-center align-items-center h-100");
                builder.AddContent(5, ChildContent);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(6, ChildContent);
            }
            builder.CloseElement();
        }
    }
}
