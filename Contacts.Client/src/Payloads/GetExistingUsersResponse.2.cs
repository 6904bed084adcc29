/*
 * Response payload carrying a list of strings, or an error from its base.
 */
using System.Collections.Generic;
using Melnevia.Chat.Abstraction.Base;

namespace Contacts.Client.Payloads
{
	public class GetExistingUsersResponse : BasePayloadWithError<List<string>>
	{
		public GetExistingUsersResponse() : base() { }
	}
}
