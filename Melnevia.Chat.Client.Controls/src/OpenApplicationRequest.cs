/*
 * Payload carrying the application, action and chat ids that DialogService sends with an
 * OpenApplication notification.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Controls
{
    public class OpenApplicationRequest : BasePayload
    {
        public string? ApplicationId { get; set; }

        public string? ActionName { get; set; }

        public string? ChatId { get; set; }
    }
}
