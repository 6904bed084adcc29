namespace Chat.Model;

/// <summary>
/// One line of a conversation. Created is stamped when the entry is made.
/// </summary>
public class Entry
{
    public string Id { get; set; }
    public string AuthorId { get; set; }
    public DateTime Created { get; set; } = DateTime.Now;
    public string AltText { get; set; }
}
