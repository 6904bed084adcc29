/*
 * Lets any payload be shared with a contact. Share wraps an incoming payload in a ShareRequest
 * that keeps its culture, and ShareRequestControl displays it. The control then calls
 * SendSharedData, which hands the envelope and the first user id to the chat app's
 * SendMessageToContact action.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Messaging;

namespace Melnevia.Chat.Client.Components.Apps.Share;

public class ShareApp : BaseFatClientApp
{
    public ShareApp()
        : base(new StaticTranslator(I18N.set))
    {
    }

    protected override Task OnInit()
    {
        AddAction<IPayload, ShareRequest>(Share);
        AddAction<SendShareRequest>(SendSharedData);
        AddControl<ShareRequestControl>();

        return base.OnInit();
    }

    /// <summary>
    /// Throws NotAuthenticated when there is no user id; an empty UserIds list makes First throw.
    /// </summary>
    private async Task SendSharedData(IFatClientContext context, SendShareRequest request)
    {
        if (context?.User?.Id == null)
            throw new NotAuthenticated();

        var user = (request.UserIds).First();
        var envelope = request.Data;

        await context.RunAction(
            "Chat.Client.ChatApp",
            "SendMessageToContact",
            new Msg()
            {
                MelneviaId = user,
                MessagePayload = envelope
            });
    }

    /// <summary>
    /// Payload sent to SendMessageToContact: the target id and the wrapped message.
    /// </summary>
    private class Msg : Abstraction.Base.BasePayload
    {
        public string? MelneviaId { get; set; } = null;
        public PayloadEnvelope? MessagePayload { get; set; } = null;
    }

    private async Task<ShareRequest> Share(IFatClientContext context, IPayload payload)
    {
        return new ShareRequest()
        {
            Data = payload,
            Culture = payload.Culture
        };
    }
}
