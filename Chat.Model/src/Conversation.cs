using Melnevia.Chat.Abstraction.Base;

namespace Chat.Model;

/// <summary>
/// A stored chat. Entries list the lines in the order they were added; the texts themselves are
/// kept apart, as CommunicationLine records sharing the entry's Id.
/// </summary>
public class Conversation : BaseEntity
{
    public string Title { get; set; } = string.Empty;
    public List<Entry> Entries { get; set; } = [];
    public List<string> ApplicationIds { get; set; } = [];
}
