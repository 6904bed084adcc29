/*
 * Holds the sign-in server's user-facing strings as one static TranslationSet, keyed first by
 * culture name and then by message key. The en-US and pl-PL cultures define the same fifteen keys,
 * so a key found in one is also found in the other. The entries cover sign-in errors, the email
 * that delivers an access code, token check failures and Google sign-in failures.
 */
using Melnevia.Chat.Base.I18N;

namespace SignIn.Server;

/// <summary>
/// TokenEmailHtml in each culture is a composite format template. Its single placeholder {0} takes
/// the authentication code and is shown in bold. When the template is filled with string.Format,
/// any literal brace added to the markup must be doubled as {{ or }}, or formatting throws a
/// FormatException.
/// </summary>
public static class I18N
{
    /// <summary>
    /// The field's initializer builds the set when the class is first used. Both dictionary levels
    /// use the default string comparer, which is ordinal and case-sensitive. Culture names such as
    /// en-US and message keys such as TokenExpired must therefore match exactly. Any new key should
    /// be added to both cultures to keep their key sets equal.
    /// </summary>
    public static TranslationSet SignInSet = new ()
    {
        Translations = new Dictionary<string, Translation>
        {
            ["en-US"] = new ()
            {
                Entries = new Dictionary<string, string>
                {
                    ["NotAuthenticated"] = "User is not authenticated",
                    ["SignInEmailNotProvided"] = "Email not provided",
                    ["SignInEmailNotValid"] = "Email is incorrect",
                    ["SignInServerError"] = "Login error",
                    ["SignInUserNotFound"] = "User not found",
                    ["TokenEmailHeader"] = "Melnevia access token",
                    ["TokenEmailHtml"] = "<p>Hi,</p>\r\n\r\n<p>Please find your unique authentication code below:</p>\r\n\r\n<p style=\"font-size: 24px; font-weight: bold;\">{0}</p>\r\n\r\n<p>To access your account, simply enter this code when prompted during the login process. Please note that this code is only valid for a limited time and should not be shared with anyone.</p>\r\n\r\n<p>If you have any questions or concerns regarding your authentication code or the login process, please do not hesitate to contact our support team at <a href=\"mailto:support@chat.example\">support@chat.example</a>.</p>",
                    ["TokenEmailNotValid"] = "Email is incorrect",
                    ["TokenEmailSubject"] = "Access token",
                    ["TokenEmptyEmail"] = "Email not provided",
                    ["TokenExpired"] = "Token is expired",
                    ["TokenNotValid"] = "Token is not valid",
                    ["TokenUserNotFound"] = "User not exists",
                    ["GoogleTokenMissing"] = "Google token is missing",
                    ["GoogleTokenInvalid"] = "Google sign-in failed",
                }
            },
            ["pl-PL"] = new ()
            {
                Entries = new()
                {
                    ["NotAuthenticated"] = "Użytkownik nie jest zalogowany",
                    ["SignInEmailNotProvided"] = "Brak emaila",
                    ["SignInEmailNotValid"] = "Email jest niepoprawny",
                    ["SignInServerError"] = "Błąd logowania",
                    ["SignInUserNotFound"] = "Użytkownik nie istnieje",
                    ["TokenEmailHeader"] = "Melnevia token",
                    ["TokenEmailHtml"] = "<p>Cześć,</p>\r\n<p>Poniżej znajduje się Twój unikalny kod uwierzytelniający:</p>\r\n<p style=\"font-size: 24px; font-weight: bold;\">{0}</p>\r\n<p>Aby uzyskać dostęp do swojego konta, wystarczy wpisać ten kod, gdy zostaniesz o to poproszony w trakcie procesu logowania. Należy pamiętać, że ten kod jest ważny tylko przez ograniczony czas i nie powinien być udostępniany nikomu.</p>\r\n<p>Jeśli masz jakiekolwiek pytania lub wątpliwości dotyczące swojego kodu uwierzytelniającego lub procesu logowania, nie wahaj się skontaktować z naszym zespołem wsparcia pod adresem <a href=\"mailto:support@chat.example\">support@chat.example</a>.</p>\r\n",
                    ["TokenEmailNotValid"] = "Email jest niepoprawny",
                    ["TokenEmailSubject"] = "Token dostępowy",
                    ["TokenEmptyEmail"] = "Brak emaila",
                    ["TokenExpired"] = "Token wygasł",
                    ["TokenNotValid"] = "Zły token",
                    ["TokenUserNotFound"] = "Użytkownik nie istnieje",
                    ["GoogleTokenMissing"] = "Brak tokenu Google",
                    ["GoogleTokenInvalid"] = "Logowanie Google nie powiodło się",
                }
            },
        }
    };

}
