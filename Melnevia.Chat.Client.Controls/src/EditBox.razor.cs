/*
 * Shows a label and value in one of two ways, switching on the Edit flag. When Edit is false, it
 * shows read-only text with a pencil button. When Edit is true, it shows a text input with a check
 * button. Typed text reaches Value and the ValueChanged callback only on the change event, so a
 * parent can bind to Value. Both buttons flip Edit locally, which swaps the markup on the next
 * render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Melnevia.Chat.Client.Controls
{
    public class EditBox : ComponentBase
    {
        [Parameter]
        public bool Edit { get; set; } = false;

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        private async Task OnInput(ChangeEventArgs e)
        {
            
        }
        [Parameter]
        public string Value { get; set; } = string.Empty;

        [Parameter]
        public string Placeholder { get; set; } = string.Empty;

        [Parameter]
        public string Label { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex");
            if (Edit)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "input-group m-0 p-1 col align-self-center");
                // A null or empty label omits the prefix span entirely.
                if (!string.IsNullOrEmpty(Label))
                {
                    builder.OpenElement(4, "span");
                    builder.AddAttribute(5, "class", "input-group-text");
                    builder.AddContent(6, Label);
                    builder.CloseElement();
                }
                builder.OpenElement(7, "input");
                builder.AddAttribute(8, "class", "flex-grow-1 form-control ");
                builder.AddAttribute(9, "placeholder", Placeholder);
                builder.AddAttribute(10, "type", "text");
                builder.AddAttribute(11, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
                // BindConverter formats the value for the DOM. Together with the binder below,
                // this feeds the value in and sends changes out.
                builder.AddAttribute(12, "value", BindConverter.FormatValue(Value));
                // Value is assigned before the callback is awaited, so this component shows the
                // new text even if the parent does not write it back.
                builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, async value => { Value = value; await ValueChanged.InvokeAsync(value); }, Value));
                // Tells the renderer that the browser updates the value attribute, so the diff
                // stays in sync with what the user typed.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.OpenElement(15, "button");
                builder.AddAttribute(16, "class", "btn btn-outline-secondary");
                builder.AddAttribute(17, "type", "button");
                // Only leaves edit mode; committing the text is left to the input's change event.
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit = false));
                builder.OpenComponent<OIcon>(19);
                builder.AddComponentParameter(20, "Name", "check");
                builder.AddComponentParameter(21, "Size", "1em");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // text-truncate keeps a long value on a single line with an ellipsis.
                builder.OpenElement(22, "p");
                builder.AddAttribute(23, "class", "flex-grow-1 m-0 p-0 col align-self-center text-truncate");
                if (!string.IsNullOrEmpty(Label))
                {
                    builder.OpenElement(24, "span");
                    builder.AddAttribute(25, "class", "me-2");
                    builder.AddContent(26, Label);
                    builder.CloseElement();
                }
                builder.AddContent(27, Value);
                builder.CloseElement();
                builder.OpenElement(29, "button");
                builder.AddAttribute(30, "class", "btn align-self-center");
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit = true));
                builder.OpenComponent<OIcon>(32);
                builder.AddComponentParameter(33, "Name", "pencil");
                builder.AddComponentParameter(34, "Size", "1em");
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
