using Melnevia.Chat.Base.I18N;
using System.Collections.Generic;

namespace Melnevia.Chat.Client.Components.Apps.Share
{
    /// <summary>
    /// Static translation table for the share app, with Polish (pl-PL) entries for the
    /// ShareApp.Share and Send keys. ShareApp builds its StaticTranslator from this set.
    /// </summary>
    internal class I18N
    {
        internal static TranslationSet set = new TranslationSet
        {
            Translations = new Dictionary<string, Translation>
            {
                ["pl-PL"] = new Translation
                {
                    Entries = new Dictionary<string, string>
                    {
                        ["ShareApp.Share"] = "Udostępnij",
                        ["Send"] = "Wyślij",
                    }
                }
            }
        };
    }
}
