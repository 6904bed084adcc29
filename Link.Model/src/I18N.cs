/*
 * Holds the built-in translation table for the link application. It is keyed first by culture name
 * (en-US, pl-PL) and then by entry key, and both cultures use the same set of keys.
 */
using Melnevia.Chat.Base.I18N;
#pragma warning disable 1591

public static class I18N
{
    /// <summary>
    /// Index initializers assign through the dictionary indexer, so a key listed twice keeps its
    /// last value without throwing. For example, Link.Client.LinkApp resolves to "Public Links App"
    /// in en-US. The description_0 entry contains a {0} placeholder, so it needs one argument when
    /// formatted.
    /// </summary>
    public static TranslationSet set = new TranslationSet
    {
        Translations = new Dictionary<string, Translation>
        {
            ["en-US"] = new Translation
                {
                    Entries = new Dictionary<string, string>
                    {
                        ["description_0"] = "This application is able to open links from internet in the form of {0}. If you click such link in internet browser it will allow you to see this in melnevia.",
                        ["Link.Client.LinkApp"] = "Public links application",
                        ["Link.Client.LinkApp"] = "Public Links App",
                        ["error"] = "Unkown Error",
                        ["notFound"] = "Not found",
                        ["signin"] = "Sign in",
                    }
                },
            ["pl-PL"] = new Translation
                {
                    Entries = new Dictionary<string, string>
                    {
                        ["description_0"] = "Ta aplikacja jest w stanie otwierać linki z internetu w formie {0}. Jeśli klikniesz taki link w przeglądarce internetowej, pozwoli ci to zobaczyć go w melnevia.",
                        ["Link.Client.LinkApp"] = "Aplikacja do publicznych linków",
                        ["Link.Client.LinkApp"] = "Aplikacja do publicznych linków",
                        ["error"] = "Nieznany błąd",
                        ["notFound"] = "Nie znaleziono",
                        ["signin"] = "Zaloguj się",
                    }
                }
        }
    };
}
