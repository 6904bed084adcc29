/*
 * Sends email with trailing params format arguments; the shorter overload omits the sender and
 * template choice, and both return a success flag.
 */
using System.Threading.Tasks;

namespace Melnevia.Chat.Abstraction.Server;

public interface IEmailService
{
    Task<bool> SendEmail(string email,
        string from,
        string subject,
        string header,
        bool useTemplate,
        string htmlMessage,
        params object[] format);

    Task<bool> SendEmail(string email,
        string subject,
        string header,
        string htmlMessage,
        params object[] format);
}
