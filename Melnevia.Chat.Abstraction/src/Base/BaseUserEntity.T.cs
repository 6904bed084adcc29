/*
 * User-owned entity with one extra value D, which both constructors set to its type's default.
 */
namespace Melnevia.Chat.Abstraction.Base;

public class BaseUserEntity<T> : BaseUserEntity
{
    public BaseUserEntity()
    {
        D = default;
    }

    public BaseUserEntity(string? defaultIdValue = null) : base(defaultIdValue)
    {
        D = default;
    }

    public T? D { get; set; }
}
