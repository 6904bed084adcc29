/*
 * Starts the client in two phases. FirstInit may run only once: it stores the command-line
 * arguments in SystemService and initializes the application manager, logging any failure instead
 * of rethrowing it. SecondInit reads those stored arguments, so it belongs after FirstInit. It
 * connects, loads the session, runs the installer app's user-application install and then any
 * workflow named on the command line. Each step has its own try block, so a failure shows an error
 * dialog without stopping later steps. Finally it subscribes to workflow files received by the URL
 * handler, and later calls return immediately.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Client.Logic;
using Workflow.Client;

namespace Melnevia.Chat.Client.Components.Logic;

public class AutoStart(
    ClientConnectionService connectionService,
    IDialogService dialog,
    ISessionService sessionService,
    IApplicationManager applicationManager,
    IApplicationRunner applicationRunner,
    ILogger<AutoStart> logger,
    SystemService systemService,
    UrlHandlerService urlHandlerService,
    IInstanceInfo instanceInfo) : IAutoStart
{
    private bool _firstInitDone = false;
    private bool _secondInit = false;

    public async Task FirstInit(string[] commandLineArguments)
    {
        if (_firstInitDone)
        {
            // Unlike SecondInit, a repeated call throws rather than returning quietly.
            throw new InvalidOperationException("FirstInit already done");
        }

        systemService.Init(commandLineArguments);

        try
        {
            await applicationManager.Init();
        }
        catch (Exception exc)
        {
            logger.LogError(exc, "Failed to initialize application manager " + exc.Message);
        }
        // The flag is set even when the application manager failed, so a retry throws instead of
        // trying again.
        _firstInitDone = true;
    }

    public async Task SecondInit()
    {
        if (_secondInit)
        {
            return;
        }
        //Do not check if signedIn -> Connection info still needed for authentication
        try
        {
            await connectionService.Init();
        }
        catch (Exception exc)
        {
            dialog.Error(exc);
        }
        try
        {
            await sessionService.LoadSession();
        }
        catch (Exception exc)
        {
            dialog.Error(exc);
        }
        try
        {
            await applicationRunner.RunAction("Installer.Client.InstallerApp", "InstallUserApplications", null);
        }
        catch (Exception exc)
        {
            dialog.Error(exc);
        }
        try
        {
            var args = systemService.Arguments;
            await RunArgsAction(args);
        }
        catch (Exception exc)
        {
            dialog.Error(exc);
        }

        // This subscription is added only on the first completed SecondInit, because the flag set
        // below makes later calls return early.
        urlHandlerService.WorkflowFileReceived += (path) =>
        {
            Task.Run(async () =>
            {//run this seperated, else workflows with a ask intercator will block itself, will have to use http connections for intercation then
                try
                {
                    await WorkflowApp.RunWorkflowCommand(path, logger, applicationRunner);
                }
                catch (Exception exc)
                {
                    dialog.Error(exc);
                }
            });
        };

        _secondInit = true;
    }

    private async Task RunArgsAction(string[] args)
    {
        // Index 0 holds the program path, so ["app", "workflow", "job.wf"] runs the workflow in
        // job.wf. A lone program path does nothing.
        if (args != null && args.Length > 1)
        {
            var action = args[1];
            if (action == "workflow")
            {
                await WorkflowApp.RunWorkflowCommand(args[2], logger, applicationRunner);
            }
            else
            {
                // SecondInit catches this and shows it in an error dialog.
                throw new MelneviaException("Unknown autorun application: " + action);
            }
        }
    }
}
