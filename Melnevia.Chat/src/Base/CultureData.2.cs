/*
 * Describes one selectable culture: its culture code, flag code and translation key for its
 * display name.
 */
namespace Melnevia.Chat.Base;

public class CultureData
{
    public string Code { get; set; } = string.Empty;

    public string Flag { get; set; } = string.Empty;

    public string NameKey { get; set; } = string.Empty;
}
