/*
 * Accepts an address only when it is not blank and MailAddress can parse it; any exception from
 * parsing makes the result false.
 */
using Melnevia.Chat.Base.Server.Abstractions;
using System.Net.Mail;

namespace SignIn.Server;

public class EmailValidator : IEmailValidator
{
    public bool IsEmailValid(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
            return false;

        try
        {
            MailAddress addr = new MailAddress(email);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
