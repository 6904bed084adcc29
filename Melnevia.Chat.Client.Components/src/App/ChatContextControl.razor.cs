/*
 * Renders a single nav li, or nothing when ChatId is blank or no Conversation is set. The li holds
 * a link to the chat page and one icon button for each entry in ChatApplications. The link text
 * comes from Title, which falls back to a translated new-chat label, and the link target comes
 * from ChatUrl, which carries the escaped chat id. Each button opens its application through the
 * dialog service, passing along the current ChatId.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace Melnevia.Chat.Client.Components.App;

/// <summary>
/// Renders chat context in the app header: title and chat application action buttons.
/// </summary>
public class ChatContextControl : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Both checks guard the title and link below, which need a chat id and a conversation to
        // show.
        if (string.IsNullOrWhiteSpace(ChatId) || Conversation == null)
        {
            return;
        }

        builder.OpenElement(0, "li");
        builder.AddAttribute(1, "class", "nav-item d-flex align-items-center gap-2 py-0");
        builder.AddAttribute(2, "style", "min-width: 0;");

        builder.OpenElement(3, "a");
        builder.AddAttribute(4, "class", "navbar-text text-truncate text-decoration-none");
        builder.AddAttribute(5, "style", "max-width: 12rem; line-height: 2rem;");
        builder.AddAttribute(6, "href", ChatUrl);
        builder.AddAttribute(7, "title", Title);
        builder.AddContent(8, Title);
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "d-flex align-items-center gap-1");
        // Each iteration has its own application variable, so every button's lambda opens its own
        // entry's key.
        foreach (KeyValuePair<string, IApp> application in ChatApplications)
        {
            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "type", "button");
            builder.AddAttribute(14, "class", "btn btn-sm btn-outline-secondary p-1 d-inline-flex align-items-center justify-content-center");
            builder.AddAttribute(15, "style", "width: 2rem; height: 2rem;");
            // The entry's key is the application id passed on to the dialog service.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenApplication(application.Key)));
            // Title and aria-label both carry the translated application name, giving the
            // icon-only button readable text.
            builder.AddAttribute(17, "title", application.Value.Translator[application.Value.Name]);
            builder.AddAttribute(18, "aria-label", application.Value.Translator[application.Value.Name]);
            builder.OpenElement(19, "svg");
            builder.AddAttribute(20, "width", "18");
            builder.AddAttribute(21, "height", "18");
            builder.AddAttribute(22, "viewBox", "0 0 8 8");
            builder.AddAttribute(23, "aria-hidden", "true");
            // A null icon becomes empty markup, which leaves an empty 8-unit SVG inside the
            // button.
            builder.AddContent(24, new MarkupString(application.Value.SVGIcon ?? string.Empty));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    [Parameter]
    public string ChatId { get; set; }

    private global::Chat.Model.Conversation Conversation { get; set; }

    private IApp ChatApplication { get; set; }

    /// <summary>
    /// A null or whitespace conversation title falls back to the translated new-chat text. If
    /// ChatApplication is null or the lookup yields null, the result is an empty string.
    /// </summary>
    private string Title =>
        !string.IsNullOrWhiteSpace(Conversation?.Title)
            ? Conversation.Title
            : ChatApplication?.Translator["Chat.GUI.ListOfChats.NewChat"] ?? string.Empty;

    /// <summary>
    /// The id is percent-encoded, so a ChatId of "a b&amp;c" gives /chat?chatId=a%20b%26c, and a
    /// null ChatId gives /chat?chatId= with nothing after it.
    /// </summary>
    private string ChatUrl => "/chat?chatId=" + Uri.EscapeDataString(ChatId ?? string.Empty);

    private void OpenApplication(string applicationId)
    {
        // The second argument is null, and the current ChatId is passed along with the application
        // id.
        DialogService.OpenApplication(applicationId, null, ChatId);
    }

    private List<KeyValuePair<string, IApp>> ChatApplications { get; set; } = new List<KeyValuePair<string, IApp>>();

    [Inject]
    private ILogger<ChatContextControl> Logger { get; set; } = null;

    [Inject]
    private IDialogService DialogService { get; set; } = null;

    [Inject]
    private IApplicationRunner ApplicationRunner { get; set; } = null;

    [Inject]
    private IApplicationManager ApplicationManager { get; set; } = null;
}
