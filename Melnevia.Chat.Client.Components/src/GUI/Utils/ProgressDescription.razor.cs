/*
 * Shows the text of the latest Progress notification from DialogService and clears it when
 * ProgressDone arrives; other notification types leave the text unchanged.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using System;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class ProgressDescription : ComponentBase
    {
        [Inject]
        private IDialogService DialogService { get; set; }


        /// <summary>
        /// Starts empty, so an empty paragraph is rendered until the first Progress notification.
        /// </summary>
        private string text = string.Empty;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class");
            __builder.OpenElement(2, "p");
            __builder.AddContent(3, text);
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
                        // A Progress notification without Content clears the text rather than
                        // keeping the old one.
                        text = notification.Content ?? string.Empty;
                    }
                    else if (notification.Type == NotificationType.ProgressDone)
                    {
                        text = string.Empty;
                    }
                }
                // Re-renders for every notification, including null and ones that changed nothing.
                InvokeAsync(StateHasChanged);
            };
        }
    }
}
