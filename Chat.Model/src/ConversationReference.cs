namespace Chat.Model;

/// <summary>
/// A conversation as listed: its Id and the title shown as Name.
/// </summary>
public class ConversationReference
{
    public string? Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
