/*
 * Registers the chat client's actions and routes incoming chat payloads to the open chat view.
 * Each action either forwards its request to the server through the context's client or builds a
 * result locally. The two send helpers follow the same path: open the conversation for a pair of
 * users, encrypt the content with the injected crypt service against that conversation's public
 * keys, then send it as a chat payload. Actions can be dispatched only after OnInit registers
 * them.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Chat.Model;
using Chat.Model.Messages;
using Contacts.Client.Payloads;
using Microsoft.Extensions.DependencyInjection;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;

namespace Chat.Client;

public class ChatApp : BaseFatClientApp
{
    private readonly IWindowAppManager windowAppManager;
    private readonly ICrypt crypt;

    /// <summary>
    /// The transport is exposed through ClientTransport so OnInit can subscribe to incoming
    /// payloads. The window manager and crypt service serve that subscription, AddPerson and the
    /// send helpers.
    /// </summary>
    public ChatApp(ITranslator<ClientResources> translator, IClientTransport clientTransport, IWindowAppManager windowAppManager, ICrypt crypt) : base(new StaticTranslator(I18N.set))
    {
        ClientTransport = clientTransport;
        this.windowAppManager = windowAppManager;
        this.crypt = crypt;
    }

    public override string SVGIcon => """
                                      <svg xmlns="http://www.w3.org/2000/svg" width="8" height="8" viewBox="0 0 8 8" style="color: currentColor; fill: currentColor;">
                                        <path d="M0 0v5l1-1h1v-3h3v-1h-5zm3 2v4h4l1 1v-5h-5z" />
                                      </svg>

                                      """;

    public override bool IsUtility => true;

    public IClientTransport ClientTransport { get; }

    protected override Task OnInit()
    {
        // Each registration binds a request type to its handler, or only a response type for
        // parameterless handlers; the generic arguments fix what the action accepts and returns.
        AddAction<ListOfConversationsResponse>(ListConversations);
        AddAction<ChatMainResponse>(MelneviaMain);
        AddAction<OpenConversationRequest, ConversationWithCryptResponse>(GetConversation);
        AddAction<RenameConversationRequest, BasePayload>(RenameConversation);
        AddAction<SendChatPayloadRequest>(NewText);
        AddAction<IPayload>(NewPayload);
        AddAction<LoadConversationRequest, LoadConversationResponse>(LoadConversation);
        AddAction<EntriesPayloadsRequest, EntriesPayloadsResponse>(LoadChatPayloads);
        AddAction<SendChatPayloadRequest>(Send);
        AddAction<SendMessageToContactRequest>(SendMessageToContact);
        AddAction<SendFeedPayloadRequest>(SendFeedPayload);
        AddAction<ConversationWithCryptResponse>(AddPerson);

        // A payload reaches a view only when the main frame's current control is a chat view for
        // the same conversation id. Otherwise it is dropped here, and a missing window manager or
        // frame also ends the chain without error.
        ClientTransport.Subscribe<IncomingChatPayloadRequest>(async (_, data, _) =>
        {
            var currentFrame = windowAppManager?.MainFrame;
            var currentControl = currentFrame?.CurrentControl;
            if (currentControl is IChatWithUser frame && frame.ConversationId == data.ConversationId)
            {
                await frame.Handle(data);
            }
        });
        return Task.CompletedTask;
    }

    private async Task AddPerson(IFatClientContext context, ConversationWithCryptResponse data)
    {
        // Contacts come from the Contacts app's ListServerSideAddressBook action and are then
        // shown in the main frame.
        var getListOfContacts = await context.RunAction("Contacts.Client.ContactsApp", "ListServerSideAddressBook") as GetContactsResponse;
        await windowAppManager.MainFrame.Show(getListOfContacts!);
    }

    public async Task NewPayload(IFatClientContext context, IPayload data)
    {
        await context.Client.Send(data);
    }

    public async Task Send(IFatClientContext context, SendChatPayloadRequest request)
    {
        await context.Client.Send(request);
    }

    public async Task<EntriesPayloadsResponse> LoadChatPayloads(IFatClientContext context, EntriesPayloadsRequest request)
    {
        var data = await context.Client.Request<EntriesPayloadsResponse>(request);
        return data;
    }

    public async Task<LoadConversationResponse> LoadConversation(IFatClientContext context, LoadConversationRequest request)
    {
        var data = await context.Client.Request<LoadConversationResponse>(request);
        return data;
    }

    public async Task NewText(IFatClientContext arg, SendChatPayloadRequest payload)
    {
        await arg.Client.Send(payload);
    }

    public async Task<ConversationWithCryptResponse> GetConversation(IFatClientContext arg, OpenConversationRequest request)
    {
        var data = await arg.Client.Request<ConversationWithCryptResponse>(request);
        return data;
    }

    public async Task<BasePayload> RenameConversation(IFatClientContext arg, RenameConversationRequest request)
    {
        var data = await arg.Client.Request<BasePayload>(request);
        return data;
    }

    /// <summary>
    /// Builds an empty response locally, so no server request is made.
    /// </summary>
    Task<ChatMainResponse> MelneviaMain(IFatClientContext arg)
    {
        return Task.FromResult(new ChatMainResponse());
    }

    public async Task<ListOfConversationsResponse> ListConversations(IFatClientContext arg)
    {
        ListOfConversationsRequest request = new();
        var listOfConversations = await arg.Client.Request<ListOfConversationsResponse>(request);
        return listOfConversations;
    }

    public async Task SendFeedPayload(IFatClientContext context, SendFeedPayloadRequest request)
    {
        // A missing request, missing payload or blank target user ends the call silently, and
        // nothing is sent.
        if (request?.D == null || string.IsNullOrWhiteSpace(request.TargetUserId))
            return;

        // The conversation is opened between the target and the feed user, and its public keys
        // decide who can read the encrypted content.
        var conversation = await GetConversation(context, new OpenConversationRequest
        {
            Users = [request.TargetUserId, request.FeedUserId]
        });

        var securedData = new SecuredData();
        // A null content string is encrypted as an empty string rather than skipped.
        await securedData.Set(request.D.C ?? string.Empty, crypt, conversation.PublicKeys);

        // If the server returned no conversation data, the payload is sent with an empty
        // conversation id.
        await context.Client.Send(new SendChatPayloadRequest
        {
            ConversationId = conversation.ConversationData?.Id ?? string.Empty,
            D = securedData
        });
    }

    public async Task SendMessageToContact(IFatClientContext context, SendMessageToContactRequest request)
    {
        if (request == null) return;

        // The sender and the contact are listed; the conversation is opened between them.
        var openConversationRequest = new OpenConversationRequest { Users = [context.User.Id, request.MelneviaId] };
        var conversation = await GetConversation(context, openConversationRequest);

        // The message payload is serialized to JSON first, so any object shape can travel inside
        // the encrypted string; a null payload becomes the JSON text null.
        var serializedPayload = JsonSerializer.Serialize(request.MessagePayload);
        var securedData = new SecuredData();
        // Set is awaited before sending, so the chat payload carries the finished encrypted data.
        await securedData.Set(serializedPayload, crypt, conversation.PublicKeys);

        var chatPayload = new SendChatPayloadRequest
        {
            ConversationId = conversation.ConversationData?.Id ?? string.Empty,
            D = securedData
        };

        await context.Client.Send(chatPayload);
    }
}
