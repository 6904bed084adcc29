/*
 * Serves JSON schema requests by passing each call for T straight to the injected POCO creator,
 * with nothing changed or cached on the way.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic
{
    public class SerializationService : ISerializationService
    {
        private readonly IPocoCreator _pocoCreator;

        public SerializationService(IPocoCreator pocoCreator)
        {
            _pocoCreator = pocoCreator;
        }

        public string GetJsonSchema<T>()
        {
            return _pocoCreator.GetJsonSchema<T>();
        }
    }
}
