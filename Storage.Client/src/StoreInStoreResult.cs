/*
 * Outcome of a store request. Success defaults to false, and Id stays empty until it is set.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Payloads;

namespace Storage.Client;

public class StoreInStoreResult : BasePayloadWithError, IPayloadWithErrorAndId {
    public bool Success { get; set; } = false;
    public string Id { get; set; } = string.Empty;
}
