/*
 * Request payload whose data is a list of strings; it adds nothing beyond its base type.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Client;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Contacts.Client.Payloads
{
	public class GetExistingUsersRequest : BasePayloadWithError<List<string>>
	{
		public GetExistingUsersRequest() : base() { }
	}
}
