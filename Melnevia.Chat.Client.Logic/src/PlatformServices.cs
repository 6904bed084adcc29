/*
 * Gives apps their platform services: the injected serializer is returned as is, while each read
 * of EnveloperService or ActionHelperService constructs a new, field-less instance.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Logic.Common;

namespace Melnevia.Chat.Client.Logic;

public class PlatformServices : IPlatformServices
{
    private readonly ISerializationService _serializationService;

    public PlatformServices(ISerializationService serializationService)
    {
        _serializationService = serializationService;
    }

    public IEnveloperService EnveloperService => new EnveloperService();
    public IClientActionHelper ActionHelperService => new ClientActionHelper();
    public ISerializationService SerializationService => _serializationService;
}
