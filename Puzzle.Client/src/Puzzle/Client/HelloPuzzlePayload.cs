using Melnevia.Chat.Abstraction.Base;

namespace Puzzle.Client;

/// <summary>
/// Payload for Hello Puzzle action.
/// </summary>
public class HelloPuzzlePayload : BasePayload
{
    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    public string Message { get; set; } = string.Empty;
}
