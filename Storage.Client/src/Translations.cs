namespace Storage.Client;

/// <summary>
/// Resource class of the storage texts (Translations.resx); ITranslator&lt;Translations&gt; reads them.
/// </summary>
public class Translations
{
}
