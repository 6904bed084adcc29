/*
 * Wraps AppControl and passes its ShowHeader, Target, HandleBorder, RunAction and ChatId
 * parameters on unchanged, so the hosted app starts with the same action and chat. AllowPublic
 * reports whether Target allows anonymous use, and is false when Target is null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.App;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class InterlocutorControl : ComponentBase
    {
        [Parameter]
        public string? RunAction { get; set; } = null;
        [Parameter]
        public string? ChatId { get; set; } = null;

        [Parameter()]
        public IInterlocutor Target { get; set; } = null!;

        [Parameter()]
        public bool ShowHeader { get; set; } = true;

        [Parameter()]
        public bool HandleBorder { get; set; } = true;

        bool AllowPublic { get => IsThinClientApp() ; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed for each call site, so the same AppControl instance
            // is kept across renders and receives only its changed parameters.
            builder.OpenComponent<AppControl>(0);
            builder.AddComponentParameter(1, "ShowHeader", ShowHeader);
            builder.AddComponentParameter(2, "Target", Target);
            builder.AddComponentParameter(3, "HandleBorder", HandleBorder);
            builder.AddComponentParameter(4, "RunAction", RunAction);
            builder.AddComponentParameter(5, "ChatId", ChatId);
            builder.CloseComponent();
        }

        private bool IsThinClientApp()
        {
            return Target?.AllowAnonymous ?? false;
        }
    }
}
