/*
 * Renders a centered, framed form for a CreateContactResponse: a translated heading, a
 * display-name input bound to Payload.D.DisplayName, a help text, and a functions button that
 * receives the control's Data. Rendering dereferences Payload and its D with the null-forgiving
 * operator, so both must be set before this control renders. Edits change the payload object
 * directly, so the button that follows works on the same instance with the new name.
 */
using Contacts.Client.Payloads;

using Microsoft.AspNetCore.Components;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;


namespace Contacts.GUI.UserControls;

public partial class CreateContactResponseUserControl : BasePayloadControlFatClient<CreateContactResponse, Client.ContactsApp>
{
    [Inject]
    private ITranslator<Client.T> Translator { get; set; } = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<FramedLine>(0);
        __builder.AddComponentParameter(1, "Centered", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddComponentParameter(2, "Classes", "p-3");
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.OpenElement(4, "h1");
            __builder2.AddContent(5, Translator["Contacts.Client.ContactsApp.CreateNewContact"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(6, "\r\n    ");
            __builder2.OpenElement(7, "label");
            __builder2.AddAttribute(8, "class", "form-label");
            __builder2.AddContent(9, Translator["DisplayName"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(10, "\r\n    ");
            __builder2.OpenElement(11, "input");
            __builder2.AddAttribute(12, "class", "form-control");
            // Points screen readers at the help block whose id is set further down, so the two id
            // strings must stay identical.
            __builder2.AddAttribute(13, "aria-labelledby", "displayNameHelpBlock");
            __builder2.AddAttribute(14, "value", global::Microsoft.AspNetCore.Components.BindConverter.FormatValue(
                Payload!.D!.DisplayName, null));
            // Bound to onchange, so DisplayName is written when the input commits its value, such
            // as on losing focus, not on every keystroke.
            __builder2.AddAttribute(15, "onchange", global::Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(
                this, __value => Payload!.D!.DisplayName = __value, Payload!.D!.DisplayName, null));
            __builder2.SetUpdatesAttributeName("value");
            __builder2.CloseElement();
            __builder2.AddMarkupContent(16, "\r\n\r\n    ");
            __builder2.OpenElement(17, "div");
            __builder2.AddAttribute(18, "id", "displayNameHelpBlock");
            __builder2.AddAttribute(19, "class", "form-text mb-4");
            __builder2.AddContent(20, Translator["labelDisplayName"]);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(21, "\r\n    \r\n    ");
            __builder2.OpenComponent<FunctionsButtonControl>(22);
            // Passes the control's own Data, so the buttons act on the same payload whose
            // DisplayName the input edits.
            __builder2.AddComponentParameter(23, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Melnevia.Chat.Abstraction.IPayload>(Data));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
