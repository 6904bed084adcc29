/*
 * Fallback translator that returns each key unchanged and ignores culture and arguments; BaseApp
 * uses it when no translator is given.
 */
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

internal class EmptyTranslator : ITranslator
{
    public string this[string index] => index;

    public string Format(string code, params object[] args)
    {
        // Arguments are never substituted, so "Hello {0}" comes back exactly as given.
        return code;
    }

    public string FormatWithCulture(string culture, string code, params object[] args)
    {
        return code;
    }

    public string ValueWithCulture(string culture, string code)
    {
        return code;
    }
}
