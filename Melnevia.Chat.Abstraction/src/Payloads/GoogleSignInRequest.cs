/*
 * Sign-in request carrying a Google ID token.
 */
namespace Melnevia.Chat.Abstraction.Payloads;
using Base;

public class GoogleSignInRequest : BasePayload
{
    public string IdToken { get; set; }
}
