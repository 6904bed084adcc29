/*
 * Wraps an entity of type T in a settable Data property.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IEntityEnvelope<T> where T : class, IEntity, new()
{
    T Data { get; set; }
}
