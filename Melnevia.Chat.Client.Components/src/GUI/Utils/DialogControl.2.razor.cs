/*
 * Shows dialog-service notifications and turns application-open requests into navigation.
 * OnInitialized subscribes to OnDialogRequested. A null notification clears the current one,
 * Waiting, Progress and End leave it as it is, and OpenApplication builds an /app route and
 * reloads the page. Any other type becomes _notification, which BuildRenderTree draws as a modal
 * for Request or in the bottom strip otherwise. Closing the modal calls CallNotificationDone
 * through reflection, with the payload's runtime type, so the typed OnDialogDone callback receives
 * its data; the notification is then cleared or replaced by an error.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Controls;
using System.Web;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class DialogControl : ComponentBase
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;

        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        /// <summary>
        /// The one current notification; each stored notification replaces the previous, so at most
        /// one modal or strip message is drawn at a time.
        /// </summary>
        private INotification? _notification = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A Request renders as a modal that is made visible by the show and d-block classes;
            // the strip below is still emitted but stays empty for Request.
            if (_notification != null && _notification.Type == NotificationType.Request)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "modal fade modal-dialog modal-dialog-centered modal-dialog-scrollable show d-block");
                builder.AddAttribute(2, "id", "exampleModal");
                builder.AddAttribute(3, "tabindex", "-1");
                builder.AddAttribute(4, "aria-labelledby", "exampleModalLabel");
                builder.AddAttribute(5, "aria-hidden", "true");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "modal-dialog");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "modal-content");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "modal-body");
                // Both branches host a UserControl with the prompt type, the data and no menu;
                // only the branch for a null Prompt sets ShowActions. The distinct sequence
                // numbers let the renderer treat the two cases as different frames.
                if (_notification.Prompt == null)
                {
                    builder.OpenComponent<UserControl>(12);
                    builder.AddComponentParameter(13, "Type", _notification.Prompt);
                    builder.AddComponentParameter(14, "Data", _notification.Data);
                    builder.AddComponentParameter(15, "ShowMenu", false);
                    builder.AddComponentParameter(16, "ShowActions", true);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<UserControl>(17);
                    builder.AddComponentParameter(18, "Type", _notification.Prompt);
                    builder.AddComponentParameter(19, "Data", _notification.Data);
                    builder.AddComponentParameter(20, "ShowMenu", false);
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.AddMarkupContent(21, "\r\n                ");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "modal-footer");
                builder.OpenElement(24, "button");
                builder.AddAttribute(25, "type", "button");
                builder.AddAttribute(26, "class", "btn btn-secondary");
                builder.AddAttribute(27, "data-bs-dismiss", "modal");
                // In this class ModalClose is only called with true, so the callback is always
                // told the dialog completed.
                builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalClose(true)));
                builder.AddContent(29, "Close");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // The strip container is rendered in every case, so the element with id
            // melneviaDialogControl stays in the page even when empty.
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "d-flex justify-content-between m-0 p-0 ");
            builder.AddAttribute(32, "style", "max-height: 75%; ");
            builder.AddAttribute(33, "id", "melneviaDialogControl");
            if (_notification != null && _notification.Type != NotificationType.Request)
            {
                if (_notification.Type == NotificationType.Error)
                {
                    builder.OpenElement(34, "div");
                    builder.AddAttribute(35, "class", "alert alert-danger mt-3  overflow-auto w-100 mw-100 m-2");
                    builder.AddAttribute(36, "role", "alert");
                    builder.AddAttribute(37, "style", "max-height: 100%;");
                    builder.AddContent(38, _notification.Content);
                    builder.CloseElement();
                }
                else if (_notification.Type == NotificationType.Info)
                {
                    builder.OpenElement(39, "div");
                    builder.AddAttribute(40, "class", "w-100 mx-auto h-100 m-2");
                    // Info renders the component type in Prompt through DynamicComponent, and Data
                    // is passed as its Payload parameter only when present.
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    if (_notification.Data != null)
                    {
                        parameters.Add("Payload", _notification.Data);
                    }
                    builder.OpenComponent<DynamicComponent>(41);
                    builder.AddComponentParameter(42, "Type", _notification.Prompt);
                    builder.AddComponentParameter(43, "Parameters", (IDictionary<string, object>)parameters);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else if (_notification.Type != NotificationType.Waiting
                    && _notification.Type != NotificationType.Progress
                    && _notification.Type != NotificationType.End)
                {
                    // Waiting, Progress and End never reach this branch, because the handler does
                    // not store them; any other type shows its value as alert text.
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "alert alert-danger mt-3 flex-grow-1");
                    builder.AddAttribute(46, "role", "alert");
                    builder.AddContent(47, _notification.Type);
                    builder.CloseElement();
                }
                builder.OpenElement(48, "button");
                builder.AddAttribute(49, "class", "btn btn-sm me-0 ");
                // The caret button dismisses the strip message by clearing _notification, and the
                // EventCallback re-renders the component afterwards.
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _notification = null; }));
                builder.OpenComponent<OIcon>(51);
                builder.AddComponentParameter(52, "Name", "caret_bottom");
                builder.AddComponentParameter(53, "Size", "1em");
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Every path ends in InvokeAsync(StateHasChanged), so the re-render is dispatched to
            // the renderer even if the event is raised elsewhere.
            DialogService.OnDialogRequested += (sender, notification) =>
            {
                if (notification != null)
                {
                    if (notification!.Type == NotificationType.Waiting)
                    {

                    }
                    else if (notification!.Type == NotificationType.Progress)
                    {

                    }
                    else if (notification!.Type == NotificationType.End)
                    {

                    }
                    else if (notification.Type == NotificationType.OpenApplication)
                    {
                        // An OpenApplication notification must carry an OpenApplicationRequest as
                        // its Data.
                        OpenApplicationRequest req = (notification.Data as OpenApplicationRequest)!;
                        var app = Uri.EscapeDataString(req.ApplicationId);
                        var sub = req.ActionName;
                        var chat = req.ChatId;
                        // Each segment is escaped: ApplicationId "a b", ActionName "run" and
                        // ChatId "7" give /app/a%20b/run/7, and without ActionName the route is
                        // /app/a%20b?chatId=7.
                        var route = $"/app/{app}";
                        if (!string.IsNullOrWhiteSpace(sub))
                        {
                            route += $"/{Uri.EscapeDataString(sub)}";
                            if (!string.IsNullOrWhiteSpace(chat)) route += $"/{Uri.EscapeDataString(chat)}";
                        }
                        else if (!string.IsNullOrWhiteSpace(chat)) // no Sub, but Chat -> query
                        {
                            route += $"?chatId={Uri.EscapeDataString(chat)}";
                        }


                        try
                        {
                            // forceLoad reloads the whole page, so this component and its state
                            // are rebuilt; the OpenApplication notification itself is never
                            // stored.
                            NavigationManager.NavigateTo(route, forceLoad: true);

                        }
                        catch (Exception ex)
                        {
                            // If navigation throws, the exception message is shown as an Error in
                            // the strip.
                            notification = new Base.Abstractions.Notification()
                            {
                                Type = NotificationType.Error,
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
                    _notification = null;
                }
                InvokeAsync(StateHasChanged);
            };
        }

        private async Task ModalClose(bool result)
        {
            // finalNotifcation stays null on success, so the finally block clears the dialog; on
            // failure it holds the error, which replaces the Request and is drawn in the strip.
            Notification ?finalNotifcation = null;
            try
            {
                if (_notification != null && _notification.Type == NotificationType.Request)
                {
                    
                    {
                        // The generic method is closed over the payload's runtime type so that
                        // CallNotificationDone can cast back to Notification<T>; a null Data or a
                        // type that breaks the class and IPayload constraints throws here and
                        // becomes the Error notification.
                        var op = typeof(DialogControl).GetMethods().Single(m => m.Name == "CallNotificationDone" && m.IsGenericMethodDefinition);
                        Type dataType = _notification!.Data!.GetType();
                        var method = op.MakeGenericMethod(dataType);
                        method.Invoke(this, new object[] { result, });
                    
                    }
                }
            }
            catch(Exception ex)
            {
                finalNotifcation = new Base.Abstractions.Notification()
                {
                    Type = NotificationType.Error,
                    Content = ex.Message
                };

            }finally
            {
                _notification = finalNotifcation;
            }
        }

        public void CallNotificationDone<T>(bool result) where T: class, IPayload
        {
            // The notification must be a Notification<T> of exactly this T; otherwise realT is
            // null, the invoke below throws, and ModalClose reports the failure as an Error.
            T? o = _notification!.Data as T;
            Notification<T> realT = (_notification as Notification<T>)!;
            realT.OnDialogDone.Invoke(this, o!, result);
            InvokeAsync(StateHasChanged);
        }
    }
}
