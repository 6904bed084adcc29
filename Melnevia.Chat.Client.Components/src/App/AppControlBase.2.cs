/*
 * Hosts an application for an interlocutor, Target. On initialization it checks whether Target's
 * description declares a MelneviaMain action. After the first render it publishes ReferenceToApp
 * as the window manager's main frame and picks an action to run, which runs inside the dialog
 * service. If a payload comes back, it is shown in that frame and the input panel is scrolled
 * down. Show and Hide both go through ThisAppFrame, so ReferenceToApp must be set before either is
 * called.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.App
{
    /// <summary>
    /// Base for hosting an application view. After the first render it registers itself as the main
    /// frame and runs the requested action or MelneviaMain, then shows any resulting payload.
    /// </summary>
    public class AppControlBase : ComponentBase, IFrame
    {
        [Parameter]
        public IInterlocutor Target { get; set; } = null!;

        [Parameter]
        public string? RunAction { get; set; } = null;
        [Parameter]
        public string? ChatId { get; set; } = null;

        [Parameter()]
        public bool ShowHeader { get; set; } = true;

        [Parameter()]
        public bool HandleBorder { get; set; } = true;

        [Inject]
        protected Microsoft.Extensions.Logging.ILogger<AppControl> Logger { get; set; } = null!;

        [Inject]
        protected IDialogService DialogService { get; set; } = null!;

        [Inject]
        protected IApplicationManager ApplicationManager { get; set; } = null!;

        [Inject]
        protected IApplicationRunner ApplicationRunner { get; set; } = null!;

        [Inject]
        protected IJSEngine MelneviaJsInterop { get; set; } = null!;

        [Inject]
        protected IWindowAppManager WindowAppManager { get; set; } = null!;

        protected AppResults? ReferenceToApp = null;

        /// <summary>
        /// Reads through ReferenceToApp with the null-forgiving operator, so this throws if it is
        /// read before that reference is set.
        /// </summary>
        public IMelneviaPayloadControl? CurrentControl { get => ReferenceToApp!.CurrentControl; }

        protected Controls.CentralPanel? ReferenceToInputControl { get; set; } = null;

        protected bool HasMain { get; set; }

        protected override void OnInitialized()
        {
            // With no Target, HasMain stays false, so only an explicit RunAction can then pick an
            // action.
            if(Target != null)
            {
                HasMain = Target.Description.Actions.FirstOrDefault(a => a.Name == "MelneviaMain") != null;
            }
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only the first render does anything here, so the main frame is registered and the
            // start action runs once per component instance.
            if (firstRender)
            {
                //Render Content and Show it
                WindowAppManager.MainFrame = ThisAppFrame();
                IPayload? p = await CallRunAction();
                if(p != null)
                {
                    await Show(p);
                }
            }
        }

        public IFrame ThisAppFrame()
        {
            return ReferenceToApp!;
        }

        private async Task<IPayload?> CallRunAction()
        {
            // An explicit RunAction wins; otherwise MelneviaMain is used if the app declares it,
            // and with neither no action runs.
            string? action = (string.IsNullOrWhiteSpace(RunAction)) ? (HasMain) ? "MelneviaMain" : null : RunAction;
            if (!string.IsNullOrWhiteSpace(action))
            {
                var found = Target.Description.MatchesName(action!);
                // When several actions match, the first is used; with no match null is returned,
                // and OnAfterRenderAsync then shows nothing.
                var main = found.FirstOrDefault();

                if (main != null)
                {
                    return await CallAction(main);
                }
            }
            return null;
        }

        public async Task<IPayload?> CallAction(ApplicationActionDescription main)
        {
            var res = await DialogService.Handle<IPayload?>(async () =>
            {
                // The application is found by the action's ApplicationId and run by its Name, with
                // the action's Name, a null third argument and this component's ChatId; Handle's
                // result is returned as is.
                var app = ApplicationManager.GetApplication(main.ApplicationId);

                var data = await ApplicationRunner.RunAction(app.Name, main.Name, null, ChatId);

                return data;
            });

            return res;
        }

        private async Task ScrollToBottom()
        {
            if(ReferenceToInputControl != null)
            {
                await ReferenceToInputControl.ScrollToBottom();
            }
        }

        public async Task Show(IPayload data)
        {
            await ThisAppFrame().Show(data);
            // The scroll comes after the frame has shown the data; with no input panel reference
            // it is skipped.
            await ScrollToBottom();
        }

        public async Task Hide(IPayload? data)
        {
            await ThisAppFrame().Hide(data);
        }
    }
}
