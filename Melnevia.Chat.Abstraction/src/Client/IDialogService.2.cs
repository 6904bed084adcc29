/*
 * User-facing dialog contract: errors in four forms, prompts and edit dialogs for payloads, action
 * start and end markers, login and yes/no requests, and opening applications, with dialog requests
 * raised as INotification through OnDialogRequested.
 */
using System;
using System.Threading.Tasks;
using Melnevia.Chat.Abstraction.Payloads;

namespace Melnevia.Chat.Abstraction.Client;

public interface IDialogService
{
    event EventHandler<INotification> OnDialogRequested;
    void Error(string message, string details);
    void Error(Exception argError);
    void Error(ITranslatableError argError);
    void Error(ITranslator translator, string code, params object[] args);
    void Prompt<T>(IPayload data = null);
        /// <summary>
        /// onDialogDone defaults to null, so callers may omit the completion callback.
        /// </summary>
        void Edit<T>(T data, OnDialogDoneEventHandler<T> onDialogDone = null) where T : class, IPayload;
    void StartAction(string func); 
    void EndAction();
    void RequestLoginPrompt();
    Task<T> Handle<T>(Func<Task<T>> action) where T : class, IPayload;
    void YesNo(string s, string applicationId, string yesActionName);
    void OpenApplication(string applicationId);
    void OpenApplication(string applicationId, string actionName);
}
