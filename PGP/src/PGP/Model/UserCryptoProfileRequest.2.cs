/*
 * Request payload carrying a user's public key; its response adds no fields beyond its base.
 */
using Melnevia.Chat.Abstraction.Base;

namespace PGP.Model;

public class UserCryptoProfileRequest() : BasePayload
{
    public string PublicKey { get; set; } = null!;
}

public class UserCryptoProfileResponse() : BasePayloadWithError;
