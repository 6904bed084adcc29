/*
 * Stored public link: its owner, an optional url and culture, and an action with its key/value
 * arguments.
 */
using Melnevia.Chat.Abstraction.Base;
using Melnevia.Chat.Abstraction;
namespace Link.Model;

public class PublicLink : BaseEntity
{
    public string Owner { get; set; } = string.Empty;
    public string? Url { get; set; }
    public string? Culture { get; set; }
    public MelneviaAction? Action { get; set; }
    public List<KV> Arguments { get; set; } = [];
}
