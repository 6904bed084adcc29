/*
 * Anything stored under a nullable string Id, as BaseEntity implements it.
 */
namespace Melnevia.Chat.Abstraction;

public interface IEntity
{
    string? Id { get; set; }
}
