/*
 * Produces a JSON schema describing type T.
 */
namespace Melnevia.Chat.Abstraction;

public interface ISerializationService
{
    string GetJsonSchema<T>();
}
