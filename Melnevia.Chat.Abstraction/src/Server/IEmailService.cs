/*
 * Sends an email built from a subject, a header, an HTML body and format arguments, and reports
 * success as a bool. The longer overload also takes a sender and a template flag.
 */
namespace Melnevia.Chat.Abstraction.Server;

public interface IEmailService
{
    Task<bool> SendEmail(string email, string from,
        string subject, 
        string header,
        bool useTemplate,
        string htmlMessage,
        params object[] format);

    Task<bool> SendEmail(string email, string subject, 
        string header, string htmlMessage, params object[] format);
}
