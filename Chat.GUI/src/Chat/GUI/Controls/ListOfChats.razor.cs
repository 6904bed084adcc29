/*
 * Loads the conversation list once, when the component initializes. If the client is signed in,
 * App.ListConversations runs inside the dialog service's Handle wrapper; otherwise the dialog
 * service is asked for a login prompt.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client;
using Melnevia.Chat.Client.Controls;

using Chat.Client;
using Chat.Model;
using Chat.Model.Messages;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Chat.GUI.Controls;

public partial class ListOfChats : ComponentBase
{
    [Inject] IDialogService _DialogService { get; set; } = null!;

    [Parameter] public IFatClientContext Ctx { get; set; } = null!;
    [Parameter] public ChatApp App { get; set; } = null!;

    /// <summary>
    /// Stays null until a result with a non-null conversation list arrives, and also when the user
    /// is not signed in.
    /// </summary>
    List<ConversationReference>? Data { get; set; } = null;

    protected override async Task OnInitializedAsync()
    {
        if (Ctx.Client.IsSignedIn)
        {
            var result = await _DialogService.Handle(async () => 
            {
                var result = await App.ListConversations(Ctx);
                return result;
            });
            if (result?.Conversations != null)
            {
                Data = result.Conversations;
            }
        }
        else
        {
            _DialogService.RequestLoginPrompt();
        }
    }
}
