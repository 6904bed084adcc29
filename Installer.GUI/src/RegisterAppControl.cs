/*
 * A hand-built Blazor render tree shows a card form for registering an app, with a name input, a
 * description textarea, an error alert and submit and cancel buttons. Edits are written straight
 * into Payload.D by change binders. Submit sends Payload.D in a RegisterAppRequest through
 * RunAction under "RequestRegistration". After a successful registration, or on Cancel, it
 * requests the registered-app list with "ShowRegisteredApps" and shows it in the parent frame.
 * _busy and _errorMessage carry Submit's progress and failures into the rendered buttons and
 * alert.
 */
using System;
using System.Threading.Tasks;
using Installer.Client;
using Installer.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Installer.GUI
{
    public class RegisterAppControl : BasePayloadControlFatClient<ShowRegisterAppRequest, AppRegistryApp>
    {
        /// <summary>
        /// Set to true for the whole of Submit and rendered into the disabled attribute of both
        /// footer buttons.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// An empty string means no alert is rendered. Submit clears it when it starts and fills it
        /// from a failed response or an exception.
        /// </summary>
        private string _errorMessage = string.Empty;

        /// <summary>
        /// Sequence numbers are fixed literals tied to source positions so the renderer can match
        /// frames between renders. A new element needs its own unused number rather than a
        /// renumbering of the existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container mt-4 mb-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header");
            builder.OpenElement(6, "h5");
            builder.AddAttribute(7, "class", "mb-0");
            builder.OpenComponent<OIcon>(8);
            builder.AddComponentParameter(9, "Name", "tag");
            builder.AddComponentParameter(10, "Size", "1em");
            builder.AddComponentParameter(11, "Class", "me-2");
            builder.CloseComponent();
            builder.AddMarkupContent(12, " ");
            builder.AddContent(13, Application.Translator.Format("Installer.Client.AppRegistryApp.RegisterApp"));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "card-body");
            // With no Payload or no D, the body stays empty, including any error alert, while the
            // footer buttons still render. Submit's null check then makes the submit button do
            // nothing.
            if (Payload?.D != null)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "mb-3");
                builder.OpenElement(18, "label");
                builder.AddAttribute(19, "class", "form-label fw-semibold");
                builder.AddContent(20, Application.Translator.Format("Installer.Client.AppRegistryApp.RegisterApp.AppName"));
                builder.CloseElement();
                builder.OpenElement(21, "input");
                builder.AddAttribute(22, "class", "form-control");
                builder.AddAttribute(23, "placeholder", "My Awesome App");
                builder.AddAttribute(24, "value", BindConverter.FormatValue(Payload.D.AppName));
                // The binder writes the browser's string back into Payload.D.AppName on the change
                // event, not on each keystroke. SetUpdatesAttributeName marks "value" as the
                // attribute that the browser updates.
                builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => Payload.D.AppName = value, Payload.D.AppName));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "mb-3");
                builder.OpenElement(28, "label");
                builder.AddAttribute(29, "class", "form-label fw-semibold");
                builder.AddContent(30, Application.Translator.Format("Installer.Client.AppRegistryApp.RegisterApp.Description"));
                builder.CloseElement();
                builder.OpenElement(31, "textarea");
                builder.AddAttribute(32, "class", "form-control");
                builder.AddAttribute(33, "rows", "3");
                builder.AddAttribute(34, "placeholder", "What does this app do?");
                builder.AddAttribute(35, "value", BindConverter.FormatValue(Payload.D.Description));
                builder.AddAttribute(36, "onchange", EventCallback.Factory.CreateBinder(this, value => Payload.D.Description = value, Payload.D.Description));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                if (!string.IsNullOrEmpty(_errorMessage))
                {
                    builder.OpenElement(37, "div");
                    builder.AddAttribute(38, "class", "alert alert-danger py-2");
                    builder.AddContent(39, _errorMessage);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "card-footer d-flex gap-2");
            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "class", "btn btn-primary");
            builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            // A false value leaves the disabled attribute out of the rendered button.
            builder.AddAttribute(45, "disabled", _busy);
            builder.OpenComponent<OIcon>(46);
            builder.AddComponentParameter(47, "Name", "share");
            builder.AddComponentParameter(48, "Size", "1em");
            builder.AddComponentParameter(49, "Class", "me-1");
            builder.CloseComponent();
            builder.AddMarkupContent(50, " ");
            builder.AddContent(51, Application.Translator.Format("Installer.Client.AppRegistryApp.RegisterApp.Submit"));
            builder.CloseElement();
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", "btn btn-outline-secondary");
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(55, "disabled", _busy);
            builder.AddContent(56, Application.Translator.Format("Installer.Client.AppRegistryApp.RegisterApp.Cancel"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task Submit()
        {
            // A missing or whitespace-only name returns silently, leaving _busy and _errorMessage
            // unchanged.
            if (string.IsNullOrWhiteSpace(Payload?.D?.AppName))
            {
                return;
            }

            _busy = true;
            // The old error is cleared so that a retry does not keep showing text from the last
            // failure.
            _errorMessage = string.Empty;

            try
            {
                var response = await RunAction<RegisterAppResponse>("RequestRegistration", new RegisterAppRequest(Payload.D));
                if (response.IsError())
                {
                    // If Message is null and Code is "X", the alert shows "X". If both are null,
                    // it shows "Error". The early return keeps the form and its values in place,
                    // and finally still resets _busy.
                    _errorMessage = response.Message ?? response.Code ?? "Error";
                    return;
                }

                // ParentFrame is read before the list request is awaited, so Show targets the
                // frame that was current at that point.
                var frame = ParentFrame;
                // The list action is sent with a null payload, and its result goes to the frame
                // unchanged.
                var listResponse = await RunAction<ShowRegisteredAppsRequest>("ShowRegisteredApps", null);
                await frame.Show(listResponse);
            }
            catch (Exception ex)
            {
                // A failure in either action or in Show ends up here, so the form stays visible
                // with the exception text.
                _errorMessage = ex.Message;
            }
            finally
            {
                // This runs on the early return after an error response as well, which re-enables
                // both buttons.
                _busy = false;
            }
        }

        /// <summary>
        /// Nothing is sent here. Edits that have already been written into Payload.D are not
        /// submitted, and the same list view that follows a successful Submit replaces the form.
        /// </summary>
        private async Task Cancel()
        {
            var frame = ParentFrame;
            var listResponse = await RunAction<ShowRegisteredAppsRequest>("ShowRegisteredApps", null);
            await frame.Show(listResponse);
        }
    }
}
