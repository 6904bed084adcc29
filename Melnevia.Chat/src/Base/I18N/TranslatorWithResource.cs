/*
 * Translators that read strings from .NET resources through a ResourceManager. They return the key
 * in brackets when a string is missing or the lookup fails. TranslatorWithResource<T> chooses the
 * resource by the type T.
 */
using System.Globalization;
using System.Resources;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

public class TranslatorWithNamesResource : ITranslator
{
    private ResourceManager? _resource;

    /// <summary>
    /// Type.GetType finds only assembly-qualified names or types in the calling or core assembly.
    /// When it finds nothing, no resource is kept and every key comes back bracketed.
    /// </summary>
    public TranslatorWithNamesResource(string name)
    {
        var type = Type.GetType(name);

        if (type != null)
        {
            _resource = new ResourceManager(name, type.Assembly);
        }
        else
        {
            _resource = null;
        }
    }

    public TranslatorWithNamesResource(ResourceManager resource)
    {
        this._resource = resource;
    }

    /// <summary>
    /// Without a resource, every lookup gives the bracketed key.
    /// </summary>
    public TranslatorWithNamesResource()
    {
        this._resource = null;
    }

    public string this[string index] => GetTranslatedString(null, index);

    public string Format(string code, params object[] args)
    {
        var translatedString = GetTranslatedString(null, code);

        if (translatedString == null)
        {
            return code;
        }

        // string.Format throws FormatException when the text needs more arguments than were given,
        // and it is not caught here.
        return string.Format(translatedString, args);
    }

    public string FormatWithCulture(string? culture, string code, params object[] args)
    {
        var translatedString = GetTranslatedString(culture, code);

        if (translatedString == null)
        {
            return code;
        }

        return string.Format(translatedString, args);
    }

    public string ValueWithCulture(string? culture, string code)
    {
        return GetTranslatedString(culture, code) ?? code;
    }

    public string GetTranslatedString(string? culture, string translationKey)
    {
        CultureInfo? parsedCulture = null;

        // A null culture stays null, so ResourceManager uses the thread's current UI culture. A
        // rejected name uses the invariant resources.
        if (culture != null)
        {
            try
            {
                parsedCulture = new CultureInfo(culture);
            }
            catch (CultureNotFoundException)
            {
                parsedCulture = CultureInfo.InvariantCulture;
            }
        }

        string result;
        try
        {
            // GetString gives null for an absent key, which becomes "[key]". Exceptions, such as a
            // missing resource file, are caught below with the same result.
            result = _resource?.GetString(translationKey, parsedCulture) ?? $"[{translationKey}]";
        }
        catch
        {
            result = $"[{translationKey}]";
        }

        if (string.IsNullOrWhiteSpace(result))
        {
            return $"[{translationKey}]";
        }

        return result;
    }
}

public class TranslatorWithResource<T> : TranslatorWithNamesResource, ITranslator<T>
{
    public TranslatorWithResource() : base(GetResourceManager())
    {
    }

    /// <summary>
    /// For a T named App.Texts, this looks for the App.Texts resources in T's assembly and its
    /// satellite assemblies.
    /// </summary>
    private static ResourceManager GetResourceManager()
    {
        return new ResourceManager(typeof(T).FullName,
            typeof(T).Assembly);
    }
}
