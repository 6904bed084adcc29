/*
 * Result of a code check: user id, display name, auth token and expiry, or an error code and
 * message.
 */
namespace Melnevia.Chat.Abstraction.Payloads;
using Base;

public class VerifyTokenResponse : BasePayloadWithError
{
    public string LoggedUserId { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string AuthToken { get; set; } = string.Empty;
    public DateTimeOffset? Expires { get; set; }
}
