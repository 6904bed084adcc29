/*
 * Every payload carries a culture name, which Respond copies and ErrorHelper translates with.
 */
namespace Melnevia.Chat.Abstraction;

public interface IPayload
{
    string Culture { get; set; }
}
