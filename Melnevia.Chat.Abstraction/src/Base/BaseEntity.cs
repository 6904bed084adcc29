/*
 * Base for stored entities, holding only a nullable string Id that stays null unless a default is
 * passed in.
 */
namespace Melnevia.Chat.Abstraction.Base;

public class BaseEntity : IEntity
{
    protected BaseEntity()
    {
    }

    protected BaseEntity(string? defaultIdValue = null)
    {
        Id = defaultIdValue;
    }

    public string? Id { get; set; }
}
