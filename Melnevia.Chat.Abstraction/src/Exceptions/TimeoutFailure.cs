/*
 * Timeout error whose message is the untranslated error code.
 */
namespace Melnevia.Chat.Abstraction.Exceptions;

public class TimeoutFailure : MelneviaException
{
    public TimeoutFailure(string errorCode, string? details = null)
        : base(errorCode)
    {
    }
}
