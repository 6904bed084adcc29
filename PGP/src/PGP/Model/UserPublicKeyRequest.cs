/*
 * Request payload with no fields of its own beyond BasePayload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace PGP.Model;

public class UserPublicKeyRequest : BasePayload
{
}
