/*
 * Shows one conversation. When ChatId is set it loads the conversation with the "LoadConversation"
 * action during initialization. It then lays out a full-height column: a scrolling "chatContainer"
 * holding ChatHistory, with a TextBox below it that receives the conversation id and the loaded
 * PublicKeys. A spinner shows until Data carries a conversation id, for example when loading
 * returns null. Handle and ConversationId are delegated to the captured ChatHistory.
 */
using Chat.Client;
using Chat.GUI.JS;
using Chat.Model.Messages;
using Contacts.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Chat.GUI.Controls;

public class ConversationControl : ComponentBase, IChatWithUser
{
    ChatHistory ChatHistoryInstance { get; set; } = null;



    [Parameter]
    public IApplicationWithContext<ChatApp, IFatClientContext> Control { get; set; } = null;

    [Parameter]
    public IFatClientContext Ctx { get; set; } = null;

    [Parameter]
    public ChatApp App { get; set; } = null;

    /// <summary>
    /// Overwritten during initialization whenever ChatId is non-null. Otherwise the parent must
    /// supply it.
    /// </summary>
    [Parameter]
    public ConversationWithCryptResponse Data { get; set; } = null;

    [Parameter]
    public string ChatId { get; set; } = null;

    [Inject]
    private IDialogService DialogService { get; set; } = null;

    public string ConversationId
    {
      // Throws until ChatHistory has rendered and been captured.
      get { return ChatHistoryInstance.ConversationId; }
    }

    protected override async Task OnInitializedAsync()
    {
        if (ChatId != null)
        {
            var result = await Control.RunAction<LoadConversationResponse>(DialogService, "LoadConversation", new LoadConversationRequest { Id = ChatId });
            // A null result leaves Data null, and the spinner stays.
            Data = result?.D;
        }
    }

    public async Task Handle(IncomingChatPayloadRequest data)
    {
        await ChatHistoryInstance.Handle(data);
    }


    public async Task OnAddPersonClick(MouseEventArgs args)
    {
        await AddMelneviaUserToTheChat();
    }

    public async Task AddMelneviaUserToTheChat()
    {

        // Sends an empty contact request through the "NewPayload" action; nothing is read from its
        // result.
        await Control.RunAction(DialogService, "NewPayload", new RequestGetMelneviaContact() { });
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Data?.ConversationData?.Id != null)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex flex-column h-100");
            __builder.AddAttribute(2, "style");
            __builder.OpenElement(3, "div");
            // ChatHistory scrolls this element by id, so the two ids must match.
            __builder.AddAttribute(4, "id", "chatContainer");
            __builder.AddAttribute(5, "class", "flex-grow-1 overflow-y-auto p-1");
            __builder.OpenComponent<ChatHistory>(6);
            __builder.AddComponentParameter(7, "Ctx", Ctx);
            __builder.AddComponentParameter(8, "Data", Data);
            __builder.AddComponentParameter(9, "App", App);
            __builder.AddComponentParameter(10, "Control", Control);
            __builder.AddComponentReferenceCapture(11, value => ChatHistoryInstance = (ChatHistory)value);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(12, "\r\n\r\n        ");
            __builder.OpenComponent<TextBox>(13);
            __builder.AddComponentParameter(14, "Ctx", Ctx);
            __builder.AddComponentParameter(15, "ConversationId", Data.ConversationData.Id);
            __builder.AddComponentParameter(16, "App", App);
            __builder.AddComponentParameter(17, "Control", Control);
            // The keys come from the same loaded response as the history, so the text box and
            // history always refer to one conversation.
            __builder.AddComponentParameter(18, "ConsumerKeys", Data.PublicKeys);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenComponent<Center>(19);
            __builder.AddAttribute(20, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<ProgressSpinner>(21);
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }
}
