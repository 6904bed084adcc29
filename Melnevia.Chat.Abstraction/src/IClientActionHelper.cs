/*
 * Client link helpers: create a link that shows a payload, list the links holding a payload type,
 * and load a link's data back as that type. Declared outside any namespace.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

public interface IClientActionHelper
{
    Task<string> CreateLink(IThinClientContext context, IPlatformServices services, 
        IPayload payloadToBeShown, string description);
    Task<List<string>> GetAllLinks<T>(IThinClientContext context) where T : IPayload;
    Task<T?> GetLinkData<T>(IThinClientContext context, IPlatformServices platformServices, string id)
        where T : IPayload;
}
