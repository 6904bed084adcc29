/*
 * Extension methods that set, test, copy and throw error codes on ITranslatableError objects. The
 * WithError overloads store a code and its translated message, taking the culture from a source
 * payload, an explicit culture code or a context. IsError tests for a code, and ThrowIfError turns
 * an error into a MelneviaException.
 */
namespace Melnevia.Chat.Abstraction.Extensions;
using Payloads;
using Exceptions;

public static class ErrorHelper
{
    public static T WithError<T>(this T payload, ITranslator translator, IPayload sourcePayload, string code, params object[] args) where T : ITranslatableError
    {
        var culture = sourcePayload.Culture;
        payload.Code = code;
        payload.Message = translator.FormatWithCulture(culture, code, args);
        return payload;
    }

    public static T WithError<T>(this T payload, ITranslator translator, string cultureCode, string code, params object[] args) where T : ITranslatableError
    {
        payload.Code = code;
        payload.Message = translator.FormatWithCulture(cultureCode, code, args);
        return payload;
    }
    
    public static T WithError<T>(this IContext context, ITranslator translator, string code, params object[] args) 
        where T : ITranslatableError, new()
    {
        // Builds a new T rather than editing an existing one, and translates the message into the
        // context's current culture.
        var culture = context.CurrentCulture;
        var payload = new T();
        payload.Code = code;
        payload.Message = translator.FormatWithCulture(culture, code, args);
        return payload;
    }

    /// <summary>
    /// A null payload, or a Code that is null, "" or whitespace, is not an error.
    /// </summary>
    public static bool IsError(this ITranslatableError payload) => !string.IsNullOrWhiteSpace(payload?.Code);

    public static T GetError<T>(this T payload, IPayloadWithError deviceContacts) where T : ITranslatableError
    {
        payload.Code = deviceContacts.Code;
        payload.Message = deviceContacts.Message;
        return payload;
    }

    public static void ThrowIfError(this ITranslatableError payload, ITranslator? translator = null)
    {
        if (!payload.IsError()) return;
        
        // No culture is passed, so a given translator uses Format, and without a translator the
        // message is the raw code. The payload is attached as Error.
        throw new MelneviaException(payload.Code, translator)
        {
            Error = payload
        };
    }
    
    public static void ThrowIfError(this ITranslatableError payload, IApp app)
    {
        if (!payload.IsError()) return;
        
        throw new MelneviaException(payload.Code, app.Translator)
        {
            Error = payload
        };
    }
}
