using Link.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;

namespace Link.Client;

/// <summary>
/// Client half of the public links app: opens the link of the /url page and hands link requests
/// on to the Link server.
/// </summary>
public class LinkApp : BaseFatClientApp
{
    public LinkApp() : base(new StaticTranslator(I18N.set))
    {
    }

    protected override Task OnInit()
    {
        AddAction<OpenLinkFromQuery>(MelneviaMain);
        AddAction<GenerateMelneviaPayloadEntityLinkRequest, GenerateLinkResponse>(GenerateLinkWithData);
        AddAction<LinkList>(List);
        AddAction<OpenPublicLinkRequest, GetPublicLinkResponse>(OpenLink);
        AddAction<DeleteLinkRequest, BasePayloadWithError>(DeleteLink);

        return Task.CompletedTask;
    }

    /// <summary>
    /// OpenLinkFromQueryControl reads the link id from the page's query and opens it.
    /// </summary>
    public Task<OpenLinkFromQuery> MelneviaMain(IFatClientContext context)
    {
        return Task.FromResult(new OpenLinkFromQuery());
    }

    /// <summary>
    /// Stores the enveloped payload as a LoadAndShow link, read back by its "type" and "data"
    /// arguments; its "description" is what the link list shows.
    /// </summary>
    public async Task<GenerateLinkResponse> GenerateLinkWithData(IFatClientContext context, GenerateMelneviaPayloadEntityLinkRequest request)
    {
        var generate = new GenerateLinkRequest(MelneviaAction.LoadAndShow, request.Culture,
            ("type", request.Type), ("data", request.Data), ("description", request.Description));

        return await context.Client.Request<GenerateLinkResponse>(generate);
    }

    /// <summary>
    /// The signed-in user's own links.
    /// </summary>
    public async Task<LinkList> List(IFatClientContext context)
    {
        return await context.Client.Request<LinkList>(new LinkListRequest());
    }

    public async Task<GetPublicLinkResponse> OpenLink(IFatClientContext context, OpenPublicLinkRequest request)
    {
        return await context.Client.Request<GetPublicLinkResponse>(new GetPublicLinkRequest { Id = request.Id });
    }

    /// <summary>
    /// Deletes one of the signed-in user's own links; the server refuses any other id.
    /// </summary>
    public async Task<BasePayloadWithError> DeleteLink(IFatClientContext context, DeleteLinkRequest request)
    {
        return await context.Client.Request<BasePayloadWithError>(request);
    }
}
