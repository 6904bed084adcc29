/*
 * Payload with an error slot, whose D carries a list of strings.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads;

public class GetExistingUsersRequest : BasePayloadWithError<List<string>>
{
}
