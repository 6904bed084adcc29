/*
 * Top-level chat view that picks one of three children from the page's query string. It shows
 * ChatWithUser when talkTo is set, ConversationControl when chatId is set, and ListOfChats
 * otherwise. References to the first two are captured so Handle can forward incoming payloads and
 * ConversationId can report the open conversation. The query is parsed once, in
 * OnInitializedAsync, so a URL change that does not reinitialize the component does not switch the
 * child.
 */
using Chat.GUI.Controls;
using Chat.Model.Messages;
using Chat.Model.View;
using Chat.Model;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Chat.GUI;

public class ChatMainResponseUserControl : ChatMainReposneUserControlBase
{
    /// <summary>
    /// Both are "" before the query is parsed or when the key is absent. BuildRenderTree checks
    /// talkTo first, so "?talkTo=u&amp;chatId=c" opens ChatWithUser.
    /// </summary>
    string ChatTo => _query?["talkTo"] ?? "";
    string ChatId => _query?["chatId"] ?? "";

    /// <summary>
    /// Null in the list view and before either child has rendered and been captured.
    /// </summary>
    public override string ConversationId => ChatWithUserInstance?.ConversationId ?? ConversationControlInstance?.ConversationId ?? null;

    ChatWithUser ChatWithUserInstance { get; set; } = null;

    ConversationControl ConversationControlInstance { get; set; } = null;

    System.Collections.Specialized.NameValueCollection _query;

    protected override Task OnInitializedAsync()
    {
        var uri = new Uri(NavigationManager.Uri);
        // ParseQueryString URL-decodes the values, so "?chatId=a%20b" gives ChatId "a b".
        _query = System.Web.HttpUtility.ParseQueryString(uri.Query);


        return Task.CompletedTask;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
        }
    }

    public ChatMainResponseUserControl Self()
    {
        return this;
    }

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null;

    /// <summary>
    /// Forwards to whichever child was captured, and the list view drops the payload. The
    /// children's tasks are not awaited, so this returns before they finish.
    /// </summary>
    public override Task Handle(IncomingChatPayloadRequest data)
    {
        ChatWithUserInstance?.Handle(data);
        ConversationControlInstance?.Handle(data);
        return Task.CompletedTask;
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (!string.IsNullOrWhiteSpace(ChatTo))
        {
            __builder.OpenComponent<ChatWithUser>(0);
            __builder.AddComponentParameter(1, "User", ChatTo);
            __builder.AddComponentParameter(2, "Ctx", Context);
            __builder.AddComponentParameter(3, "App", Application);
            // Self() passes this control as the child's Control, so the child's RunAction calls go
            // through it.
            __builder.AddComponentParameter(4, "Control", Self());
            // The reference is assigned only after the child renders, so Handle and ConversationId
            // see null until then.
            __builder.AddComponentReferenceCapture(5, value => ChatWithUserInstance = (ChatWithUser)value);
            __builder.CloseComponent();
        }
        else if (!string.IsNullOrWhiteSpace(ChatId))
        {
            __builder.OpenComponent<ConversationControl>(6);
            __builder.AddComponentParameter(7, "Ctx", Context);
            __builder.AddComponentParameter(8, "App", Application);
            __builder.AddComponentParameter(9, "ChatId", ChatId);
            __builder.AddComponentParameter(10, "Control", Self());
            __builder.AddComponentReferenceCapture(11, value => ConversationControlInstance = (ConversationControl)value);
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<ListOfChats>(12);
            __builder.AddComponentParameter(13, "App", Application);
            __builder.AddComponentParameter(14, "Ctx", Context);
            __builder.CloseComponent();
        }
    }
}
