/*
 * Payload carrying a list of UserLink entries, each giving a type, description, id, url and
 * optional action.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;

public class LinkList : BasePayload<List<UserLink>>
{
}

public class UserLink
{
    public string Type { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Id { get; set; }
    public string Url { get; set; }
    public MelneviaAction? Action { get; set; }
}
