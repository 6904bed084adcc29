/*
 * Payload with an error slot and no data of its own.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads;

public class LetsConnectResponse : BasePayloadWithError
{
}
