/*
 * Draws a thin animated progress bar whose width follows dialog-service notifications.
 * OnInitialized subscribes to OnDialogRequested and maps each notification to value, a percentage
 * that sets both the bar width and aria-valuenow. Other types and null notifications keep the last
 * value but still trigger a re-render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class ProgressLine : ComponentBase
    {
        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        int value = 0;
        /// <summary>
        /// Pixel height, used for both height and min-height so the bar keeps its 4px inside flex
        /// layouts.
        /// </summary>
        readonly int height = 4;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "progress bg-dark");
            builder.AddAttribute(2, "style", $"height: {height}px; min-height:{height}px;");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "progress-bar progress-bar-striped progress-bar-animated  ");
            builder.AddAttribute(5, "role", "progressbar");
            builder.AddAttribute(6, "aria-valuenow", value);
            builder.AddAttribute(7, "aria-valuemin", "0");
            builder.AddAttribute(8, "aria-valuemax", "100");
            builder.AddAttribute(9, "style", $"width: {value}%");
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
                        // Waiting carries no fraction, so the bar fills completely and its stripe
                        // animation shows activity.
                        value=100;
                    }
                    else if (notification!.Type == NotificationType.Progress)
                    {
                        // Progress is a fraction that is scaled to a percent and truncated: 0.5
                        // gives 50, 0.999 gives 99, and a null Progress gives 0.
                        value = (int)((notification!.Progress ?? 0) * 100);
                    }
                    else if (notification!.Type == NotificationType.End)
                    {
                        value = (0);
                    }
                }
                InvokeAsync(StateHasChanged);
            };
        }
    }
}
