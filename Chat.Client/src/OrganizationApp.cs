/*
 * Exposes organization management as actions of a client app. Most handlers pass their request
 * straight to the server through context.Client.Request and return a new default response when the
 * reply is null. CreateRoom chains three steps: it asks the chat app to create a conversation for
 * the current user, then renames it, then links it to the organization. AddApplicationToRoom and
 * ListAvailableRooms call actions of the chat app rather than the server.
 */
using System.Threading.Tasks;
using Chat.Model;
using Chat.Model.Messages;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Base.I18N;

namespace Chat.Client;

public class OrganizationApp : BaseFatClientApp
{
    /// <summary>
    /// The base class receives a translator built from I18N.set.
    /// </summary>
    public OrganizationApp()
        : base(new StaticTranslator(I18N.set))
    {
    }

    public override string SVGIcon =>
        @"<svg xmlns=""http://www.w3.org/2000/svg"" width=""8"" height=""8"" viewBox=""0 0 8 8""><path fill=""currentColor"" d=""M1 0h6v8H1zM0 2h1v1H0zm0 3h1v1H0zm7-3h1v1H7zm0 3h1v1H7zM3 1v2h2V1zm0 4v2h2V5z""/></svg>";

    /// <summary>
    /// Each handler is paired with its request and response payload types. MelneviaMain is given
    /// only a response type because it takes no request.
    /// </summary>
    protected override Task OnInit()
    {
        AddAction<ListOrganizationsResponse>(MelneviaMain);
        AddAction<ListOrganizationsRequest, ListOrganizationsResponse>(ListOrganizations);
        AddAction<CreateOrganizationRequest, CreateOrganizationResponse>(CreateOrganization);
        AddAction<CreateOrganizationRoomRequest, BasePayload>(CreateRoom);
        AddAction<LinkOrganizationRoomRequest, BasePayload>(LinkRoom);
        AddAction<UnlinkOrganizationRoomRequest, BasePayload>(UnlinkRoom);
        AddAction<ArchiveOrganizationRequest, BasePayload>(ArchiveOrganization);
        AddAction<UnarchiveOrganizationRequest, BasePayload>(UnarchiveOrganization);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Lists organizations using a default, empty ListOrganizationsRequest.
    /// </summary>
    public Task<ListOrganizationsResponse> MelneviaMain(IFatClientContext context)
        => ListOrganizations(context, new ListOrganizationsRequest());

    /// <summary>
    /// The ?? new() means a null server reply becomes an empty response, so callers never receive
    /// null.
    /// </summary>
    public async Task<ListOrganizationsResponse> ListOrganizations(IFatClientContext context, ListOrganizationsRequest request)
        => await context.Client.Request<ListOrganizationsResponse>(request) ?? new();

    public async Task<CreateOrganizationResponse> CreateOrganization(IFatClientContext context, CreateOrganizationRequest request)
        => await context.Client.Request<CreateOrganizationResponse>(request) ?? new();

    public async Task<BasePayload> CreateRoom(IFatClientContext context, CreateOrganizationRoomRequest request)
    {
        // User may be null. A null, empty or whitespace id throws NotAuthenticated before any
        // conversation is created.
        var userId = context.User?.Id;
        if (string.IsNullOrWhiteSpace(userId)) throw new NotAuthenticated();

        // The member is the only participant, so this creates an isolated room.
        var conversationPayload = await context.RunAction("Chat.Client.ChatApp", "GetConversation", new OpenConversationRequest
        {
            Users = [userId],
            CreateNew = true,
        });

        // If the payload has another type, or lacks conversation data or an id, a
        // MelneviaException ends the call before any rename or link.
        var conversation = conversationPayload as ConversationWithCryptResponse;
        var conversationId = conversation?.ConversationData?.Id;
        if (string.IsNullOrWhiteSpace(conversationId)) throw new MelneviaException("Could not create the room");

        // The rename result is not checked, and the room takes request.Name as its title.
        await context.RunAction("Chat.Client.ChatApp", "RenameConversation", new RenameConversationRequest
        {
            ConversationId = conversationId,
            Title = request.Name,
        });

        // Sends the same server request that LinkRoom sends, built from the new conversation id.
        // If this call throws, the conversation already created and renamed stays unlinked.
        return await context.Client.Request<BasePayload>(new LinkOrganizationRoomRequest
        {
            OrganizationId = request.OrganizationId,
            ConversationId = conversationId,
        }) ?? new();
    }

    public async Task<BasePayload> LinkRoom(IFatClientContext context, LinkOrganizationRoomRequest request)
        => await context.Client.Request<BasePayload>(request) ?? new();

    public async Task<BasePayload> UnlinkRoom(IFatClientContext context, UnlinkOrganizationRoomRequest request)
        => await context.Client.Request<BasePayload>(request) ?? new();

    public async Task<BasePayload> ArchiveOrganization(IFatClientContext context, ArchiveOrganizationRequest request)
        => await context.Client.Request<BasePayload>(request) ?? new();

    public async Task<BasePayload> UnarchiveOrganization(IFatClientContext context, UnarchiveOrganizationRequest request)
        => await context.Client.Request<BasePayload>(request) ?? new();

    /// <summary>
    /// A chat-app result that is not a BasePayload is replaced with a new empty one.
    /// </summary>
    public async Task<BasePayload> AddApplicationToRoom(IFatClientContext context, AddConversationApplicationRequest request)
        => await context.RunAction("Chat.Client.ChatApp", "AddApplicationToConversation", request) as BasePayload ?? new();

    public async Task<ListOfConversationsResponse> ListAvailableRooms(IFatClientContext context)
    {
        // This action is called with no request payload. Any other result type is replaced with a
        // new default ListOfConversationsResponse.
        var response = await context.RunAction("Chat.Client.ChatApp", "ListConversations");
        return response as ListOfConversationsResponse ?? new();
    }
}
