/*
 * Response payload whose D lists the stored lines of the requested entries.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

public class EntriesPayloadsResponse : BasePayload<List<CommunicationLine>>
{
}
