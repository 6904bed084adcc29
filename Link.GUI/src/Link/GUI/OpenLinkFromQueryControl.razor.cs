/*
 * Reads the "i" value from the current page's query string and, when one is present, fetches the
 * matching public link over the client transport, connecting first if needed. LinkFormat is filled
 * before the query is parsed, and the fetched response is kept in Gpr.
 */
using Link.Client;
using Link.Model;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Base;
using System.Collections.Specialized;
using System.Web;

namespace Link.GUI;

public partial class OpenLinkFromQueryControl
{
    [Inject]
    private IClientTransport Transport { get; set; } = null!;

    [Inject]
    private UrlHandlerService UrlHandlerService { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    public string LinkFormat = "";

    private GetPublicLinkResponse Gpr { get; set; }

    protected override async Task OnInitializedAsync()
    {
        LinkFormat = UrlHandlerService.GetPublicUrl("");
        
        // NavigationManager.Uri is absolute, so it is wrapped in Uri to take only its query part,
        // whose values ParseQueryString decodes.
        NameValueCollection query = HttpUtility.ParseQueryString(new Uri(NavigationManager.Uri).Query);
        
        string id = query["i"];

        // With no id no request is sent and Gpr stays unset.
        if (string.IsNullOrEmpty(id))
            return;

        if (!Transport.IsConnected)
            await Transport.Connect();

        GetPublicLinkResponse result = await Transport.Request<GetPublicLinkResponse>(
            new GetPublicLinkRequest { Id = id },
            token: null);

        Gpr = result;
    }
}
