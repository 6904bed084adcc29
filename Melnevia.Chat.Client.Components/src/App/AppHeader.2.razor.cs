/*
 * Renders a Bootstrap navbar for Target, or nothing when Target is null. The navbar holds a
 * clickable icon and name that open the application through the dialog service, and a collapse
 * toggler. It also holds a collapsible list with the chat context, the AppFunction launcher unless
 * HasMain is set, and a connection button on web-server instances. Launcher results are forwarded
 * to Parent.Show, so Parent must be set whenever the launcher can render. Opening the application
 * and receiving a new result both end by collapsing the navbar through JavaScript. That script
 * finds the element by the same navbarSupportedContent id that the toggler targets.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.GUI.Buttons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System;

namespace Melnevia.Chat.Client.Components.App
{
    /// <summary>
    /// Header component that gives navigation context and entry points into an application.
    /// Shows the chat context for the current chat, exposes available app functions, and
    /// collapses the mobile navbar when an action completes.
    /// </summary>
    public class AppHeader : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Target == null)
            {
                return;
            }

            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "navbar bg-body text-body navbar-expand-lg rounded-bottom-4 ");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container-fluid");

            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "navbar-brand me-0");
            builder.AddAttribute(6, "style", "cursor: pointer;");
            // The icon and the name both use NavigateToApp, so clicking either one opens the
            // application.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToApp));
            builder.OpenElement(8, "svg");
            builder.AddAttribute(9, "xmlns", "http://www.w3.org/2000/svg");
            builder.AddAttribute(10, "width", "32");
            builder.AddAttribute(11, "height", "32");
            // A 0 0 8 8 viewBox drawn at 32 pixels scales every unit by 4, so the icon markup must
            // use an 8-unit coordinate space.
            builder.AddAttribute(12, "viewBox", "0 0 8 8");
            builder.AddAttribute(13, "class", "border border-1 border-secondary m-1 p-1 ");
            builder.AddContent(14, IconSVG(Target));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "navbar-text me-1");
            builder.AddAttribute(18, "style", "cursor: pointer;");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToApp));
            builder.AddContent(20, Target.T[Target.Name]);
            builder.CloseElement();

            // The toggler's data-bs-target, the collapse div's id below and the lookup in
            // CollapseNavbar must all name the same element id.
            builder.AddMarkupContent(22, "<button class=\"navbar-toggler\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#navbarSupportedContent\" aria-controls=\"navbarSupportedContent\" aria-expanded=\"false\"><span class=\"navbar-toggler-icon\" style=\"font-size: 0.8em;\"></span></button>");

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "collapse navbar-collapse");
            builder.AddAttribute(25, "id", "navbarSupportedContent");
            builder.OpenElement(26, "ul");
            builder.AddAttribute(27, "class", "navbar-nav me-auto mb-2 mb-lg-0");
            // ChatContextControl emits its own li element, so it sits directly in this ul next to
            // the launcher's nav items.
            builder.OpenComponent<ChatContextControl>(28);
            builder.AddComponentParameter(29, "ChatId", ChatId);
            builder.CloseComponent();
            if (!HasMain)
            {
                builder.OpenComponent<AppFunction>(30);
                builder.AddComponentParameter(31, "Target", Target);
                // The payload is shown in the parent frame first, and the navbar collapses only
                // after Show has finished.
                builder.AddComponentParameter(32, "NewResult", EventCallback.Factory.Create<IPayload>(this, async payload =>
                {
                    await Parent.Show(payload);
                    CollapseNavbar();
                }));
                builder.AddComponentReferenceCapture(33, value => AppFunction = (AppFunction)value);
                builder.CloseComponent();
            }
            builder.CloseElement();

            if (InstanceInfo.IsWebServer)
            {
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "ms-auto");
                builder.OpenComponent<ConnectionButton>(36);
                builder.AddComponentParameter(37, "VisiblieIfSignedIn", true);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // These three calls close the collapse div, the container-fluid div and the nav, in
            // that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        [Parameter]
        public IInterlocutor Target { get; set; }

        [Parameter]
        public bool HasMain { get; set; }

        [Parameter]
        public string ChatId { get; set; }

        /// <summary>
        /// A null interlocutor or a null IconSVG yields empty markup; the SVG string is inserted as
        /// raw markup and is not escaped.
        /// </summary>
        private MarkupString IconSVG(IInterlocutor interlocutor)
        {
            return new MarkupString(interlocutor?.IconSVG ?? "");
        }

        private void NavigateToApp()
        {
            // Without an Id nothing happens and the navbar stays open; otherwise the application
            // is opened with a null second argument and the current ChatId.
            if (Target?.Id != null)
            {
                DialogService.OpenApplication(Target.Id, null, ChatId);
                CollapseNavbar();
            }
        }

        /// <summary>
        /// Declared async void so click and result handlers can call it without awaiting. Any
        /// failure of the JS interop call is caught and discarded, so nothing escapes the void
        /// method.
        /// </summary>
        private async void CollapseNavbar()
        {
            try
            {
                // The script reuses an existing Bootstrap Collapse instance or creates one with
                // toggle set to false, because a default instance toggles on creation and would
                // flip the menu instead of only hiding it. A missing element makes the script do
                // nothing.
                await JSRuntime.InvokeVoidAsync("eval", @"
                var navbarElement = document.getElementById('navbarSupportedContent');
                if (navbarElement) {
                    var bsCollapse = bootstrap.Collapse.getInstance(navbarElement);
                    if (!bsCollapse) {
                        bsCollapse = new bootstrap.Collapse(navbarElement, { toggle: false });
                    }
                    bsCollapse.hide();
                }
            ");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The frame that launcher results are shown in; it is dereferenced only when a new result
        /// arrives.
        /// </summary>
        [Parameter]
        public IFrame Parent { get; set; } = null;

        private AppFunction AppFunction { get; set; } = null;

        [Inject]
        public IJSRuntime JSRuntime { get; set; } = null;

        [Inject]
        private IInstanceInfo InstanceInfo { get; set; } = null;

        [Inject]
        private IDialogService DialogService { get; set; } = null;
    }
}
