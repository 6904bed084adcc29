/*
 * Draws an animated striped progress bar driven by DialogService notifications: a Progress
 * notification fills it to full width and ProgressDone empties it. There is no partial progress,
 * because value only moves between 0 and 100.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using System;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class ProgressLine : ComponentBase
    {
        [Inject]
        private IDialogService DialogService { get; set; }

        /// <summary>
        /// Bar height in pixels, applied as both height and min-height so the bar does not shrink.
        /// </summary>
        private int height = 4;
        /// <summary>
        /// Percentage width of the inner bar, also published as aria-valuenow; starts at 0, so the
        /// bar is empty until the first Progress notification.
        /// </summary>
        private int value;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "progress bg-dark");
            __builder.AddAttribute(2, "style", $"height: {height}px; min-height:{height}px;");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "progress-bar progress-bar-striped progress-bar-animated  ");
            __builder.AddAttribute(5, "role", "progressbar");
            __builder.AddAttribute(6, "aria-valuenow", (object)value);
            __builder.AddAttribute(7, "aria-valuemin", "0");
            __builder.AddAttribute(8, "aria-valuemax", "100");
            __builder.AddAttribute(9, "style", $"width: {value}%");
            __builder.CloseElement();
            __builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            DialogService.OnDialogRequested += (sender, notification) =>
            {
                if (notification != null)
                {
                    if (notification.Type == NotificationType.Progress)
                    {
                        // The notification's content is not read; any Progress notification means
                        // full.
                        value = 100;
                    }
                    else if (notification.Type == NotificationType.ProgressDone)
                    {
                        value = 0;
                    }
                }
                InvokeAsync(StateHasChanged);
            };
        }
    }
}
