// Stand-in for the mail sending of the Melnevia server program: no SMTP server can be had here,
// so each mail is written as a file into the outbox folder (Server:Outbox), where a tester reads
// it, e.g. the sign-in code.
using Melnevia.Chat.Abstraction.Server;
using Melnevia.Chat.Server.Logic.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace MelneviaServer;

public class OutboxEmailService(IOptions<ServerOptions> options, IOptions<EmailConfig> emailConfig, ILogger<OutboxEmailService> logger)
    : IEmailService
{
    public Task<bool> SendEmail(string email, string subject, string header, string htmlMessage, params object[] format)
        => SendEmail(email, emailConfig.Value.From, subject, header, true, htmlMessage, format);

    public async Task<bool> SendEmail(string email, string from, string subject, string header, bool useTemplate,
        string htmlMessage, params object[] format)
    {
        try
        {
            var body = string.Format(htmlMessage, format);
            if (useTemplate)
                body = $"<html><body><h1>{header}</h1>{body}</body></html>";

            var outbox = Path.GetFullPath(options.Value.Outbox);
            Directory.CreateDirectory(outbox);
            var file = Path.Combine(outbox, $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fffffff}-{email}.eml");
            await File.WriteAllTextAsync(file, $"From: {from}\nTo: {email}\nSubject: {subject}\nContent-Type: text/html; charset=utf-8\n\n{body}\n");
            logger.LogInformation("Mail to {Email} written to {File}", email, file);
            return true;
        }
        catch (Exception e)
        {
            logger.LogError(e, "Mail to {Email} could not be written", email);
            return false;
        }
    }
}
