/*
 * Result of a save: the base payload's error data plus the saved record's Id.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Client.Logic.LocalStore;
public class SaveResult : BasePayloadWithError, IPayloadWithErrorAndId
{

    public string Id { get; set; }
}
