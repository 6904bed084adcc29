/*
 * Holds one static translation set with a single pl-PL culture whose entries map lookup keys to
 * Polish display strings.
 */
using Melnevia.Chat.Base.I18N;

namespace AppManager.Model;

public class I18N
{
    /// <summary>
    /// A single static instance, shared by every caller of this class.
    /// </summary>
    public static TranslationSet set = new TranslationSet
    {
        Translations = new()
        {
            { "pl-PL", new Translation
                {
                    Entries = new()
                    {
                        { "AppManager.Client.AppManagerApp", "Menedżer Aplikacji" },
                        { "Send", "Wyślij" },
                    }
                }
            }
        }
    };
}
