/*
 * Wraps an entity of type T, which needs a parameterless constructor.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IEntityEnvelope<T> where T : IEntity, new()
{
T Data { get; set; }
}
