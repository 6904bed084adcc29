/*
 * Request with no fields of its own, whose response carries a public key that may be null.
 */
using Melnevia.Chat.Abstraction.Base;

namespace PGP.Model;

public class UserPublicKeyRequest() : BasePayload;

public class UserPublicKeyResponse() : BasePayloadWithError
{
    public string? PublicKey { get; set; }
}
