/*
 * Runs one application action inside the dialog service's action bracket and hands any non-null
 * payload it produces to the parent component. Run marks the action as started, executes it
 * through the runner inside DialogService.Handle, raises NewResult with the result, and only then
 * ends the action.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using System;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.App
{
    public partial class AppFunction : ComponentBase
    {
        [Parameter]
        public IInterlocutor Target { get; set; }

        [Parameter]
        public EventCallback<IPayload> NewResult { get; set; }

        [Inject]
        private IApplicationRunner ApplicationRunner { get; set; }

        [Inject]
        private IApplicationManager ApplicationManager { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }

        [Inject]
        private Microsoft.Extensions.Logging.ILogger<AppFunction> Logger { get; set; }

        public async Task Run(ApplicationActionDescription applicationActionDescription)
        {
            // A description without a name still starts an action, using an empty string as its
            // label.
            DialogService.StartAction(applicationActionDescription.Name ?? String.Empty);
            var result = await DialogService.Handle(async () =>
            {
                var result = await ApplicationRunner.RunAction(applicationActionDescription);
                if(result != null)
                {
                    return result;
                }
                return null;
            });
            // A null result, such as from an action that produced nothing, skips the callback, so
            // the parent is notified only of real payloads.
            if(result != null)
            {
                await NewResult.InvokeAsync(result);
            }

            // EndAction is reached only after the NewResult callback has completed.
            DialogService.EndAction();
        }
    }
}
