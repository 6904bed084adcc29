/*
 * Renders one nav-item button for each action in Target's description that takes no arguments and
 * is not a utility, and renders nothing when Target is null. Clicking a button calls Run. Run
 * starts the action in the dialog service and executes it inside DialogService.Handle. It then
 * passes any non-null result to the parent through NewResult before ending the action.
 */
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.App
{
    /// <summary>
    /// Lists the application actions that take no arguments as menu entries, runs a chosen
    /// action through the dialog service, and raises a new result to continue a conversation flow.
    /// </summary>
    public class AppFunction : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Target != null)
            {
                foreach (ApplicationActionDescription action in Target.Description.Actions)
                {
                    // Skipped actions get no button; for example, an action with one argument, or
                    // one with IsUtility set, is never listed.
                    if (action.Arguments.Count > 0 || action.IsUtility)
                    {
                        continue;
                    }

                    builder.OpenElement(0, "li");
                    builder.AddAttribute(1, "class", "nav-item");
                    builder.OpenElement(2, "button");
                    builder.AddAttribute(3, "class", "nav-link");
                    // Each foreach iteration has its own action variable, so every button's lambda
                    // runs its own action rather than the last one.
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Run(action)));
                    builder.AddContent(5, Target.T[action.Name]);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
        }

        [Parameter]
        public IInterlocutor Target { get; set; }

        [Parameter]
        public EventCallback<IPayload> NewResult { get; set; }

        public async Task Run(ApplicationActionDescription applicationActionDescription)
        {
            // A null action name is reported to the dialog service as an empty string.
            DialogService.StartAction(applicationActionDescription.Name ?? "");

            var result = await DialogService.Handle<IPayload>(async () =>
            {
                // The second argument is null, which fits the listing filter that admits only
                // argument-free actions.
                var data = await ApplicationRunner.RunAction(applicationActionDescription, null);
                return data;
            });

            // A null result raises no NewResult event, so the parent's results stay as they were,
            // while EndAction still runs afterwards.
            if (result != null)
            {
                await NewResult.InvokeAsync(result);
            }

            DialogService.EndAction();
        }

        [Inject]
        private IApplicationRunner ApplicationRunner { get; set; } = null;

        [Inject]
        private IApplicationManager ApplicationManager { get; set; } = null;

        [Inject]
        private IDialogService DialogService { get; set; } = null;

        [Inject]
        private ILogger<AppFunction> Logger { get; set; } = null;
    }
}
