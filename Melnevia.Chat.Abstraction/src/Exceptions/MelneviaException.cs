/*
 * Base error whose message is either given directly along with an inner exception, or derived from
 * an error code through an optional translator. The payload that carried the error can be attached
 * as Error.
 */
namespace Melnevia.Chat.Abstraction.Exceptions;
using Payloads;

public class MelneviaException : Exception
{
    private ITranslator? _translator;
    private string? _details;

    public MelneviaException(string message, Exception? ex) : base(message, ex)
    {
        _details = message;
    }

    public MelneviaException(string errorCode, ITranslator? translator = null, string? cultureCode = null, params object[] args)
        : base(GetError(errorCode, translator, cultureCode, args))
    {
        _translator = translator;
    }

    private static string GetError(string errorCode, ITranslator? translator = null, string? cultureCode = null, params object[] args)
    {
        // Without a translator the code becomes the message, for example "notAuthenticated". With
        // a translator, a given culture selects FormatWithCulture and no culture selects Format.
        var res = errorCode;
        if (translator is not null)
        {
            res = string.IsNullOrEmpty(cultureCode)
                ? translator.Format(errorCode, args)
                : translator.FormatWithCulture(cultureCode, errorCode, args);
        }
        return res;
    }

    public ITranslatableError? Error { get; set; }

    public ITranslator? Translator
    {
        get => _translator;
    }
}
