/*
 * One recurring app action; TaskScheduler puts the interval in milliseconds into Ticks.
 */
namespace Melnevia.Chat.Client.Logic;
public class Schedule
{
    public string AppId { get; set; }
    public string ActionName { get; set; }
    public long Ticks { get; set; }
}
