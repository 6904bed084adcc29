/*
 * Payload type that adds no members of its own to BasePayload.
 */
using Melnevia.Chat.Abstraction.Base;

namespace Storage.Client;

public class StorageMainResult : BasePayload {
}
