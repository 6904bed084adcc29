/*
 * Renders the outcome of a key import as a card with a translated header. If a payload is present,
 * the card shows either a success alert with the message, an optional public key and a return
 * button, or a failure alert with the message and buttons to retry or return. Each button runs a
 * named app action through RunAction and passes the resulting payload to ParentFrame.Show. All
 * visible text apart from Payload.Message and Payload.PublicKey goes through
 * Application.Translator with fixed keys.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.Apps.Settings
{
    public class ImportKeyResponseControl:Client.Base.Abstractions.BasePayloadControlThinClient<ImportKeyResponse,SettingsApp>
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // The nesting is container > card > (card-header, card-body). Any element added here
            // must keep its open and close calls paired inside this structure.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "container mt-4 mb-4");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "card");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "card-header bg-primary text-white");
            __builder.OpenElement(6, "h4");
            // OIcon takes the icon by Name and its size by Size, and every icon in both branches
            // follows the same pattern.
            __builder.OpenComponent<Controls.OIcon>(7);
            __builder.AddComponentParameter(8, "Name", "key");
            __builder.AddComponentParameter(9, "Size", "1em");
            __builder.CloseComponent();
            __builder.AddContent(10, " ");
            __builder.AddContent(11, Application.Translator.Format("keyImportResult"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(12, "\r\n        ");
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "card-body");

            // When Payload is null, only the header and an empty card body render, and no buttons
            // appear.
            if (Payload != null)
            {
                // The success branch uses sequence numbers 15 to 46 and the failure branch uses 47
                // to 77, so each number stays unique across both branches, as Blazor's diff
                // requires. New markup needs fresh numbers.
                if (Payload.Success)
                {
                    __builder.OpenElement(15, "div");
                    __builder.AddAttribute(16, "class", "alert alert-success");
                    __builder.AddAttribute(17, "role", "alert");
                    __builder.OpenElement(18, "h5");
                    __builder.OpenComponent<Controls.OIcon>(19);
                    __builder.AddComponentParameter(20, "Name", "check_circle");
                    __builder.AddComponentParameter(21, "Size", "1em");
                    __builder.CloseComponent();
                    __builder.AddContent(22, " ");
                    __builder.AddContent(23, Application.Translator.Format("success"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(24, "\r\n                        ");
                    __builder.OpenElement(25, "p");
                    // Message is added as text content, so any markup inside it is escaped rather
                    // than rendered.
                    __builder.AddContent(26, Payload.Message);
                    __builder.CloseElement();
                    __builder.CloseElement();

                    // The key block is skipped when PublicKey is null or empty, which leaves only
                    // the alert and the return button.
                    if (!string.IsNullOrEmpty(Payload.PublicKey))
                    {
                        __builder.OpenElement(27, "div");
                        __builder.AddAttribute(28, "class", "mt-3");
                        __builder.OpenElement(29, "h6");
                        __builder.AddContent(30, Application.Translator.Format("importedPublicKey"));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(31, "\r\n                            ");
                        __builder.OpenElement(32, "div");
                        __builder.AddAttribute(33, "class", "bg-light p-3 rounded font-monospace small");
                        __builder.OpenElement(34, "pre");
                        __builder.AddAttribute(35, "class", "mb-0");
                        // Inside pre, the key's line breaks and spacing are kept as given.
                        __builder.AddContent(36, Payload.PublicKey);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }

                    __builder.OpenElement(37, "div");
                    __builder.AddAttribute(38, "class", "mt-4");
                    __builder.OpenElement(39, "button");
                    __builder.AddAttribute(40, "class", "btn btn-primary");

                    // The callback's receiver is this component, and the handler is a
                    // parameterless Func<Task>, so the mouse event arguments are discarded.
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(41, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(ReturnToSettings)));
                    __builder.OpenComponent<Controls.OIcon>(42);
                    __builder.AddComponentParameter(43, "Name", "arrow_left");
                    __builder.AddComponentParameter(44, "Size", "1em");
                    __builder.CloseComponent();
                    __builder.AddContent(45, " ");
                    __builder.AddContent(46, Application.Translator.Format("returnToSettings"));
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    // On failure, the message appears in a danger alert and two buttons are
                    // offered instead of one.
                    __builder.OpenElement(47, "div");
                    __builder.AddAttribute(48, "class", "alert alert-danger");
                    __builder.AddAttribute(49, "role", "alert");
                    __builder.OpenElement(50, "h5");
                    __builder.OpenComponent<Controls.OIcon>(51);
                    __builder.AddComponentParameter(52, "Name", "circle_x");
                    __builder.AddComponentParameter(53, "Size", "1em");
                    __builder.CloseComponent();
                    __builder.AddContent(54, " ");
                    __builder.AddContent(55, Application.Translator.Format("importFailed"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(56, "\r\n                        ");
                    __builder.OpenElement(57, "p");
                    __builder.AddContent(58, Payload.Message);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(59, "div");
                    __builder.AddAttribute(60, "class", "mt-4");
                    __builder.OpenElement(61, "button");
                    __builder.AddAttribute(62, "class", "btn btn-secondary me-2");
                    // The retry button carries me-2, which spaces it from the return button beside
                    // it.
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(63, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(TryAgain)));
                    __builder.OpenComponent<Controls.OIcon>(64);
                    __builder.AddComponentParameter(65, "Name", "reload");
                    __builder.AddComponentParameter(66, "Size", "1em");
                    __builder.CloseComponent();
                    __builder.AddContent(67, " ");
                    __builder.AddContent(68, Application.Translator.Format("tryAgain"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(69, "\r\n                        ");
                    __builder.OpenElement(70, "button");
                    __builder.AddAttribute(71, "class", "btn btn-outline-primary");
                    __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(72, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(ReturnToSettings)));
                    __builder.OpenComponent<Controls.OIcon>(73);
                    __builder.AddComponentParameter(74, "Name", "arrow_left");
                    __builder.AddComponentParameter(75, "Size", "1em");
                    __builder.CloseComponent();
                    __builder.AddContent(76, " ");
                    __builder.AddContent(77, Application.Translator.Format("returnToSettings"));
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            // These three closes match the three elements still open after the header: card-body,
            // card and container. The card-header was already closed right after its h4.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// Awaits the GetSettings action before showing its result, so ParentFrame.Show receives a
        /// completed GetSettingsResponse. The local variable is named settingsRequest but holds
        /// that response.
        /// </summary>
        private async Task ReturnToSettings()
        {
            var settingsRequest = await RunAction<GetSettingsResponse>("GetSettings");
            await ParentFrame.Show(settingsRequest);
        }

        /// <summary>
        /// Runs ShowImportKey, which yields an ImportKeyRequest, and hands it to ParentFrame.Show,
        /// the same show step that ReturnToSettings uses.
        /// </summary>
        private async Task TryAgain()
        {
            var importRequest = await RunAction<ImportKeyRequest>("ShowImportKey");
            await ParentFrame.Show(importRequest);
        }
    }
}
