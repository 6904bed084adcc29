/*
 * Provides a utility client app with a dashboard icon. Its one registered action loads the session
 * through ISessionService and wraps it in a SessionPayload, the payload type that
 * SesssionPayloadControl is built to render.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Controls.Resources;
using Melnevia.Chat.Client.Logic;
using System;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.Apps.Session
{
    public class App : Client.Base.Abstractions.BaseFatClientApp
    {
        private readonly ISessionService _sessionService;
        private readonly IClientTransport _transport;

        public App(ISessionService sessionService, IClientTransport transport, Abstraction.ITranslator<TransC> t) : base(t)
        {
            _sessionService = sessionService;
            _transport = transport;
        }

        public override bool IsUtility => true;

        public override string SVGIcon
        {
            get
            {
                string iconSvgContent = "";
                // Any exception from the SVG conversion is swallowed, and the empty string set
                // above is returned as the icon.
                try
                {
                    iconSvgContent = Client.Controls.OIcon.SvgWithCurrentColor(StaticOIcons.dashboard, "currentColor");
                }
                catch { }
                return iconSvgContent;
            }
        }

        protected override Task OnInit()
        {
            AddAction<SessionPayload>(GetSession);
            return Task.CompletedTask;
        }

        private async Task<SessionPayload> GetSession(IFatClientContext context)
        {
            // A null result from LoadSession is replaced with an empty SessionInformation, so the
            // payload's Session is never null here.
            var sessionData = await _sessionService.LoadSession() ?? new SessionInformation();
            return new SessionPayload { Session = sessionData };
        }
    }

    public class SessionPayload : BasePayload
    {
        /// <summary>
        /// Initialised to an empty instance, so a freshly constructed payload also has a non-null
        /// Session.
        /// </summary>
        public SessionInformation Session { get; set; } = new();
    }
}
