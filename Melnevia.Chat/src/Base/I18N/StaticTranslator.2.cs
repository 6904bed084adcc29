/*
 * Translates keys from an in-memory TranslationSet keyed first by culture name and then by key. A
 * lookup tries the requested culture, then the invariant culture's entries, and otherwise returns
 * the key in brackets. The found text is then passed through string.Format, and formatting errors
 * return the unformatted text instead of throwing.
 */
using System.Globalization;
using System.Resources;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

public class StaticTranslator : ITranslator
{
    private readonly TranslationSet _translationSet;

    public StaticTranslator(TranslationSet? translationSet = null)
    {
        _translationSet = translationSet ?? new TranslationSet();
    }

    /// <summary>
    /// Has no arguments, so text such as "{0} items" makes string.Format throw FormatException, and
    /// the raw text is returned.
    /// </summary>
    public string this[string index] => Format(index);

    public string Format(string code, params object[] args)
    {
        return FormatWithCurrentCulture(null, code, args);
    }

    public string FormatWithCulture(string culture, string code, params object[] args)
    {
        return FormatWithCurrentCulture(culture, code, args);
    }

    public string ValueWithCulture(string culture, string code)
    {
        return GetTranslatedString(culture, code);
    }

    /// <summary>
    /// A null culture means the calling thread's current culture.
    /// </summary>
    public string FormatWithCurrentCulture(string? culture, string code, params object[] args)
    {
        var result = GetTranslatedString(culture, code);

        try
        {
            // "Hi {0}" with the argument 5 gives "Hi 5"; "Hi {1}" with one argument throws
            // FormatException, which the catch below handles.
            return string.Format(result, args);
        }
        catch (FormatException)
        {
            return result;
        }
    }

    public string GetTranslatedString(string? culture, string translationKey)
    {
        string actualCulture;

        if (culture == null)
        {
            actualCulture =  Thread.CurrentThread.CurrentCulture.Name;
        }
        else
        {
            try
            {
                // The CultureInfo is built only to validate the name; unknown names fall back to
                // the invariant culture's entries.
                var _ = new CultureInfo(culture);
                actualCulture = culture;
            }
            catch (CultureNotFoundException)
            {
                actualCulture = CultureInfo.InvariantCulture.Name;
            }
        }
        
        string translatedString;

        try
        {
            // Matches culture names exactly, so "pl-PL" does not fall back to a "pl" set, only to
            // the invariant set.
            if (_translationSet.Translations.TryGetValue(actualCulture, out var foundTranslation)
                && foundTranslation.Entries.TryGetValue(translationKey, out var foundValue))
            {
                translatedString = foundValue;
            }
            else if (actualCulture != CultureInfo.InvariantCulture.Name
                     && _translationSet.Translations.TryGetValue(CultureInfo.InvariantCulture.Name, out var defaultTranslation)
                     && defaultTranslation.Entries.TryGetValue(translationKey, out var defaultValue))
            {
                translatedString = defaultValue;
            }
            else
            {
                // A missing key yields "[greeting]" for the key "greeting".
                translatedString = "[" + translationKey + "]";
            }
        }
        catch
        {
            translatedString = "[" + translationKey + "]";
        }

        // Blank or whitespace-only translations are also replaced by the bracketed key.
        return string.IsNullOrWhiteSpace(translatedString) ? "[" + translationKey + "]" : translatedString;
    }
}

/// <summary>
/// Maps a culture name to its translations.
/// </summary>
public class TranslationSet
{
    public Dictionary<string, Translation> Translations { get; set; } = new();
}

/// <summary>
/// Maps a translation key to its text.
/// </summary>
public class Translation
{
    public Dictionary<string, string> Entries { get; set; } = new();
}
