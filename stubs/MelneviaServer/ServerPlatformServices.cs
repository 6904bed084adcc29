// Stand-in for the platform services the Melnevia server program hands to each app at Init. Of
// them only JSON schemas (through the IPocoCreator, 024's ArgumentCreator) make sense on a
// server; no server app wraps payloads in envelopes or builds client links.
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace MelneviaServer;

public class ServerPlatformServices(IPocoCreator pocoCreator) : IPlatformServices, ISerializationService
{
    public IEnveloperService EnveloperService => null;
    public IClientActionHelper ActionHelperService => null;
    public ISerializationService SerializationService => this;

    public string GetJsonSchema<T>() => pocoCreator.GetJsonSchema<T>();
}
