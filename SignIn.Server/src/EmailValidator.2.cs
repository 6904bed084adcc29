/*
 * Treats an address as valid only when it is not blank and System.Net.Mail.MailAddress parses it
 * without throwing.
 */
using Melnevia.Chat.Base.Server.Abstractions;

namespace SignIn.Server;

public class EmailValidator : IEmailValidator
{
    public bool IsEmailValid(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
            return false;

        try
        {
            _ = new System.Net.Mail.MailAddress(email);
        }
        catch
        {
            return false;
        }

        return true;
    }
}
