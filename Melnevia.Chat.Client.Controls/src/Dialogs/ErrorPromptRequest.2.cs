using Melnevia.Chat.Abstraction.Base;


namespace Melnevia.Chat.Client.Controls.Dialogs;
/// <summary>
/// Payload for prompting error
/// </summary>
public class ErrorPromptRequest : BasePayload
{
    /// <summary>
    /// The message
    /// </summary>
    public string Message { get; set; } = null!;
    /// <summary>
    /// The details
    /// </summary>
    public string Details { get; set; } = null!;
}
