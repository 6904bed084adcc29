/*
 * Payload pairing the inherited error fields with an Id that stays null until assigned.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Server.Logic
{
    public class StoreResult : BasePayloadWithError, IPayloadWithErrorAndId
    {
        public string Id { get; set; } = null;
    }
}
