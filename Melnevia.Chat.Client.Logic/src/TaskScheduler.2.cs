/*
 * Runs a named application action on a repeating timer. The schedules list stops the same app and
 * action from being registered twice, and each Schedule becomes the state object passed to
 * RunAction by its own System.Threading.Timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;

using Microsoft.Extensions.Logging;

namespace Melnevia.Chat.Client.Logic;

public partial class TaskScheduler : ITaskScheduler
{
    private readonly IApplicationManager applicationManager;
    private readonly ILogger<TaskScheduler> logger;

    private readonly List<Schedule> schedules = new List<Schedule>();
    private readonly List<Timer> timers = new List<Timer>();
    public TaskScheduler(IApplicationManager applicationManager, ILogger<TaskScheduler> logger)
    {
        this.applicationManager = applicationManager;
        this.logger = logger;
    }

    public async Task EnableApplicationTask<TApp>(string actionName, int intervalMiliseconds) where TApp : IApp
    {
        var app = await applicationManager.GetApplication<TApp>();
        // Duplicates are found by app Id plus action name; a second call with another interval is
        // logged and ignored, and the first interval stays.
        if (schedules.Any(s => s.AppId == app.Id && s.ActionName == actionName))
        {
            logger.LogWarning("Schedule already added {0} {1}", app.Name, actionName);
            return;
        }
        var schedule = new Schedule { AppId = app.Id, ActionName = actionName, Ticks = intervalMiliseconds };
        schedules.Add(schedule);

        // A due time of 0 runs the action at once and then every intervalMiliseconds; keeping the
        // timer in timers holds a reference to it for as long as the scheduler lives.
        timers.Add(new Timer(RunAction, schedule, 0, intervalMiliseconds));
    }
}
