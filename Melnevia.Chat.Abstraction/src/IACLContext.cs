namespace Melnevia.Chat.Abstraction;

/// <summary>
/// Subject of an ACL entry, such as a group, told apart by its Name.
/// </summary>
public interface IACLContext
{
    string Name { get; }
}
