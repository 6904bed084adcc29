/*
 * Renders a SessionPayload inside a centered FramedLine: a read-only input showing the session's
 * MelneviaUserId with a help caption, followed by a FunctionsButtonControl that receives the
 * component's Data. The input uses Blazor two-way binding wiring, so both its value and its change
 * handler target Payload.Session.MelneviaUserId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Globalization;

namespace Melnevia.Chat.Client.Components.Apps.Session
{
    public class SesssionPayloadControl : Client.Base.Abstractions.BasePayloadControlFatClient<SessionPayload, App>
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Client.Controls.FramedLine>(0);
            __builder.AddComponentParameter(1, "Centered", true);
            // The child content is a lambda, so Payload is read each time the fragment renders,
            // not when this outer tree is built.
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenElement(3, "div");
                __builder2.AddAttribute(4, "class", "m-4");
                __builder2.AddMarkupContent(5, "<label>Melnevia Id</label>\r\n        ");
                __builder2.OpenElement(6, "input");
                __builder2.AddAttribute(7, "class", "form-control disabled");
                __builder2.AddAttribute(8, "readonly");
                // FormatValue with a null culture formats using the current culture. The paired
                // onchange binder and SetUpdatesAttributeName let the renderer treat value as
                // updated by that event when it diffs.
                __builder2.AddAttribute(9, "value", BindConverter.FormatValue(Payload.Session.MelneviaUserId, (CultureInfo)null));
                __builder2.AddAttribute<ChangeEventArgs>(10, "onchange", EventCallback.Factory.CreateBinder(this, value => Payload.Session.MelneviaUserId = value, Payload.Session.MelneviaUserId, (CultureInfo)null));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(11, "\r\n        ");
                __builder2.AddMarkupContent(12, "<small class=\"form-text text-muted\">Melnevia platform user uniq identifier used to identify user.</small>");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(13, "\r\n    ");
                __builder2.OpenComponent<Client.Controls.FunctionsButtonControl>(14);
                __builder2.AddComponentParameter(15, "Data", Data);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
