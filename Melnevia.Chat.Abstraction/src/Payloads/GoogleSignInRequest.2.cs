/*
 * Payload carrying an optional ID token for Google sign-in; it is null when absent.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Abstraction.Payloads;

public class GoogleSignInRequest : BasePayload
{
    public string? IdToken { get; set; }
}
