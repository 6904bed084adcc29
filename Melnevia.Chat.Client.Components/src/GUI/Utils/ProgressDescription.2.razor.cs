/*
 * Shows the latest progress message from the dialog service as a paragraph. OnInitialized
 * subscribes to OnDialogRequested. Waiting and Progress copy the notification's Content into text,
 * using empty text for a null Content, and End clears it. Every other type, and a null
 * notification, leave the current text in place.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class ProgressDescription : ComponentBase
    {
        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        string text = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class");
            builder.OpenElement(2, "p");
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            DialogService.OnDialogRequested += (sender, notification) =>
            {
                if (notification != null)
                {
                    if (notification!.Type == NotificationType.Waiting)
                    {
                        text = notification!.Content ?? string.Empty;
                    }
                    else if (notification!.Type == NotificationType.Progress)
                    {
                        text = notification!.Content ?? string.Empty;
                    }
                    else if (notification!.Type == NotificationType.End)
                    {
                        text = string.Empty;
                    }
                }
                // The re-render is dispatched through InvokeAsync, and it happens for every event,
                // including those that leave text unchanged.
                InvokeAsync(StateHasChanged);
            };
        }
    }
}
