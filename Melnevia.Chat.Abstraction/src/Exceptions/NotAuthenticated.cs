/*
 * Error for the fixed code "notAuthenticated", left raw by default or translated with the given
 * translator and culture.
 */
namespace Melnevia.Chat.Abstraction.Exceptions;

public class NotAuthenticated : MelneviaException
{
    public NotAuthenticated() : base("notAuthenticated")
    {
    }

    public NotAuthenticated(ITranslator translator, string? cultureCode = null, params object[] args)
        : base("notAuthenticated", translator, cultureCode, args)
    {
    }
}
