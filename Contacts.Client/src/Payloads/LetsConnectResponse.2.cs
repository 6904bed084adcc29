/*
 * Response payload with no fields of its own; it carries only what its error-capable base holds.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Models.Entities;
using Melnevia.Chat.Common;
using Melnevia.Chat.Client.Common;

namespace Contacts.Client.Payloads
{
	public class LetsConnectResponse : BasePayloadWithError
	{
	}
}
