/*
 * Delegates JSON schema generation for a type to the injected POCO creator; the class is internal
 * and exposed only through ISerializationService.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Components.Logic;

class SerializationService : ISerializationService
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
