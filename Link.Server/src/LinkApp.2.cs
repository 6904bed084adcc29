/*
 * Serves public links: GenerateLink stores a new PublicLink owned by the authenticated sender and
 * returns its URL, OpenPublicLink looks a link up by id and returns its action, culture and
 * arguments, and List returns the sender's links whose action is Open. ServerOnInit registers all
 * three as request handlers. They share no state beyond the URL service and translator, so links
 * pass between them only through context.Repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Link.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Base.Server;

namespace Link.Server
{
    public class LinkApp : BaseServerApp
    {
        private readonly UrlHandlerService _urlHandlerService;
        private readonly ITranslator _translator = new StaticTranslator(I18N.set);


        public LinkApp(UrlHandlerService urlHandlerService) : base(null)
        {
            _urlHandlerService = urlHandlerService;
        }

        protected override Task ServerOnInit()
        {
            AddAction<GenerateLinkRequest, GenerateLinkResponse>(GenerateLink);
            AddAction<GetPublicLinkRequest, GetPublicLinkResponse>(OpenPublicLink);

            AddAction<LinkListRequest, LinkList>(List);

            return Task.CompletedTask;
        }

        private async Task<LinkList> List(IMelneviaServerContext context, LinkListRequest request)
        {
            // An empty sender id is rejected before any query runs, because the list is scoped to
            // the sender.
            if (string.IsNullOrEmpty(context.MelneviaIdSender))
            {
                throw new MelneviaException("Not authenticated");
            }

            // A link with no "type" argument gets a null Type from FirstOrDefault, and with
            // several the first one wins.
            var entries = context.Repository.Query<PublicLink>()
                .Where(link => link.Owner == context.MelneviaIdSender && link.Action == MelneviaAction.Open)
                .Select(link => new
                {
                    link.Id,
                    link.Url,
                    link.Action,
                    Type = link.Arguments.Where(a => a.K == "type").Select(a => a.V).FirstOrDefault()
                });

            return new LinkList
            {
                D = entries.Select(e => new UserLink
                {
                    Id = e.Id,
                    Url = e.Url,
                    Action = e.Action,
                    Type = e.Type
                }).ToList()
            };
        }


        public async Task<GetPublicLinkResponse> OpenPublicLink(IMelneviaServerContext arg1, GetPublicLinkRequest arg2)
        {
            // No sender check is made here, so any caller holding the id can open the link.
            var data = await arg1.Repository.FindById<PublicLink>(arg2.Id);

            if (data == null)
            {
                // A missing id returns a Close action with the translated "notFound" error instead
                // of throwing.
                return new GetPublicLinkResponse()
                {
                    Action = MelneviaAction.Close
                }.WithError(_translator, arg2, "notFound");
            }

            var r = new GetPublicLinkResponse()
            {
                Action = data.Action
            };

            r.Data.AddRange(data.Arguments);

            // Culture is set only when the link has one, so the response default is kept
            // otherwise.
            if (data?.Culture != null)
                r.Culture = data.Culture;

            return r;
        }


        public async Task<GenerateLinkResponse> GenerateLink(IMelneviaServerContext context, GenerateLinkRequest arg2)
        {
            if (string.IsNullOrEmpty(context.MelneviaIdSender))
            {
                throw new MelneviaException("Not authenticated");
            }

            var r = new GenerateLinkResponse();

            var id = IdProvider.Get();
            // The URL is built from the new id, and OpenPublicLink later looks the link up by that
            // same id.
            var url = _urlHandlerService.GetPublicUrl(id);

            // The owner is the sender, which List filters on, so a link stored with an action
            // other than Open never shows up in List.
            await context.Repository.Insert(new PublicLink()
            {
                Id = id,
                Url = url,
                Action = arg2.Action,
                Culture = arg2.Culture,
                Arguments = arg2.Arguments,
                Owner = context.MelneviaIdSender
            });


            r.Url = url;


            return r;
        }
    }
}
