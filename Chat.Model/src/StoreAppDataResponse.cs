using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction.Payloads;

namespace Chat.Model;

/// <summary>
/// Id of the stored entity, or the error that kept it from being stored.
/// </summary>
public class StoreAppDataResponse : BasePayloadWithError, IPayloadWithErrorAndId
{
    public string Id { get; set; } = string.Empty;
}
