/*
 * Renders a conversation's entries in list order. An entry whose payload is loaded is shown as a
 * DynamicUserControl, and any other entry as a placeholder ChatLine with its timestamp and alt
 * text. On initialization it requests payloads for every entry id with the "LoadChatPayloads"
 * action, wraps them as ChatLineView keyed by entry id, rerenders and scrolls "chatContainer" to
 * the end. Handle appends a live incoming message in the same way. The entries list on Data and
 * the _payloads dictionary are matched by Id during rendering.
 */
using Chat.Client;
using Chat.GUI.JS;
using Chat.Model;
using Chat.Model.Messages;
using Chat.Model.View;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;

namespace Chat.GUI.Controls;

public class ChatHistory : ComponentBase, IChatWithUser
{
    [Parameter]
    public IFatClientContext Ctx { get; set; } = null;

    [Parameter]
    public ConversationWithCryptResponse Data { get; set; } = null;

    [Parameter]
    public ChatApp App { get; set; } = null;

    [Parameter]
    public IApplicationWithContext<ChatApp, IFatClientContext> Control { get; set; } = null;

    [Inject]
    private Interop InteropService { get; set; } = null;

    [Inject]
    private ICrypt Crypt { get; set; } = null;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null;

    [Inject]
    private IClientTransport ClientTransport { get; set; } = null;

    [Inject]
    private IDialogService DialogService { get; set; } = null;

    /// <summary>
    /// Keyed by entry id. An entry with no key here is drawn as a placeholder.
    /// </summary>
    Dictionary<string, IPayload> _payloads = new();    

    /// <summary>
    /// Throws if Data is null.
    /// </summary>
    public string ConversationId => Data.ConversationData.Id;


    public async Task Handle(IncomingChatPayloadRequest data)
    {
        // Mutates the Data object received as a parameter, which the parent ConversationControl
        // also holds. The new entry is stamped with local time and has no AuthorId.
        Data.ConversationData.Entries.Add(new Entry
        {
            Id = data.Id,
            Created = DateTime.Now,
            AltText = "a"
        });

        // The inner C of the incoming D becomes the view's encrypted D, which BaloonUserControl
        // later decrypts.
        var line = new ChatLineView { D = data.D.C, Id = data.Id, AuthorId = data.AuthorId };

        // Dictionary.Add throws ArgumentException if the same id arrives twice.
        _payloads.Add(data.Id, line);

        // InvokeAsync runs StateHasChanged on the component's dispatcher, so Handle can be called
        // from outside the renderer's context.
        await InvokeAsync(StateHasChanged);

        await ScrollToBottom();
    }

    protected override async Task OnInitializedAsync()
    {
        // Data itself is assumed non-null here; only its ConversationData is checked.
        if (Data.ConversationData != null)
        {
            var requestedList = Data.ConversationData.Entries.Select(e => e.Id).ToList();

            var request = new EntriesPayloadsRequest { ConversationId = Data.ConversationData.Id, D = requestedList };

            var loadEntries = await Control.RunAction<EntriesPayloadsResponse>(DialogService, "LoadChatPayloads", request);

            var list = new Dictionary<string, IPayload>();

            DialogService.StartAction("");

            loadEntries.D.ForEach(e =>
            {
                // Payloads carry no author, so each one is matched to its entry for AuthorId. A
                // payload id with no matching entry throws.
                var found = Data.ConversationData.Entries.FirstOrDefault(entry => entry.Id == e.Id)
                    ?? throw new Exception("Entry not found for id " + e.Id);

                // A null AuthorId becomes "", which never equals a real user id, so such lines are
                // shown as not the current user's.
                list.Add(e.Id, new ChatLineView { D = e.D, Id = e.Id, AuthorId = found.AuthorId ?? "" });
            });
            // The dictionary is replaced in one assignment, so rendering sees the old map until
            // every payload has been wrapped.
            _payloads = list;

            DialogService.EndAction();


            await InvokeAsync(StateHasChanged);
            await ScrollToBottom();
        }
    }

    private async Task ScrollToBottom()
{
    await InteropService.ScrollToEnd("chatContainer");
}

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (Data != null)
        {
            foreach (var item in Data.ConversationData.Entries)
            {
                var entryId = item.Id;
                // Ids missing from the map, or mapped to null, fall through to the placeholder
                // branch.
                if (_payloads.ContainsKey(entryId) && _payloads[entryId] != null)
                {
                    var payload = _payloads[entryId];

                    __builder.OpenComponent<Melnevia.Chat.Client.Controls.DynamicUserControl>(0);
                    __builder.AddComponentParameter(1, "Data", payload);
                    __builder.AddComponentParameter(2, "ShowMenu", false);
                    __builder.CloseComponent();
                }
                else
                {
                    __builder.OpenComponent<ChatLine>(3);
                    __builder.AddComponentParameter(4, "Data", item);
                    // Left is true for the current user's entries, and ChatLine then applies
                    // justify-content-end and alert-success.
                    __builder.AddComponentParameter(5, "Left", item.AuthorId == Ctx.User.Id);
                    __builder.AddComponentParameter(6, "ChildContent", (RenderFragment)((__builder2) =>
                    {
                        __builder2.AddContent(7, item.Created);
                        __builder2.AddContent(8, " ");
                        __builder2.AddContent(9, item.AltText);
                    }));
                    __builder.CloseComponent();
                }                   
            }
        }
    }
}
