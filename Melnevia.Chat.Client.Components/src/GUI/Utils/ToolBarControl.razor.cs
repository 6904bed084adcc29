/*
 * Renders a dark rounded toolbar strip with three navigation buttons followed by the connection,
 * debug and JavaScript button components. Each navigation button calls a private handler that
 * navigates to a fixed path with forceLoad set, so clicking reloads the whole page rather than
 * switching routes in place. The three nested button components are created without parameters.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Client.Components.GUI.Buttons;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;
using System;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    /// <summary>
    /// Toolbar with chat, home and contacts buttons, followed by the connection, debug and JS
    /// buttons.
    /// The button ids chatButton, homeButton and contactsButton are fixed element ids.
    /// </summary>
    public class ToolBarControl : ComponentBase
    {

        [Inject]
        private IAutoStart MelneviaClientAutoStart { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The outer div centres the strip; the inner div spaces the buttons evenly.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex mt-1 align-content-center justify-content-center mb-0 ");
            __builder.AddAttribute(2, "id", "toolbarControl");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "w-100 d-flex justify-content-evenly p-1  bg-dark rounded-top-4");

            __builder.OpenElement(5, "button");
            __builder.AddAttribute(6, "id", "chatButton");
            __builder.AddAttribute(7, "class", "btn btn-sm btn-outline-light");
            // Chat, Home and Contacts are wrapped as EventCallbacks bound to this component, so
            // the component is re-rendered after each click.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(8, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(Chat)));
            __builder.OpenComponent<OIcon>(9);
            __builder.AddComponentParameter(10, "Name", (object)"chat");
            __builder.AddComponentParameter(11, "Size", (object)"2em");
            __builder.CloseComponent();
            __builder.CloseElement();
            // These markup strings only add whitespace between the buttons in the HTML.
            __builder.AddMarkupContent(12, "\r\n        ");

            __builder.OpenElement(13, "button");
            __builder.AddAttribute(14, "id", "homeButton");
            __builder.AddAttribute(15, "class", "btn btn-sm btn-outline-primary");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(16, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(Home)));
            __builder.OpenComponent<OIcon>(17);
            __builder.AddComponentParameter(18, "Name", (object)"home");
            __builder.AddComponentParameter(19, "Size", (object)"2em");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(20, "\r\n        ");

            __builder.OpenElement(21, "button");
            __builder.AddAttribute(22, "id", "contactsButton");
            __builder.AddAttribute(23, "class", "btn btn-sm btn-outline-warning");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(24, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(Contacts)));
            __builder.OpenComponent<OIcon>(25);
            __builder.AddComponentParameter(26, "Name", (object)"people");
            __builder.AddComponentParameter(27, "Size", (object)"2em");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(28, "\r\n\r\n        ");

            __builder.OpenComponent<ConnectionButton>(29);
            __builder.CloseComponent();
            __builder.AddMarkupContent(30, "\r\n\r\n        ");

            __builder.OpenComponent<DebugButton>(31);
            __builder.CloseComponent();

            // JavaScriptButtonControl follows DebugButton with no whitespace between them.
            __builder.OpenComponent<JavaScriptButtonControl>(32);
            __builder.CloseComponent();

            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// Navigates to /contacts with forceLoad true; Chat and Home below do the same for /chat
        /// and /home.
        /// </summary>
        private void Contacts()
        {
            // The interpolated strings hold no placeholders, so each path is fixed.
            NavigationManager.NavigateTo($"/contacts", true);
        }

        private void Chat()
        {
            NavigationManager.NavigateTo($"/chat", true);
        }

        private void Home()
        {
            NavigationManager.NavigateTo($"/home", true);
        }
    }
}
