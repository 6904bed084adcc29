/*
 * Turns dialog, error and progress requests into notifications raised through the single
 * OnDialogRequested event, so subscribers decide how to show them. Each Error overload funnels
 * into one method that writes to the console, logs, and requests a modal ErrorPrompt. Handle runs
 * an async call between StartAction and EndAction notifications and maps each caught exception
 * type to a login prompt, an action error dialog or a general error. Every raise uses a
 * null-conditional invoke, so requests made with no subscriber are dropped without notice.
 */
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls.Dialogs;

namespace Melnevia.Chat.Client.Controls;

public class DialogService : IDialogService
{
    // Logger
    private readonly ILogger<DialogService> _logger;

    public DialogService(ILogger<DialogService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// The other Error overloads end here; the message is written to the console and the log before
    /// the modal is requested, so it is recorded even when no subscriber shows the prompt.
    /// </summary>
    public void Error(string message, string details)
    {
        Console.WriteLine(message);
        // Log error
        _logger.LogError(message);
        Prompt<ErrorPrompt>(new ErrorPromptRequest()
        {
            Message = message,
            Details = details
        });
    }

    public event EventHandler<INotification>? OnDialogRequested;

    public void Error(Exception argError)
    {
        Error(argError.Message, argError.ToString());
    }

    public void Error(ITranslatableError argError)
    {
        // Translatable errors carry no details, so the prompt always gets an empty details string.
        Error(argError?.Message, string.Empty);
    }

    public void Error(ITranslator translator, string code, params object[] args)
    {
        // The translator formats the code and arguments first, so the shown and logged message is
        // already the formatted text.
        Error(translator.Format(code, args), string.Empty);
    }

    /// <summary>
    /// T is passed only as its Type and no instance of it is created here; data may be null, as in
    /// RequestLoginPrompt.
    /// </summary>
    public void Prompt<T>(IPayload? data = null)
    {
        OnDialogRequested?.Invoke(this, new Notification()
        {
            Type = NotificationType.Modal,
            Prompt = typeof(T),
            Data = data
        });
    }

    public void StartAction(string func)
    {
        OnDialogRequested?.Invoke(this, new Notification()
        {
            Type = NotificationType.StartAction,
            Content = func
        });
    }

    public void Edit<T>(T data, OnDialogDoneEventHandler<T> onDialogDoneEventHandler) where T : class, IPayload
    {
        // Unlike Prompt, this raises the generic Notification<T>, so the completion callback keeps
        // its payload type.
        OnDialogRequested?.Invoke(this, new Notification<T>()
        {
            Type = NotificationType.Construct,
            Data = data,
            OnDialogDone = onDialogDoneEventHandler
        });
    }

    public void EndAction()
    {
        OnDialogRequested?.Invoke(this, new Notification()
        {
            Type = NotificationType.EndAction
        });
    }

    public async Task<T> Handle<T>(Func<Task<T>> action) where T : class, IPayload
    {
        // When any exception is caught, result stays default, which for the class-constrained T is
        // null, so callers must expect null after a failure.
        var result = default(T);
        try
        {
            // StartAction sits inside the try so that the finally always sends the matching
            // EndAction, whether the action succeeds or throws.
            StartAction($"{action.Method.Name}");
            result = await action();
        }

        catch (TimeoutFailure failureException)
        {
            // Catch clauses are tried in order. Keep the specific failures above the
            // MelneviaException and Exception catches, which would otherwise take them first.
            _logger.LogError(failureException, "Timeout during action");
            // Timeouts and connection failures both lead to the connection error prompt rather
            // than an error message.
            RequestLoginPrompt();
        }
        catch (ConnectionFailure connectionFailureException)
        {
            _logger.LogError("Connection failure during action");
            RequestLoginPrompt();
        }
        catch (RunActionException actionException)
        {
            _logger.LogError(actionException, "Action exception");
            ShowActionError(actionException);
        }
        catch (MelneviaException melneviaException)
        {
            _logger.LogError(melneviaException, "Melnevia exception during action");
            Error(melneviaException);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "General exception during action");
            Error(exception);
        }
        finally
        {
            EndAction();
        }

        return result;
    }

    private void ShowActionError(RunActionException actionException)
    {
        // For example, application "Notes" with ID "n1", action "Save" and inner message "denied"
        // gives "Action failed: Notes(n1) Save - denied".
        var message =
            $"Action failed: {actionException.ApplicationName}({actionException.ApplicationId}) {actionException.ActionName} - {actionException?.InnerException?.Message}";

        Console.WriteLine(message);
        
        // Log error
        _logger.LogError(actionException, message);
        
        var error = new RunActionErrorRequest(actionException);
        Prompt<RunActionError>(error);
    }

    public void YesNo(string prompt, string applicationId, string yesActionName)
    {
        Prompt<YesNoControl>(new YesNoRequest()
        {
            ApplicationId = applicationId,
            YesAction = yesActionName,
            Label = prompt
        });
    }

    public void OpenApplication(string applicationId)
    {
        // Only this one-argument overload rejects IDs containing '/'; for "a/b" an error dialog is
        // shown and no application notification is raised.
        if (applicationId.Contains("/"))
        {
            this.Error($"Invalid application ID: {applicationId}", "Application IDs cannot contain '/'. Please check your application configuration.");
            return;
        }
        
        OpenApplication(applicationId, null);
    }

    public void OpenApplication(string applicationId, string actionName)
    {
        // Prompt is null here; the target travels in the OpenApplicationRequest payload, with
        // ActionName null when reached from the one-argument overload.
        OnDialogRequested?.Invoke(this, new Notification()
        {
            Type = NotificationType.LoadApplicationModal,
            Prompt = null,
            Data = new OpenApplicationRequest()
            {
                ApplicationId = applicationId,
                ActionName = actionName
            }
        });
    }

    public void RequestLoginPrompt()
    {
        Prompt<ConnectionError>();
    }

    public void Share<T>(T data) where T : class, IPayload
    {
        
    }
}
