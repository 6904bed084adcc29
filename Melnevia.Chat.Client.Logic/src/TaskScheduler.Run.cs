using Microsoft.Extensions.Logging;

using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Client.Logic;

public partial class TaskScheduler
{
    private readonly Dictionary<Schedule, Timer> timers = [];

    public async Task DisableApplicationTask<TApp>(string actionName) where TApp : IApp
    {
        var app = await applicationManager.GetApplication<TApp>();
        var schedule = schedules.FirstOrDefault(s => s.AppId == app.Id && s.ActionName == actionName);

        if (schedule == null)
        {
            logger.LogWarning("Schedule not found {0} {1}", app.Name, actionName);
            return;
        }

        schedules.Remove(schedule);
        if (timers.Remove(schedule, out var timer))
            await timer.DisposeAsync();
    }

    /// <summary>
    /// Timer callback: runs the scheduled action of the app with no argument. A failure is logged,
    /// and the next tick runs it again.
    /// </summary>
    private async void RunAction(object? state)
    {
        var schedule = (Schedule)state!;

        try
        {
            var app = applicationManager.GetApplication(schedule.AppId);
            await applicationRunner.RunAction(app.Name, schedule.ActionName, null);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Scheduled action failed {0} {1}", schedule.AppId, schedule.ActionName);
        }
    }
}
