using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Base.Extensions;
using Melnevia.Chat.Client.ViewControllers;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace Melnevia.Chat.Client.Components.Apps.Share
{
    /// <summary>
    /// Application with two actions. Share wraps any payload in a ShareRequest and keeps its
    /// culture. SendSharedData forwards a request's envelope to the first listed user by running
    /// the chat app's SendMessageToContact action. OnInit registers both actions and the
    /// ShareRequestControl before base initialisation runs.
    /// </summary>
    public class ShareApp : BaseFatClientApp
    {

        public ShareApp() : base(new StaticTranslator(I18N.set))
        {

           
            // Intializes translations.

        }

        /// <summary>
        /// Payload shape handed to the chat app's SendMessageToContact action.
        /// </summary>
        private class Msg : BasePayload
        {
            public string MelneviaId { get; set; }
            public Messaging.PayloadEnvelope MessagePayload { get; set; }
        }

        protected override Task OnInit()
        {

            // Adds available actions.

            this.AddAction<IPayload, ShareRequest>(Share);
            this.AddAction<SendShareRequest>(SendSharedData);
            this.AddControl<ShareRequestControl>();
            return base.OnInit();
        }

        private async Task SendSharedData(IFatClientContext context, SendShareRequest request)
        {

            // A missing context, user or user id throws NotAuthenticated before any message is
            // built.
            if (context?.User?.Id == null) throw new NotAuthenticated();

            // First throws InvalidOperationException on an empty UserIds list. With several ids,
            // only the first one receives the message.
            var melneviaId = request.UserIds.First();
            var messagePayload = request.Data;

            await context.RunAction("Chat.Client.ChatApp", "SendMessageToContact",
                new Msg { MelneviaId = melneviaId, MessagePayload = messagePayload }
            );
        }

        private async Task<ShareRequest> Share(IFatClientContext context, IPayload payload)
        {
            // Nothing is awaited, so the request is built synchronously and returned as a
            // completed task.
            return new ShareRequest { Data = payload , Culture = payload.Culture};
        }
    }

}
