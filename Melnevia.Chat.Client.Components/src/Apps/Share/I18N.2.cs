/*
 * Polish texts for the share app, keyed by the share action name and Send; no other culture has
 * entries here.
 */
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Client.Components.Apps.Share;

internal class I18N
{
    internal static TranslationSet set = new()
    {
        Translations = new()
        {
            ["pl-PL"] = new()
            {
                Entries = new()
                {
                    ["ShareApp.Share"] = "Udostępnij",
                    ["Send"] = "Wyślij",
                }
            },
        }
    };
}
