/*
 * Error whose message is its untranslated code, since no translator is passed.
 */
namespace Melnevia.Chat.Abstraction.Exceptions;

public class ConnectionFailure : MelneviaException
{
    public ConnectionFailure(string errorCode) : base(errorCode)
    {
    }
}
