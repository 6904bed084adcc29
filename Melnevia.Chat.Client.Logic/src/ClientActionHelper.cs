/*
 * Drives the link app, addressed as Link.Client.LinkApp, through a thin client context. It creates
 * a link for a payload, lists the ids of links that hold a given payload type, and opens a link to
 * unpack its enveloped data.
 */
using Link.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic;

public class ClientActionHelper : IClientActionHelper
{
    public async Task<string> CreateLink(IThinClientContext context, IPlatformServices services, IPayload payloadToBeShown, string description)
    {
        var pay = new GenerateMelneviaPayloadEntityLinkRequest(payloadToBeShown, services.EnveloperService, description);

        // The as cast yields null for any other response type, and reading Url then throws
        // NullReferenceException.
        var response = await context.RunAction("Link.Client.LinkApp", "GenerateLinkWithData", pay) as GenerateLinkResponse;

        return response.Url;
    }

    public async Task<List<string>> GetAllLinks<T>(IThinClientContext context) where T : IPayload
    {
        var dataType = GenerateMelneviaPayloadEntityLinkRequest.MaptToType<T>();

        var response = await context.RunAction("Link.Client.LinkApp", "List", null) as LinkList;

        List<UserLink> links = [];
        // Type names are compared ignoring case here, while GetLinkData compares them exactly.
        links.AddRange(response!.D.Where(x => string.Equals(x.Type, dataType, StringComparison.OrdinalIgnoreCase)));

        return [.. links.Select(x => x.Id)];
    }

    public async Task<T?> GetLinkData<T>(IThinClientContext context, IPlatformServices platformServices, string id) where T : IPayload
    {
        var response = await context.RunAction("Link.Client.LinkApp", "OpenLink", new OpenPublicLinkRequest { Id = id }) as GetPublicLinkResponse;

        if (response == null || response.Action != MelneviaAction.LoadAndShow)
        {
            throw new Exception($"Link with id {id} does not contain load and show action");
        }

        // The link data is a list of key-value entries. The type entry must equal the name mapped
        // from T, and the data entry holds the envelope that is unpacked.
        var dataType = response.Data.FirstOrDefault(a => a.K == "type")?.V;

        if (dataType != GenerateMelneviaPayloadEntityLinkRequest.MaptToType(typeof(T)))
        {
            throw new Exception($"Link with id {id} does not contain data of type {typeof(T).Name}");
        }

        var dataEnvelope = response.Data.FirstOrDefault(a => a.K == "data")?.V;

        var data = platformServices.EnveloperService.GetDataFromEnvelope<T>(dataEnvelope);

        return data;
    }
}
