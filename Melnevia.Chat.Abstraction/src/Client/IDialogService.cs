namespace Melnevia.Chat.Abstraction.Client;

public interface IDialogService
{
    /// <summary>
    ///     Shows a basic error dialog box.
    /// </summary>
    /// <param name="message">The message to display in the error dialog.</param>
    /// <param name="details">Optional detailed information about the error.</param>
    void Error(string message, string details);

    /// <summary>
    ///     Shows an error dialog box with details from an exception.
    /// </summary>
    /// <param name="argError">The exception containing error details to display.</param>
    void Error(Exception argError);

    /// <summary>
    ///     Shows an error dialog box based on a result payload with error information.
    /// </summary>
    /// <param name="argError">The payload containing error information.</param>
    void Error(Payloads.ITranslatableError argError);

    /// <summary>
    /// Looks up the message by code through the given translator, and args go with it.
    /// </summary>
    void Error(ITranslator translator,
        string code,
        params object[] args);

    void Prompt<T>(IPayload data = null);

    /// <summary>
    /// onDialogDone is optional and receives the edited T.
    /// </summary>
    void Edit<T>(T data, OnDialogDoneEventHandler<T> onDialogDone = null) where T : class, IPayload;

    /// <summary>
    /// Raised with an INotification when a dialog should be displayed.
    /// </summary>
    event EventHandler<INotification> OnDialogRequested;

    /// <summary>
    /// StartAction takes a name, but EndAction takes none.
    /// </summary>
    void StartAction(string func);

    void EndAction();

    /// <summary>
    /// Reports progress of the running action, value from 0 to 1, with an optional text.
    /// </summary>
    void ReportProgress(double value, string? text);

    void RequestLoginPrompt(string returnUrl = null);

    /// <summary>
    /// Awaits the given action, and T must be a class implementing IPayload.
    /// </summary>
    Task<T> Handle<T>(Func<Task<T>> action) where T : class, IPayload;
    /// <summary>
    /// The application id and action name say what runs when the answer is yes.
    /// </summary>
    void YesNo(string s, string applicationId, string yesActionName);
    void OpenApplication(string applicationId);
    void OpenApplication(string applicationId, string actionName, string? chatId = null);
}
