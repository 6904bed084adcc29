/*
 * Runs the client's startup in two stages. FirstInit records the command-line arguments and
 * initializes the application manager; a failure there is logged, and a second call throws.
 * SecondInit connects, loads the session, runs the installer action, runs any workflow named in
 * the arguments, and subscribes to workflow files received through the URL handler. Each
 * SecondInit step catches its own failure and shows it as an error dialog, so the later steps
 * still run. SecondInit reads the arguments that FirstInit stored in SystemService.
 */
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Logic;
using Workflow.Client;

namespace Melnevia.Chat.Client.Components.Logic;

public class AutoStart : IAutoStart
{
    private readonly ClientConnectionService _connectionService;
    private readonly IDialogService _dialog;
    private readonly ISessionService _sessionService;
    private readonly IApplicationManager _applicationManager;
    private readonly IApplicationRunner _applicationRunner;
    private readonly ILogger<AutoStart> _logger;
    private readonly SystemService _systemService;
    private readonly UrlHandlerService _urlHandlerService;
    private readonly IInstanceInfo instanceInfo;
    private bool _firstInitDone;
    private bool _secondInit;

    public AutoStart(ClientConnectionService connectionService, IDialogService dialog, ISessionService sessionService, IApplicationManager applicationManager, IApplicationRunner applicationRunner, ILogger<AutoStart> logger, SystemService systemService, UrlHandlerService urlHandlerService, IInstanceInfo instanceInfo)
    {
        _connectionService = connectionService;
        _dialog = dialog;
        _sessionService = sessionService;
        _applicationManager = applicationManager;
        _applicationRunner = applicationRunner;
        _logger = logger;
        _systemService = systemService;
        _urlHandlerService = urlHandlerService;
        this.instanceInfo = instanceInfo;
        _firstInitDone = false;
        _secondInit = false;
    }

    public async Task FirstInit(string[] commandLineArguments)
    {
        if (_firstInitDone)
            throw new InvalidOperationException("FirstInit already done");

        // This must happen before SecondInit, because RunArgsAction reads the SystemService
        // arguments filled in here.
        _systemService.Init(commandLineArguments);

        try
        {
            await _applicationManager.Init();
        }
        catch (Exception e)
        {
            // The failure is only logged, so startup continues and the flag below is still set.
            _logger.LogError(e, $"Failed to initialize application manager {e.Message}");
        }

        _firstInitDone = true;
    }

    public async Task SecondInit()
    {
        // A repeat call after completion silently does nothing, unlike FirstInit, which throws.
        if (_secondInit)
            return;

        try
        {
            await _connectionService.Init();
        }
        catch (Exception e)
        {
            _dialog.Error(e);
        }

        try
        {
            await _sessionService.LoadSession();
        }
        catch (Exception e)
        {
            _dialog.Error(e);
        }

        try
        {
            // Runs an action on the installer app, selected by type name and action name, with no
            // argument.
            await _applicationRunner.RunAction("Installer.Client.InstallerApp", "InstallUserApplications", null);
        }
        catch (Exception e)
        {
            _dialog.Error(e);
        }

        try
        {
            await RunArgsAction(_systemService.Arguments);
        }
        catch (Exception e)
        {
            _dialog.Error(e);
        }

        // The handler starts the workflow on a thread-pool task so it does not wait for the
        // workflow to finish. Nothing awaits that task, so errors are caught inside it and shown
        // as a dialog.
        _urlHandlerService.WorkflowFileReceived += (path) =>
        {
            Task.Run(async () =>
            {
                try
                {
                    await WorkflowApp.RunWorkflowCommand(path, _logger, _applicationRunner);
                }
                catch (Exception e)
                {
                    _dialog.Error(e);
                }
            });
        };
        
        _secondInit = true;
    }

    private async Task RunArgsAction(string[] args)
    {
        // Index 0 is taken as the program path and only index 1 selects the action; with zero or
        // one argument nothing runs.
        if (args is { Length: > 1 })
        {
            var appName = args[1];

            if (appName == "workflow")
            {
                // This needs a third argument: for example, ["app", "workflow", "x.wf"] runs x.wf,
                // while with only two arguments the index throws and SecondInit shows the error.
                await WorkflowApp.RunWorkflowCommand(args[2], _logger, _applicationRunner);
            }
            else if (appName.StartsWith("melnevia://workflow/"))
            {
                // The file is the text between the first "?file=" and any later one; without
                // "?file=", index 1 is out of range and throws.
                var fileParam = appName.Split("?file=")[1];
                await WorkflowApp.RunWorkflowCommand(fileParam, _logger, _applicationRunner);
            }
            else
            {
                // Any other second argument is rejected here, and SecondInit turns the exception
                // into an error dialog.
                throw new Abstraction.Exceptions.MelneviaException($"Unknown autorun application: {appName}");
            }
        }
    }
}
