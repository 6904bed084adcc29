/*
 * Produces a type's JSON schema text by handing the call to the injected IPocoCreator. It keeps no
 * state of its own.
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
