/*
 * Renders an AppControl and forwards its Target, RunAction, ShowHeader and HandleBorder parameters
 * to it unchanged.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Components.App;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class InterlocutorControl : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<AppControl>(0);
            __builder.AddComponentParameter(1, "ShowHeader", (object)ShowHeader);
            __builder.AddComponentParameter(2, "Target", (object)Target);
            __builder.AddComponentParameter(3, "HandleBorder", (object)HandleBorder);
            __builder.AddComponentParameter(4, "RunAction", (object)RunAction);
            __builder.CloseComponent();
        }

        /// <summary>
        /// May be null; AppControl then skips its MelneviaMain lookup.
        /// </summary>
        [Parameter]
        public IInterlocutor Target { get; set; }

        private bool AllowPublic => IsThinClientApp();

        /// <summary>
        /// Returns false when Target is null, otherwise the Target's AllowAnonymous value.
        /// </summary>
        private bool IsThinClientApp()
        {
            return Target?.AllowAnonymous ?? false;
        }

        [Parameter]
        public string RunAction { get; set; }

        /// <summary>
        /// Both flags default to true, so AppControl receives true unless the caller sets them.
        /// </summary>
        [Parameter]
        public bool ShowHeader { get; set; } = true;

        [Parameter]
        public bool HandleBorder { get; set; } = true;
    }
}
