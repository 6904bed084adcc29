/*
 * A plain data holder that pairs a tick count with an app ID and action name.
 */
namespace Melnevia.Chat.Client.Logic;

public class Schedule
{
    public long Ticks { get; set; }
    public string AppId { get; set; } = null!;
    public string ActionName { get; set; } = null!;
}
