/*
 * Data holders for notifications carrying message text, a type, a prompt type, a payload and
 * optional progress, with a generic variant adding a completion callback typed to the payload.
 */
using Melnevia.Chat.Abstraction;
using System;

namespace Melnevia.Chat.Client.Base.Abstractions;
public class Notification : INotification
{
    public Notification(string? message = null)
    {
        Content = message;
    }
    public Abstraction.NotificationType Type { get; set; }
    public string? Content { get; set; }
    public Type? Prompt { get; set; }
    public IPayload? Data { get; set; }
    public double? Progress { get; set; }
}

public class Notification<T> : Notification, INotification<T>
    where T : class, IPayload
{
    public Notification(string? message = null) : base(message)
    {
    }
    public OnDialogDoneEventHandler<T>? OnDialogDone { get; set; }
}
