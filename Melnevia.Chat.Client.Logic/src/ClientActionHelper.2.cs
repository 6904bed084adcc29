/*
 * Wraps three actions of the "Link.Client.LinkApp" app, each sent through the context's RunAction.
 * CreateLink sends a payload with the enveloper service and a description, and returns the new
 * link's URL. GetAllLinks lists the user's links and keeps the ids whose type matches T.
 * GetLinkData opens one link, checks that it asks for LoadAndShow and holds data of type T, then
 * unwraps the payload through the enveloper service.
 */
using Link.Model;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic
{
    public class ClientActionHelper : IClientActionHelper
    {
        public async Task<string> CreateLink(IThinClientContext context, IPlatformServices services, IPayload payloadToBeShown, string description)
        {
            var payload = new GenerateMelneviaPayloadEntityLinkRequest(payloadToBeShown, services.EnveloperService, description);

            var res = await context.RunAction("Link.Client.LinkApp", "GenerateLinkWithData", payload);

            // The reply is used as a GenerateLinkResponse, and any other kind of reply becomes
            // null here.
            var data = res as GenerateLinkResponse;

            return data!.Url;
        }

        public async Task<List<string>> GetAllLinks<T>(IThinClientContext context) where T : IPayload
        {
            // T is mapped to the same type string that GetLinkData later compares against the
            // link's "type" entry.
            var dataType = GenerateMelneviaPayloadEntityLinkRequest.MaptToType<T>();

            var res = await context.RunAction("Link.Client.LinkApp", "List", null);

            var data = res as LinkList;

            var result = new List<UserLink>();

            // The comparison ignores case, so a link typed "Note" still matches a mapped type
            // "note".
            result.AddRange(data!.D.Where(x => string.Equals(x.Type, dataType, StringComparison.OrdinalIgnoreCase)));

            // Only the ids are returned, in the order the listing gave them.
            return result.Select(x => x.Id).ToList();
        }

        public async Task<T> GetLinkData<T>(IThinClientContext context, IPlatformServices platformServices, string id) where T : IPayload
        {
            var payload = new OpenPublicLinkRequest { Id = id };

            var res = await context.RunAction("Link.Client.LinkApp", "OpenLink", payload);

            var data = res as GetPublicLinkResponse;

            // A missing or wrongly typed reply and any action other than LoadAndShow are both rejected
            // before the data is read.
            if (data == null || data.Action != MelneviaAction.LoadAndShow)
            {
                throw new Exception($"Link with id {id} does not contain load and show action");
            }

            // This check is exact and case-sensitive, unlike the list filter in GetAllLinks.
            var typeKv = data.Data.FirstOrDefault(a => a.K == "type");

            if (typeKv?.V != GenerateMelneviaPayloadEntityLinkRequest.MaptToType(typeof(T)))
            {
                throw new Exception($"Link with id {id} does not contain data of type {typeof(T).Name}");
            }

            //get the data kv
            var dataKv = data.Data.FirstOrDefault(a => a.K == "data");

            // If the link has no "data" entry, null is handed to the enveloper.
            var dd = dataKv?.V;

            var ddd = platformServices.EnveloperService.GetDataFromEnvelope<T>(dd);

            return ddd;
        }
    }
}
