/*
 * Holds every sign-in text as one TranslationSet keyed by culture name, with an English and a
 * Polish Translation. Both cultures define the same fifteen keys, so a text found for one culture
 * also exists for the other. The static constructor points an empty-string culture name at the
 * English entry. C# runs static field initializers before the static constructor body, so
 * SignInSet is already filled when that alias is added.
 */
using System.Collections.Generic;
using Melnevia.Chat.Base.I18N;

namespace SignIn.Server;

/// <summary>
/// SignInSet is a public static field, not a read-only one, so code elsewhere can add cultures or
/// entries after the initializer and the static constructor have run.
/// </summary>
public static class I18N
{
    /// <summary>
    /// A culture with no texts of its own (the invariant culture of a host without LANG among
    /// them) falls back to the invariant entries: the English ones.
    /// </summary>
    static I18N() => SignInSet.Translations[""] = SignInSet.Translations["en-US"];

    /// <summary>
    /// The dictionaries are built with collection initializers, which call Add, so a key repeated
    /// within one culture throws while the type initializes and makes every use of I18N fail.
    /// TokenEmailHtml is a raw string literal holding an HTML body with a single {0} placeholder
    /// for the code. The body has no other braces, since its style attribute uses none, so a
    /// composite-format call can fill {0} without escaping. The Polish body ends with an extra line
    /// break that the English one lacks.
    /// </summary>
    public static TranslationSet SignInSet = new()
    {
        Translations = new Dictionary<string, Translation>()
        {
            {
                "en-US",
                new Translation()
                {
                    Entries = new Dictionary<string, string>()
                    {
                        { "NotAuthenticated" , "User is not authenticated" },

                        { "SignInEmailNotProvided", "Email not provided" },
                        { "SignInEmailNotValid", "Email is incorrect" },
                        { "SignInServerError", "Login error" },
                        { "SignInUserNotFound", "User not found" },

                        { "TokenEmailHeader" , "Melnevia access token"},
                        { "TokenEmailHtml", """
<p>Hi,</p>

<p>Please find your unique authentication code below:</p>

<p style="font-size: 24px; font-weight: bold;">{0}</p>

<p>To access your account, simply enter this code when prompted during the login process. Please note that this code is only valid for a limited time and should not be shared with anyone.</p>

<p>If you have any questions or concerns regarding your authentication code or the login process, please do not hesitate to contact our support team at <a href="mailto:support@chat-support.example">support@chat-support.example</a>.</p>
""" },
                        { "TokenEmailNotValid" , "Email is incorrect"},
                        { "TokenEmailSubject", "Access token" },
                        { "TokenEmptyEmail" , "Email not provided"},
                        { "TokenExpired" , "Token is expired"},
                        { "TokenNotValid" , "Token is not valid"},
                        { "TokenUserNotFound" , "User not exists"}

                        ,{ "GoogleTokenMissing", "Google token is missing" }
                        ,{ "GoogleTokenInvalid", "Google sign-in failed" }
                    }
                }
            },
            {
                "pl-PL",
                new Translation()
                {
                    Entries = new Dictionary<string, string>()
                    {
                        { "NotAuthenticated" , "Użytkownik nie jest zalogowany" },

                        { "SignInEmailNotProvided", "Brak emaila" },
                        { "SignInEmailNotValid", "Email jest niepoprawny" },
                        { "SignInServerError", "Błąd logowania" },
                        { "SignInUserNotFound", "Użytkownik nie istnieje" },

                        { "TokenEmailHeader" , "Melnevia token"},
                        { "TokenEmailHtml", """
<p>Cześć,</p>
<p>Poniżej znajduje się Twój unikalny kod uwierzytelniający:</p>
<p style="font-size: 24px; font-weight: bold;">{0}</p>
<p>Aby uzyskać dostęp do swojego konta, wystarczy wpisać ten kod, gdy zostaniesz o to poproszony w trakcie procesu logowania. Należy pamiętać, że ten kod jest ważny tylko przez ograniczony czas i nie powinien być udostępniany nikomu.</p>
<p>Jeśli masz jakiekolwiek pytania lub wątpliwości dotyczące swojego kodu uwierzytelniającego lub procesu logowania, nie wahaj się skontaktować z naszym zespołem wsparcia pod adresem <a href="mailto:support@chat-support.example">support@chat-support.example</a>.</p>

""" },
                        { "TokenEmailNotValid" , "Email jest niepoprawny"},
                        { "TokenEmailSubject", "Token dostępowy" },
                        { "TokenEmptyEmail" , "Brak emaila"},
                        { "TokenExpired" , "Token wygasł"},
                        { "TokenNotValid" , "Zły token"},
                        { "TokenUserNotFound" , "Użytkownik nie istnieje"}

                        ,{ "GoogleTokenMissing", "Brak tokenu Google" }
                        ,{ "GoogleTokenInvalid", "Logowanie Google nie powiodło się" }
                    }
                }
            }
        }
    };
}
