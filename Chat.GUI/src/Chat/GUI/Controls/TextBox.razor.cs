/*
 * Encrypts and sends the typed message for one conversation. Pressing Enter calls Send, which
 * wraps TextData in a new SecuredData using the injected ICrypt and ConsumerKeys, then runs the
 * App.Send action through Control with a SendChatPayloadRequest, and finally clears the text.
 */
using Chat.Client;
using Chat.Model.Messages;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using System.Threading.Tasks;
using System.Collections.Generic;

namespace Chat.GUI.Controls;
public partial class TextBox : ComponentBase
{
    [Inject] ICrypt crypt { get; set; } = null!;
    [Inject] IApplicationManager ApplicationManager { get; set; } = null!;
    [Inject] IDialogService DialogService { get; set; } = null!;

    public string TextData { get; set; } = null!;
    [Parameter] public string ConversationId { get; set; } = null!;

    [Parameter] public List<string> ConsumerKeys { get; set; } = null!;

    public SecuredData<string>? SecurePayload { get; set; } = null;

    [Parameter]
    public IApplicationWithContext<ChatApp, IFatClientContext>? Control { get; set; } = null;
    [Parameter] public ChatApp App { get; set; } = null!;

    [Parameter] public IFatClientContext Ctx { get; set; } = null!;

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    private async Task Send()
    {
        SecurePayload = new SecuredData<string>();
        // Set must finish before the request is built, because D carries this same payload object.
        await SecurePayload.Set(TextData, crypt, ConsumerKeys);
        // Control has to be supplied by the parent, since the null-forgiving operator skips any
        // check here.
        await Control!.RunAction(DialogService, nameof(App.Send), new SendChatPayloadRequest() 
        { 
            ConversationId = ConversationId,
            D = SecurePayload
        });
        // The text is cleared only after RunAction completes, so a send that throws leaves the
        // typed text in place.
        TextData = "";
    }

    private async Task HandleKeyDown(KeyboardEventArgs obj)
    {
        if (obj.Key == "Enter")
        {
            await InvokeAsync(StateHasChanged);
            await Send();
        }
    }
}
