/*
 * Gives the client its shared services. Each read of EnveloperService or ActionHelperService
 * builds a new instance, while SerializationService always returns the one given in the
 * constructor.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic
{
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
}
