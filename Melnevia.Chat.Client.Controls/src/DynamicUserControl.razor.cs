/*
 * Wraps a UserControl and forwards Data, ShowMenu, ParentFrame and ShowActions to it. It relays
 * the child's action-started events to this component's own OnActionStarted callback. A reference
 * capture keeps the rendered UserControl so that GetMelneviaPayloadControl can ask it for its
 * payload control.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;

namespace Melnevia.Chat.Client.Controls
{
    public class DynamicUserControl : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture during rendering. It stays null until the first render has
        /// completed.
        /// </summary>
        private UserControl? UserControlReference { get; set; }
        [Parameter]
        public EventCallback<(ApplicationActionDescription? action, IPayload? data)> OnActionStarted { get; set; }

        [Parameter]
        public bool ShowActions { get; set; }

        [Parameter]
        public IFrame ParentFrame { get; set; } = null!;

        [Parameter]
        public IPayload? Data { get; set; }

        /// <summary>
        /// The chat the shown payload belongs to, if any.
        /// </summary>
        [Parameter]
        public string? ChatId { get; set; }

        public IMelneviaPayloadControl? GetMelneviaPayloadControl()
        {
            // The null-forgiving access throws if this is called before the first render has
            // captured the child.
            return UserControlReference!.GetMelneviaPayloadControl();
        }

        [Parameter]
        public bool ShowMenu { get; set; } = true;
        [Inject]
        IDialogService DialogService { get; set; } = null!;
        [Inject]
        IApplicationManager ApplicationManager { get; set; } = null!;
        [Inject]
        IControlService ControlService { get; set; } = null!;
        [Inject]
        ILogger<DynamicUserControl> Logger { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<UserControl>(0);
            builder.AddComponentParameter(1, "Data", Data);
            builder.AddComponentParameter(2, "ShowMenu", ShowMenu);
            builder.AddComponentParameter(3, "ParentFrame", ParentFrame);
            builder.AddComponentParameter(4, "ShowActions", ShowActions);
            // The lambda re-raises the child's tuple through this component's parameter. Handlers
            // attached by the parent therefore see the same action and payload.
            builder.AddComponentParameter(5, "OnActionStarted",
                EventCallback.Factory.Create<(ApplicationActionDescription? action, IPayload? data)>(this,
                    started => OnActionStarted.InvokeAsync(started)));
            // The cast holds because this capture sits inside the UserControl component opened
            // above.
            builder.AddComponentReferenceCapture(6, component => UserControlReference = (UserControl)component);
            builder.CloseComponent();
        }
    }
}
