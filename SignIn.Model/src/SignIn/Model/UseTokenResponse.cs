/*
 * Response type with no members of its own, relying entirely on BasePayloadWithError.
 */
using Melnevia.Chat.Abstraction.Base;

namespace SignIn.Model
{
    public class UseTokenResponse:BasePayloadWithError
    {
        
    }
}
