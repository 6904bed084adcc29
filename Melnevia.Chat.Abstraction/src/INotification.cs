namespace Melnevia.Chat.Abstraction;

public enum NotificationType
{
    Error,
    Prompt,
    UserControl,
    ActionStarted,
    ActionStopped,
    OpenApplication,
    Share,
    Edit,
    Progress,
    // Names the dialog service raises and its screens read for the same notifications.
    StartAction = ActionStarted,
    Waiting = ActionStarted,
    StopAction = ActionStopped,
    End = ActionStopped,
    Info = Prompt,
    Request = Edit,
}

public interface INotification
{
    NotificationType Type { get; set; }
    string Content { get; set; }
    Type Prompt { get; set; }
    IPayload? Data { get; set; }
    /// <summary>
    /// Fraction from 0 to 1 for Progress notifications.
    /// </summary>
    double? Progress { get; set; }
}

/// <summary>
/// The result flag reports how the dialog closed; data holds the payload it returned.
/// </summary>
public delegate void OnDialogDoneEventHandler<T>(object sender, T data, bool result) where T : class, IPayload;

public interface INotification<T> : INotification where T : class, IPayload
{
    OnDialogDoneEventHandler<T> OnDialogDone { get; set; }
}
