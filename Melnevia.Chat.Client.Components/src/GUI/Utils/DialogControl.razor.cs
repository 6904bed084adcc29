/*
 * Shows the current notification raised through IDialogService.OnDialogRequested, keeping one
 * notification at a time in _notification. A Dialog notification renders a centred modal holding a
 * UserControl and a Close button. Text, Component and other non-progress types render inline
 * inside the melneviaDialogControl container, with a button that clears them. The handler added in
 * OnInitialized replaces or clears _notification, turns Action requests into a full page
 * navigation and ignores progress. Closing a modal calls CallNotificationDone<T> by reflection
 * with the payload's runtime type, then clears the notification or replaces it with a text
 * notification holding the error message.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.GUI.Utils;

/// <summary>
/// Takes no parameters; everything it shows comes from DialogService events.
/// </summary>
public class DialogControl : ComponentBase
{

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    /// <summary>
    /// The one notification being shown; null renders only the empty container div.
    /// </summary>
    private INotification _notification;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (_notification != null && _notification.Type == NotificationType.Dialog)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "modal fade modal-dialog modal-dialog-centered modal-dialog-scrollable show d-block");
            __builder.AddAttribute(2, "id", "exampleModal");
            __builder.AddAttribute(3, "tabindex", "-1");
            __builder.AddAttribute(4, "aria-labelledby", "exampleModalLabel");
            __builder.AddAttribute(5, "aria-hidden", "true");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "modal-dialog");
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "modal-content");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "modal-body");
            // Both branches pass Prompt as Type and Data as Data; only the branch for a null
            // Prompt also sets ShowActions to true.
            if (_notification.Prompt == null)
            {
                __builder.OpenComponent<UserControl>(12);
                __builder.AddComponentParameter(13, "Type", (object)_notification.Prompt);
                __builder.AddComponentParameter(14, "Data", (object)_notification.Data);
                __builder.AddComponentParameter(15, "ShowMenu", (object)false);
                __builder.AddComponentParameter(16, "ShowActions", (object)true);
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<UserControl>(17);
                __builder.AddComponentParameter(18, "Type", (object)_notification.Prompt);
                __builder.AddComponentParameter(19, "Data", (object)_notification.Data);
                __builder.AddComponentParameter(20, "ShowMenu", (object)false);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(21, "\r\n                ");
            __builder.OpenElement(22, "div");
            __builder.AddAttribute(23, "class", "modal-footer");
            __builder.OpenElement(24, "button");
            __builder.AddAttribute(25, "type", "button");
            __builder.AddAttribute(26, "class", "btn btn-secondary");
            __builder.AddAttribute(27, "data-bs-dismiss", "modal");
            // Close always reports true to ModalClose.
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(28, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Func<Task>(() =>
            {
                return this.ModalClose(true);
            })));
            __builder.AddContent(29, "Close");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // This container is rendered on every pass, even when there is no notification or a Dialog
        // is open.
        __builder.OpenElement(30, "div");
        __builder.AddAttribute(31, "class", "d-flex justify-content-between m-0 p-0 ");
        __builder.AddAttribute(32, "style", "max-height: 75%; ");
        __builder.AddAttribute(33, "id", "melneviaDialogControl");
        if (_notification != null && _notification.Type != NotificationType.Dialog)
        {
            if (_notification.Type == NotificationType.Text)
            {
                __builder.OpenElement(34, "div");
                __builder.AddAttribute(35, "class", "alert alert-danger mt-3  overflow-auto w-100 mw-100 m-2");
                __builder.AddAttribute(36, "role", "alert");
                __builder.AddAttribute(37, "style", "max-height: 100%;");
                __builder.AddContent(38, _notification.Content);
                __builder.CloseElement();
            }
            else if (_notification.Type == NotificationType.Component)
            {
                __builder.OpenElement(39, "div");
                __builder.AddAttribute(40, "class", "w-100 mx-auto h-100 m-2");
                // Payload is only added when Data is non-null, so the component otherwise receives
                // an empty parameter dictionary.
                var componentParameters = new Dictionary<string, object>();
                if (_notification.Data != null)
                {
                    componentParameters.Add("Payload", _notification.Data);
                }
                __builder.OpenComponent<DynamicComponent>(41);
                // Prompt is used as the type of component to create.
                __builder.AddComponentParameter(42, "Type", (object)_notification.Prompt);
                __builder.AddComponentParameter(43, "Parameters", (object)componentParameters);
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            else if (_notification.Type != NotificationType.Progress && _notification.Type != NotificationType.ProgressDone)
            {
                __builder.OpenElement(44, "div");
                __builder.AddAttribute(45, "class", "alert alert-danger mt-3 flex-grow-1");
                __builder.AddAttribute(46, "role", "alert");
                __builder.AddContent(47, (object)_notification.Type);
                __builder.CloseElement();
            }
            __builder.OpenElement(48, "button");
            __builder.AddAttribute(49, "class", "btn btn-sm me-0 ");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(50, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, (Action)(() =>
            {
                // Clearing is local: the service is not told, and the event callback re-renders
                // the control.
                this._notification = (INotification)null;
            })));
            __builder.OpenComponent<OIcon>(51);
            __builder.AddComponentParameter(52, "Name", (object)"caret_bottom");
            __builder.AddComponentParameter(53, "Size", (object)"1em");

            __builder.CloseComponent();
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        DialogService.OnDialogRequested += (sender, notification) =>
        {
            if (notification != null)
            {
                if (notification.Type == NotificationType.Progress || notification.Type == NotificationType.ProgressDone)
                {
                    // Progress notifications leave the current notification unchanged.
                }
                else if (notification.Type == NotificationType.Action)
                {
                    // Data is expected to be an OpenApplicationRequest. For example, ApplicationId
                    // 7 and ActionName Open give the url /app/7/Open, loaded with forceLoad true,
                    // which reloads the page. Only a failure inside NavigateTo is caught and shown
                    // as a Text notification.
                    var data = notification.Data as OpenApplicationRequest;
                    var url = $"/app/{data.ApplicationId}/{data.ActionName}";
                    try
                    {
                        NavigationManager.NavigateTo(url, true);
                    }
                    catch (Exception ex)
                    {
                        notification = new Notification()
                        {
                            Type = NotificationType.Text,
                            Content = ex.Message
                        };
                        _notification = notification;
                    }
                }
                else
                {
                    _notification = notification;
                }
            }
            else
            {
                // A null notification clears whatever is shown.
                _notification = (INotification)null;
            }
            // The re-render is dispatched through InvokeAsync because the event may be raised
            // outside the renderer's synchronization context. It runs for every notification,
            // including ignored progress ones.
            InvokeAsync(StateHasChanged);
        };
    }


    private async Task ModalClose(bool result)
    {
        // Stays null on success, so the finally block clears _notification; after a failure it
        // becomes the notification shown instead.
        Notification isErrorWhenCalling = null;
        try
        {
            if (_notification != null && _notification.Type == NotificationType.Dialog)
            {
                // Invoke the specific notification generic method CallNotificationDone,
                // with matching type parameter to the payload just to call the correct
                // notification event handler.
                MethodInfo notificationDoneMethod = typeof(DialogControl).GetMethods().Single(m => m.Name == nameof(CallNotificationDone) && m.IsGenericMethodDefinition);
                // A null Data throws here and, like any failure below, is turned into a Text
                // notification.
                Type payloadType = _notification.Data.GetType();
                // Exceptions thrown inside the invoked method arrive wrapped in
                // TargetInvocationException, so the caught message is the wrapper's.
                notificationDoneMethod.MakeGenericMethod([payloadType]).Invoke(this, [result]);
            }
            return;
        }
        catch (Exception ex)
        {
            // Error when calling the specific notification generic method.
            isErrorWhenCalling = new Notification()
            {
                Type = NotificationType.Text,
                Content = ex.Message
            };
            return;
        }
        finally
        {
            // Restore notification with error if so.
            _notification = isErrorWhenCalling;
        }
    }

    /// <summary>
    /// Must stay public and be the only generic method definition with this name, since ModalClose
    /// finds it with GetMethods and Single. It calls the notification's OnDialogDone with this
    /// control as sender. If _notification is not a Notification&lt;T&gt;, the call throws
    /// NullReferenceException, which ModalClose reports.
    /// </summary>
    public void CallNotificationDone<T>(bool result) where T : class, IPayload
    {
        var payload = _notification.Data as T;
        ((_notification as Notification<T>)!).OnDialogDone(this, payload, result);

        InvokeAsync(StateHasChanged);
    }
}
