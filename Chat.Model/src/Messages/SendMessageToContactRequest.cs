using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model.Messages;

/// <summary>
/// Sends MessagePayload to the contact MelneviaId in their conversation with the sender.
/// MessagePayload is any JSON value, so an envelope of any payload converts into it.
/// </summary>
public class SendMessageToContactRequest : BasePayload
{
    public string MelneviaId { get; set; } = string.Empty;
    public object? MessagePayload { get; set; }
}
