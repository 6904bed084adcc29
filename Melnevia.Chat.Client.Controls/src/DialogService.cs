/*
 * Turns error reports, prompts, progress and action start/stop signals into notifications raised
 * through the OnDialogRequested event, so that a subscriber can show the matching dialog. Each
 * public method builds a Notification with a NotificationType. For prompts, the Notification also
 * carries the dialog component type in Prompt and a request payload in Data. Handle runs an async
 * action between StartAction and EndAction and maps its exceptions to a login prompt, an
 * action-error dialog or a generic error dialog. When no handler is subscribed, notifications are
 * dropped.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Exceptions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls.Dialogs;

namespace Melnevia.Chat.Client.Controls
{
    public class DialogService(ILogger<DialogService> logger) : IDialogService
    {
        private readonly ILogger<DialogService> _logger = logger;
        

        /// <summary>
        /// The Error overloads that take an exception, an ITranslatableError or a translator all
        /// funnel here. So console output, logging and the ErrorPrompt notification happen once per
        /// report.
        /// </summary>
        public void Error(string message, string details)
        {
            Console.WriteLine(message);
            _logger.LogError(message);
            Prompt<ErrorPrompt>(
                   new ErrorPromptRequest() { Message = message, Details = details });

        }
        public event EventHandler<INotification>? OnDialogRequested;

        public void Error(Exception argError)
        {
            // Uses the full ToString output, including the stack trace, as the dialog details.
            Error(argError.Message, argError.ToString());
        }

        public void Error(ITranslatableError argError)
        {
            // A null error yields an empty message, and the details are empty here.
            Error(argError?.Message ?? string.Empty, string.Empty);
        }
        public void Error(ITranslator translator, string code, params object[] args)
        {
            Error(translator.Format(code, args), string.Empty);
        }
        /// <summary>
        /// The type argument names the dialog component to show. It is sent as a Type in Prompt and
        /// is not created here.
        /// </summary>
        public void Prompt<T>(IPayload? data = null) 

            => OnDialogRequested?.Invoke(this, new Base.Abstractions.Notification(null)
             {Type = NotificationType.Prompt, Prompt = typeof (T), Data = data });

        public void StartAction(string func) 
        => OnDialogRequested?.Invoke(this, new Base.Abstractions.Notification(null)
        { Type = NotificationType.StartAction, Content = func });

        /// <summary>
        /// Uses the generic Notification so that the done callback keeps the payload's type.
        /// </summary>
        public void Edit<T>(T data,  OnDialogDoneEventHandler<T> onDialogDoneEventHandler) where T : class, IPayload
            => OnDialogRequested?.Invoke(this, 
            new Base.Abstractions.Notification<T>(null) 
            { Type = NotificationType.Edit,
                Data = data, 
                OnDialogDone = onDialogDoneEventHandler });

        public void EndAction()
        => OnDialogRequested?.Invoke(this, new Base.Abstractions.Notification(null)
        { Type = NotificationType.StopAction});

        /// <summary>
        /// The text travels as the notification's Content, beside the 0 to 1 value.
        /// </summary>
        public void ReportProgress(double value, string? text)
        => OnDialogRequested?.Invoke(this, new Base.Abstractions.Notification(text)
        { Type = NotificationType.Progress, Progress = value });


        /// <summary>
        /// Returns null whenever the action throws. EndAction sits in finally so every StartAction
        /// is paired with an end, even on failure. The specific failures are caught before
        /// MelneviaException and Exception so each gets its own handling.
        /// </summary>
        public async Task<T?> Handle<T>(Func<Task<T?>> action) where T: class, IPayload
        {
            T? r = null;
            try
            {
                // The delegate's method name labels the running action.
                StartAction(action.Method.Name ?? "");
                r = await action();
            }
            catch (Melnevia.Chat.Abstraction.Exceptions.TimeoutFailure ex)
            {
                _logger.LogError(ex, "Timeout during action");
                // Timeouts and connection failures both send the user to the connection-error
                // prompt rather than to an error dialog.
                RequestLoginPrompt();
            }
            catch (Melnevia.Chat.Abstraction.Exceptions.ConnectionFailure ex)
            {
                _logger.LogError("Connection failure during action");
                RequestLoginPrompt();
            }
            catch (Melnevia.Chat.Abstraction.Exceptions.RunActionException ex)
            {
                _logger.LogError(ex, "Action exception");
                // Action failures get a dedicated RunActionError dialog built from the exception.
                ShowActionError(ex);
            }
            catch (MelneviaException e)
            {
                _logger.LogError(e, "Melnevia exception during action");
                Error(e);
            }
            catch (Exception e) {
                _logger.LogError(e, "General exception during action");

                Error(e);
            }
            finally
            {
                EndAction();
            }
            // Callers cannot tell an action that threw from one that returned null.
            return r;
        }

        private void ShowActionError(RunActionException actionException)
        {
            var message = $"Action failed: {actionException?.ApplicationName}({actionException?.ApplicationId}) {actionException.ActionName} - {actionException?.InnerException?.Message}";
            Console.WriteLine(message);
            _logger.LogError(actionException, message);
            // The dialog request is built from the exception, or left empty when there is none.
            Prompt<Dialogs.RunActionError>(actionException == null ? new RunActionErrorRequest() : new RunActionErrorRequest(actionException));

        }

        public void YesNo(string prompt, string applicationId, string yesActionName)
        {
            // The dialog receives the application and the name of the action to run when the user
            // answers yes.
            Prompt<YesNoControl>(new YesNoRequest() { ApplicationId = applicationId, YesAction = yesActionName, Label=prompt});

        }

        public void OpenApplication(string applicationId)
        {
            // An id containing '/' shows an error with a configuration hint, and no open request
            // is raised.
            if (applicationId.Contains("/"))
            {
                Error("Invalid application ID: " + applicationId, 
                    "Application IDs cannot contain '/'. Please check your application configuration.");
                return;
            }

            OpenApplication(applicationId, null);
        }

        /// <summary>
        /// This overload skips the '/' check done by the single-argument overload. A chat id opens
        /// the application in that chat.
        /// </summary>
        public void OpenApplication(string applicationId, string? actionName, string? chatId = null)
        {
           
            // Prompt stays null. The application, action and chat ids travel in the
            // OpenApplicationRequest payload.
            OnDialogRequested?.Invoke(this, new Base.Abstractions.Notification(null)
            {
                Type = NotificationType.OpenApplication,
                Prompt = null,
                Data = new OpenApplicationRequest() { ApplicationId = applicationId, ActionName = actionName, ChatId = chatId },
            });
        }

       

        public void RequestLoginPrompt(string? returnUrl = null)
        {
           
            
            // A given return URL is wrapped in a string payload. Without one, the prompt receives
            // no data.
            IPayload? r = returnUrl == null ? null : new Abstraction.Base.BasePayload<string>() { D = returnUrl };
            Prompt<ConnectionError>(r);
        }

        public void Share<T>(T data) where T : class, IPayload
        {
           
        }
    }
}
