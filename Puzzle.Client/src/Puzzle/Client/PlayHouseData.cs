using Melnevia.Chat.Abstraction.Base;

namespace Puzzle.Client;

/// <summary>
/// Data structure for Play House configuration.
/// </summary>
public class PlayHouseData : BasePayload
{
    /// <summary>
    /// Gets or sets the friendly name for the link.
    /// </summary>
    public string Name { get; set; } = string.Empty;
}
