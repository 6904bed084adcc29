namespace SDK.Model;

/// <summary>
/// Resource class of the SDK texts: Translations.resx beside it is embedded under this class's
/// full name, the base name its translator reads.
/// </summary>
public class Translations
{
}
