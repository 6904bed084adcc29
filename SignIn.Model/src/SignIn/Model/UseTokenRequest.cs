/*
 * Request type that adds no members and takes everything it carries from BasePayloadWithError.
 */
using Melnevia.Chat.Abstraction.Base;

namespace SignIn.Model
{
    public class UseTokenRequest:BasePayloadWithError
    {
    }
}
