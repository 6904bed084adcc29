/*
 * Describes one offered culture: its code, a flag identifier and a translation key for its name.
 */
namespace Melnevia.Chat.Base;

public class CultureData
{
    public string Code { get; set; }= string.Empty;

    public string Flag { get; set; }=string.Empty;

    public string NameKey { get; set; }= string.Empty;
}
