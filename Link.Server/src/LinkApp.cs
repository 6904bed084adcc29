/*
 * Stores public links that each carry an action, an optional culture and key/value arguments, and
 * serves them back by id. Authenticated senders create links, list their own and delete their own,
 * while opening a link needs no sender id. Every handler reads or writes PublicLink records
 * through the context's repository. GenerateLink stamps the sender as Owner, and List and
 * DeleteLink filter on that Owner.
 */
using Link.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Server;

namespace Link.Server;

public class LinkApp : Melnevia.Chat.Base.Server.BaseServerApp
{
    private readonly UrlHandlerService _urlHandlerService;
    /// <summary>
    /// Built from I18N.set; WithError uses it to turn the "notFound" key into the error text for
    /// the request.
    /// </summary>
    private readonly ITranslator _translator = new Melnevia.Chat.Base.I18N.StaticTranslator(I18N.set);
    /// <summary>
    /// The injected service is used only by GenerateLink, to build a link's URL from its new id.
    /// </summary>
    public LinkApp(UrlHandlerService urlHandlerService) : base(null) => _urlHandlerService = urlHandlerService;

    #region Init Server Actions

    /// <summary>
    /// Each action pairs a request type with its response type and handler; all four handlers
    /// receive the server context and the typed request.
    /// </summary>
    protected override Task ServerOnInit()
    {
        AddAction<GenerateLinkRequest, GenerateLinkResponse>(GenerateLink);
        AddAction<GetPublicLinkRequest, GetPublicLinkResponse>(OpenPublicLink);
        AddAction<LinkListRequest, LinkList>(List);
        AddAction<DeleteLinkRequest, BasePayloadWithError>(DeleteLink);

        return Task.CompletedTask;
    }

    #endregion

    #region Server Actions

    private async Task<LinkList> List(IMelneviaServerContext context, LinkListRequest request)
    {
        if (string.IsNullOrEmpty(context.MelneviaIdSender))
            throw new Melnevia.Chat.Abstraction.Exceptions.MelneviaException("Not authenticated");

        // Only the sender's own links are listed. Type and Description are the values of the first
        // "type" and "description" arguments, or null when there is none.
        var list = context.Repository.Query<PublicLink>()
            .Where(link => link.Owner == context.MelneviaIdSender && link.Action == MelneviaAction.NotId)
            .Select(link => new
            {
                link.Id,
                link.Url,
                link.Action,            
                Type = link.Arguments.Where(a => a.K == "type").Select(a => a.V).FirstOrDefault(),
                Description = link.Arguments.Where(a => a.K == "description").Select(a => a.V).FirstOrDefault()
            });
        // The query runs when ToList enumerates it, so the response carries a filled list rather
        // than a deferred query.
        return new LinkList()
        {
            D = list.Select(l => new UserLink()
            {
                Id = l.Id,
                Url = l.Url,
                Action = l.Action,
                Type = l.Type,
                Description = l.Description
            }).ToList()
        };
    }
    #endregion
    #region Server Action

    public async Task<GetPublicLinkResponse> OpenPublicLink(IMelneviaServerContext context, GetPublicLinkRequest request)
    {

        // Looked up by id alone, without checking the sender, so any caller who knows an id can
        // open that link.
        var link = await context.Repository.FindById<PublicLink>(request.Id);

        // A missing link is not thrown; the caller gets NOT_ACTION plus the translated "notFound"
        // error.
        if (link == null)
            return new GetPublicLinkResponse()
            {
                Action = MelneviaAction.NOT_ACTION
            }.WithError(_translator, request, "notFound");

        var r = new GetPublicLinkResponse()
        {
            Action = link.Action
        };
        // The stored arguments are appended to Data in their stored order.
        r.Data.AddRange(link.Arguments);

        // When the stored culture is null, the response keeps its default Culture.
        if (link?.Culture != null)
        {
            r.Culture = link.Culture;
        }
        return r;
    }

    public async Task<GenerateLinkResponse> GenerateLink(IMelneviaServerContext context, GenerateLinkRequest request)
    {
        if (string.IsNullOrEmpty(context.MelneviaIdSender))
            throw new Melnevia.Chat.Abstraction.Exceptions.MelneviaException("Not authenticated");

        var r = new GenerateLinkResponse();
        // The same id keys the stored record and is passed to GetPublicUrl, so the returned URL
        // and the record share it.
        var id = IdProvider.Get();
        var url = _urlHandlerService.GetPublicUrl(id);
        await context.Repository.Insert(new PublicLink()
        {
            Id = id,
            Url = url,
            Action = request.Action,
            Culture = request.Culture,
            Arguments = request.Arguments,
            Owner = context.MelneviaIdSender,
        });
        // Only the URL goes back to the caller; the id is not returned on its own.
        r.Url = url;

        return r;
    }

    /// <summary>
    /// Deletes one of the sender's own links; an unknown id, or another user's link, gets the
    /// translated "notFound" error and the link stays.
    /// </summary>
    public async Task<BasePayloadWithError> DeleteLink(IMelneviaServerContext context, DeleteLinkRequest request)
    {
        if (string.IsNullOrEmpty(context.MelneviaIdSender))
            throw new Melnevia.Chat.Abstraction.Exceptions.MelneviaException("Not authenticated");

        var link = await context.Repository.FindById<PublicLink>(request.Id);
        if (link == null || link.Owner != context.MelneviaIdSender)
            return new BasePayloadWithError().WithError(_translator, request, "notFound");

        // Reached only after the ownership check above, so a sender can remove only links whose
        // Owner matches their id.
        await context.Repository.Delete<PublicLink>(link.Id);
        return new BasePayloadWithError();
    }

    #endregion


}
