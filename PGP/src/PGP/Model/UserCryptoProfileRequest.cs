/*
 * Request payload whose only added data is a public key string.
 */
using Melnevia.Chat.Abstraction.Base;

namespace PGP.Model;

public class UserCryptoProfileRequest : BasePayload
{
    public string PublicKey { get; set; }
}
