/*
 * Defines a request payload with no members of its own; all its data comes from
 * BasePayloadWithError.
 */
using Melnevia.Chat.Abstraction.Base;

namespace SignIn.Model;

public class UseTokenRequest : BasePayloadWithError
{
  
}
