namespace Melnevia.Chat.Base.I18N;

public class TranslationSet
{
    /// <summary>
    /// The outer key is a culture name as given by CultureInfo.Name, e.g. "pl-PL". Entries for the
    /// invariant culture act as the fallback.
    /// </summary>
    public Dictionary<string, Translation> Translations { get; set; } = [];
}

public class Translation
{

    /// <summary>
    /// Key is term to be translated and value is the translation into the language being pointed by dictionary key
    /// </summary>
    public Dictionary<string, string> Entries { get; set; } = [];
}
