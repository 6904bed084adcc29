namespace Diagnostics;

/// <summary>
/// Resource class of the diagnostics texts (Translations.resx); ITranslator&lt;Translations&gt; reads them.
/// </summary>
public class Translations
{
}
