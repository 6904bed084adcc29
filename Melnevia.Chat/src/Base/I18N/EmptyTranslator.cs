/*
 * Used when an app supplies no translator: every lookup and format returns the key unchanged and
 * ignores culture and arguments.
 */
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Base.I18N;

internal class EmptyTranslator : ITranslator
{
    public string this[string index] => index;

    public string Format(string code, params object[] args) => code;

    public string FormatWithCulture(string culture, string code, params object[] args) => code;

    public string ValueWithCulture(string culture, string code) => code;
}
