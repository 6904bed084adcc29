using Microsoft.Extensions.Logging;

using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Logic;

public partial class TaskScheduler(IApplicationManager applicationManager, IApplicationRunner applicationRunner, ILogger<TaskScheduler> logger) : ITaskScheduler
{
    private readonly List<Schedule> schedules = [];

    public async Task EnableApplicationTask<TApp>(string actionName, int intervalMiliseconds) where TApp : IApp
    {
        var app = await applicationManager.GetApplication<TApp>();

        // An app and action pair is registered at most once; a repeat only logs a warning.
        if (schedules.Any(s => s.AppId == app.Id && s.ActionName == actionName))
        {
            logger.LogWarning("Schedule already added {0} {1}", app.Name, actionName);
            return;
        }

        var scheduler = new Schedule()
        {
            AppId = app.Id,
            ActionName = actionName,
            Ticks = intervalMiliseconds
        };
        schedules.Add(scheduler);

        // A due time of 0 runs RunAction at once, then every intervalMiliseconds, with this
        // Schedule as its state. The timer is kept, so it is not collected and can be stopped.
        timers[scheduler] = new Timer(RunAction, scheduler, 0, intervalMiliseconds);
    }
}
