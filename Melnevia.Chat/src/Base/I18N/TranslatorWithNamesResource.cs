/*
 * Translates keys through a .NET ResourceManager, built from a type name, passed in directly, or
 * left absent. With no manager, every lookup yields the key in brackets. A null culture lets
 * ResourceManager use the current UI culture. The Format methods call string.Format without a
 * guard, so a bad format string or too few arguments throws FormatException.
 */
using System.Globalization;
using System.Resources;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

public class TranslatorWithNamesResource : ITranslator
{
    private ResourceManager? _resource;
    
    public TranslatorWithNamesResource(string name)
    {
        // Returns null rather than throwing when the name is not found, which leaves _resource
        // null.
        var type = Type.GetType(name, false);

        if (type != null)
        {
            var ittype = typeof(TranslatorWithResource<>).MakeGenericType([type.GetType()]);

            // Uses the given name as the resource base name and looks it up in the type's
            // assembly.
            _resource = new ResourceManager(name, type.Assembly);
        }
    }
    
    public TranslatorWithNamesResource(ResourceManager resource)
    {
        _resource = resource;
    }

    public TranslatorWithNamesResource()
    {
    }

    public string this[string index]
    {
        get
        {
            // Returns the raw text without applying string.Format.
            var translation = GetTranslatedString(null, index);

            return translation;
        }
    }

    public string Format(string code, params object[] args)
    {
        var actualTranslation = GetTranslatedString(null, code);

        if (actualTranslation == null) return code;
        
        return string.Format(actualTranslation, args);
    }

    public string FormatWithCulture(string culture, string code, params object[] args)
    {
        var actualTranslation = GetTranslatedString(culture, code);

        if (actualTranslation == null) return code;

        return string.Format(actualTranslation, args);
    }

    public string ValueWithCulture(string culture, string code)
    {
        var actualTranslation = GetTranslatedString(culture, code);

        return actualTranslation ?? code;
    }

    public string GetTranslatedString(string? culture, string translationKey)
    {
        CultureInfo? cultureInfo = null;
        if (culture != null)
        {
            try
            {
                // Unknown culture names fall back to the invariant culture.
                cultureInfo = new CultureInfo(culture);
            }
            catch (CultureNotFoundException)
            {
                cultureInfo = CultureInfo.InvariantCulture;
            }
        }
        
        string translatedString;

        try
        {
            // A missing key makes GetString return null, which becomes "[key]"; a null cultureInfo
            // makes ResourceManager use CurrentUICulture.
            translatedString = _resource?.GetString(translationKey, cultureInfo) ?? "[" + translationKey + "]";
        }
        catch
        {
            // Resource loading failures such as a missing manifest resource also yield the
            // bracketed key.
            translatedString = "[" + translationKey + "]";
        }

        return string.IsNullOrWhiteSpace(translatedString) ? "[" + translationKey + "]" : translatedString;

    }
}
