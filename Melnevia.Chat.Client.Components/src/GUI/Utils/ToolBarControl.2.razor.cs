/*
 * Renders the bottom toolbar: three icon buttons that go to /chat, /home and /contacts, followed
 * by a ConnectionButton and a DebugButton with no parameters. Each navigation passes true for
 * forceLoad, so the browser loads the new address as a full page. It does not switch routes in
 * place, so all component state in the page is lost.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.GUI.Buttons;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Contacts.Client;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class ToolBarControl : ComponentBase
    {
        [Inject]
        private IAutoStart MelneviaClientAutoStart { get; set; } = null!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex mt-1 align-content-center justify-content-center mb-0 ");
            // The ids toolbarControl, chatButton, homeButton and contactsButton give these
            // elements stable handles for lookup by id.
            builder.AddAttribute(2, "id", "toolbarControl");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "w-100 d-flex justify-content-evenly p-1  bg-dark rounded-top-4");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "id", "chatButton");
            builder.AddAttribute(7, "class", "btn btn-sm btn-outline-light");
            // Each onclick is built with this component as the receiver, so the component would
            // re-render after the handler; with forceLoad the page is replaced anyway.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Chat));
            builder.OpenComponent<OIcon>(9);
            builder.AddComponentParameter(10, "Name", "chat");
            builder.AddComponentParameter(11, "Size", "2em");
            builder.CloseComponent();
            builder.CloseElement();
            // The whitespace markup has no layout effect inside the flex row, where
            // justify-content-evenly spaces the buttons.
            builder.AddMarkupContent(12, "\r\n        ");
            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "id", "homeButton");
            builder.AddAttribute(15, "class", "btn btn-sm btn-outline-primary");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Home));
            builder.OpenComponent<OIcon>(17);
            builder.AddComponentParameter(18, "Name", "home");
            builder.AddComponentParameter(19, "Size", "2em");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n        ");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "id", "contactsButton");
            builder.AddAttribute(23, "class", "btn btn-sm btn-outline-warning");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Contacts));
            builder.OpenComponent<OIcon>(25);
            builder.AddComponentParameter(26, "Name", "people");
            builder.AddComponentParameter(27, "Size", "2em");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n\r\n        ");
            // ConnectionButton and DebugButton get no parameters and run on their own defaults.
            builder.OpenComponent<ConnectionButton>(29);
            builder.CloseComponent();
            builder.AddMarkupContent(30, "\r\n\r\n        ");
            builder.OpenComponent<DebugButton>(31);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void Contacts()
        {
            // The true argument is forceLoad, so /contacts is requested as a fresh page load.
            NavigationManager.NavigateTo("/contacts", true);
        }

        private void Chat()
        {
            NavigationManager.NavigateTo("/chat", true);
        }

        private void Home()
        {
            NavigationManager.NavigateTo("/home", true);
        }
    }
}
