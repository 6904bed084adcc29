/*
 * Translates keys from an in-memory TranslationSet keyed by culture name. A missing key falls back
 * to the invariant culture's entries and then to the key in brackets. The Format variants look the
 * value up and fill in arguments with string.Format.
 */
using System.Globalization;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

public class StaticTranslator(TranslationSet? translationSet = null) : ITranslator
{
    /// <summary>
    /// A missing set becomes an empty one, so every lookup then yields the bracketed key.
    /// </summary>
    private readonly TranslationSet _translationSet = translationSet ?? new TranslationSet();

    public string this[string index] => Format(index);

    public string Format(string code, params object[] args)
    {
        return FormatWithCurrentCulture(null, code, args);
    }

    public string FormatWithCulture(string? culture, string code, params object[] args)
    {
        return FormatWithCurrentCulture(culture, code, args);
    }

    public string ValueWithCulture(string culture, string code)
    {
        return GetTranslatedString(culture, code);
    }

    /// <summary>
    /// Arguments are applied only if the translated text accepts them. On a FormatException, for
    /// example "{1}" with one argument, the unformatted text is returned.
    /// </summary>
    public string FormatWithCurrentCulture(string? culture, string code, params object[] args)
    {
        var value = GetTranslatedString(culture, code);

        try
        {
            return string.Format(value, args);
        }
        catch (FormatException)
        {
            return value;
        }
    }

    public string GetTranslatedString(string? culture, string translationKey)
    {
        string resolvedCulture;

        // A null culture means the calling thread's formatting culture. A name that CultureInfo
        // rejects is looked up as invariant.
        if (culture == null)
        {
            resolvedCulture = Thread.CurrentThread.CurrentCulture.Name;
        }
        else
        {
            try
            {
                new CultureInfo(culture);
                resolvedCulture = culture;
            }
            catch (CultureNotFoundException)
            {
                resolvedCulture = CultureInfo.InvariantCulture.Name;
            }
        }

        string result;
        try
        {
            // Example: for culture "pl-PL" and key "save", if pl-PL lacks the key but the
            // invariant entries have it, the invariant text is returned; if both lack it, the
            // result is "[save]".
            if (_translationSet.Translations.TryGetValue(resolvedCulture, out var translation) &&
                translation.Entries.TryGetValue(translationKey, out var found))
            {
                result = found;
            }
            else if (resolvedCulture != CultureInfo.InvariantCulture.Name &&
                     _translationSet.Translations.TryGetValue(CultureInfo.InvariantCulture.Name,
                         out var invariantTranslation) &&
                     invariantTranslation.Entries.TryGetValue(translationKey, out var invariantFound))
            {
                result = invariantFound;
            }
            else
            {
                result = $"[{translationKey}]";
            }
        }
        catch
        {
            result = $"[{translationKey}]";
        }

        // An empty or blank translation is treated as missing.
        if (string.IsNullOrWhiteSpace(result))
        {
            return $"[{translationKey}]";
        }

        return result;
    }
}
