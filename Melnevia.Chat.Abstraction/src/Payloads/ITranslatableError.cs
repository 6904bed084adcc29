/*
 * Error given as a code plus a message, both settable.
 */
namespace Melnevia.Chat.Abstraction.Payloads;

public interface ITranslatableError
{
    string Code { get; set; }
    string Message { get; set; }
}
