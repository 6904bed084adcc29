/*
 * Response payload that adds one public key string to BasePayloadWithError.
 */
using Melnevia.Chat.Abstraction.Base;

namespace PGP.Model;

public class UserPublicKeyResponse : BasePayloadWithError
{
   public string PublicKey { get; set; }
}
