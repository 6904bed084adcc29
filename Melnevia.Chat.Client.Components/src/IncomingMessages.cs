/*
 * Subscribes to the client transport's incoming-message event and keeps a growing list of received
 * payloads, each rendered as a small icon button. Clicking a button renders that payload through
 * DynamicUserControl in a second framed line. Each payload is matched to the first action
 * registered for its runtime type, and that action's application supplies the translated label and
 * the icon. Payloads with no matching action get an empty label and a default grid icon. The
 * subscription made in OnInitialized is removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components;

public class IncomingMessages : ComponentBase, IDisposable
{
    [Parameter] public string ChatId { get; set; } = null;
    /// <summary>
    /// The payload currently on display. It stays null until a button is clicked, which keeps the
    /// second frame out of the render.
    /// </summary>
    IPayload Data { get; set; } = null;
    /// <summary>
    /// Each entry holds the translated action name, raw SVG markup, the payload, and the matched
    /// action or null. Entries are only appended.
    /// </summary>
    List<(string, string, IPayload, AppsDescription.ApplicationActionDescription)> _messages = new();

    [Inject] IApplicationManager ApplicationManager { get; set; } = null!;
    [Inject] IClientTransport Transport { get; set; } = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<FramedLine>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenElement(2, "div");
            __builder2.AddAttribute(3, "class", "btn-group");
            foreach ((string text, string icon, IPayload, AppsDescription.ApplicationActionDescription) action in _messages)
            {
                __builder2.OpenElement(4, "button");
                __builder2.AddAttribute(5, "class", "btn btn-sm btn-outline-light");
                __builder2.AddAttribute(6, "aria-label", action.text);
                // The foreach variable is fresh on each pass, so each button's lambda captures its
                // own payload.
                __builder2.AddAttribute<MouseEventArgs>(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Show(action.Item3)));
                __builder2.OpenElement(8, "svg");
                __builder2.AddAttribute(9, "xmlns", "http://www.w3.org/2000/svg");
                __builder2.AddAttribute(10, "width", "8");
                __builder2.AddAttribute(11, "height", "8");
                __builder2.AddAttribute(12, "viewBox", "0 0 8 8");
                __builder2.AddAttribute(13, "class", "m-0 p-0");
                __builder2.AddAttribute(14, "style", "color: currentColor; fill: currentColor;");
                // The icon string is inserted unescaped inside this outer svg element.
                __builder2.AddContent(15, IconSvg(action.icon));
                __builder2.CloseElement();
                __builder2.CloseElement();
            }
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        // Only one payload is shown at a time; clicking another button replaces it.
        if (Data != null)
        {
            __builder.OpenComponent<FramedLine>(16);
            __builder.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<DynamicUserControl>(18);
                __builder2.AddComponentParameter(19, "Data", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Data));
                __builder2.AddComponentParameter(20, "ChatId", ChatId);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }    
    }

    protected override void OnInitialized()
    {
        // Must be paired with the removal in Dispose, otherwise the transport keeps calling a
        // discarded component.
        Transport.IncomingMessage += OnIncomingMessage;
    }

    public void Dispose()
    {
        Transport.IncomingMessage -= OnIncomingMessage;
    }

    private async Task OnIncomingMessage(IPayload arg)
    {
        // The event may fire outside the renderer's context, so the list update and re-render go
        // through InvokeAsync.
        await InvokeAsync(() =>
        {
            PrepareNiceMessage(arg);
            StateHasChanged();
        });
    }

    private void PrepareNiceMessage(IPayload arg)
    {
        // When several actions are registered for the type, only the first is used; with none,
        // application is null and the defaults below remain.
        AppsDescription.ApplicationActionDescription application =  ApplicationManager.GetActionsForType(arg.GetType()).FirstOrDefault();
        string icon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"8\" height=\"8\" viewBox=\"0 0 8 8\"\r\n style=\"color: currentColor; fill: currentColor;\"\r\n>\r\n  <path d=\"M0 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm-6 2v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm-6 2v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm-6 2v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1zm2 0v1h1v-1h-1z\"\r\n  />\r\n</svg>";
        string nameAction = "";
        if ( application != null)
        {
            var application2 = ApplicationManager.GetApplication(application.ApplicationId);
            // The action's Name is the key into its application's translator.
            nameAction = application2.Translator[application.Name];
            icon = ApplicationManager.GetApplication(application.ApplicationId).SVGIcon;
        }
        _messages.Add((nameAction, icon, arg, application));
    }

    MarkupString IconSvg(string icon)
    {
        return (MarkupString)icon;
    }

    /// <summary>
    /// No explicit StateHasChanged is needed, because the callback was created on this component
    /// and Blazor re-renders it after the handler finishes.
    /// </summary>
    private Task Show(IPayload data)
    {
        Data = data;
        return Task.CompletedTask;
    }
}
