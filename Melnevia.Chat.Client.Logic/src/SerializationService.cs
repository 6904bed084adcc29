/*
 * Passes JSON schema requests for a type straight to the injected IPocoCreator, adding no caching
 * or checks of its own.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic;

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
