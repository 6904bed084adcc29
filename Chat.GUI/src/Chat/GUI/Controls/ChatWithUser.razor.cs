/*
 * Opens a chat between the current user and the user named by the User parameter. On
 * initialization it runs "GetConversation" with both ids and keeps the returned conversation. It
 * then renders ConversationControl with that conversation's id, and that control loads the
 * conversation again by id. A centered spinner shows until the first call returns. Incoming
 * payloads are passed on to the captured ConversationControl.
 */
using Chat.Client;
using Chat.GUI.JS;
using Chat.Model;
using Chat.Model.Messages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Chat.GUI.Controls;

public class ChatWithUser : ComponentBase, IChatWithUser
{
    [Parameter]
    public IApplicationWithContext<ChatApp, IFatClientContext> Control { get; set; } = null;

    [Parameter]
    public IFatClientContext Ctx { get; set; } = null;

    [Parameter]
    public ChatApp App { get; set; } = null;

    [Parameter]
    public string User { get; set; } = string.Empty;

    ConversationControl ConversationControlInstance { get; set; } = null;

    Conversation Conversation { get; set; } = null;

    /// <summary>
    /// Throws NullReferenceException until ConversationControl has rendered and its reference has
    /// been captured.
    /// </summary>
    public string ConversationId => ConversationControlInstance.ConversationId;


    [Inject]
    private IDialogService DialogService { get; set; } = null;


    protected override async Task OnInitializedAsync()
    {
        var getOrCreateChat = await Control.RunAction<ConversationWithCryptResponse>(DialogService, "GetConversation",
            new OpenConversationRequest{ Users = new List<string> { Ctx.User.Id, User } });
        // Only the conversation data is kept, so the response's key material is not reused.
        // ConversationControl reloads the conversation by id.
        Conversation = getOrCreateChat.ConversationData;
    }


    public async Task Handle(IncomingChatPayloadRequest data)
    {
        // Throws if called before the child reference is captured, for example while the spinner
        // is still showing.
        await ConversationControlInstance.Handle(data);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Conversation != null)
        {
            __builder.OpenComponent<ConversationControl>(0);
            __builder.AddComponentParameter(1, "Ctx", Ctx);
            __builder.AddComponentParameter(2, "App", App);
            __builder.AddComponentParameter(3, "ChatId", Conversation.Id);
            // The same Control is handed down, so nested actions run through the top-level
            // control.
            __builder.AddComponentParameter(4, "Control", Control);
            __builder.AddComponentReferenceCapture(5, value => ConversationControlInstance = (ConversationControl)value);
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<Center>(6);
            __builder.AddAttribute(7, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<ProgressSpinner>(8);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
