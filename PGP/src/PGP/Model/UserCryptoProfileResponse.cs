/*
 * Response payload that adds nothing beyond what BasePayloadWithError holds.
 */
using Melnevia.Chat.Abstraction.Base;

namespace PGP.Model;

public class UserCryptoProfileResponse : BasePayloadWithError
{
   
}
