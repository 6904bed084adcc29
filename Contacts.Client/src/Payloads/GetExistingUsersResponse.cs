/*
 * Payload with an error slot, whose D returns a list of strings.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Users;

namespace Contacts.Client.Payloads;

public class GetExistingUsersResponse : BasePayloadWithError<List<string>>
{
    
}
