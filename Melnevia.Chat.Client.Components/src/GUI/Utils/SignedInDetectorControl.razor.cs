/*
 * Renders SignedIn or NotSignedIn depending on whether the client is signed in, and re-renders
 * when the client reports a status change.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using System;
using System.Threading.Tasks;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class SignedInDetectorControl : ComponentBase
    {
        private bool _signedInFlag;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            if (_signedInFlag)
            {
                // A null fragment for the current state renders nothing.
                __builder.AddContent(0, SignedIn);
            }
            else
            {
                __builder.AddContent(1, NotSignedIn);
            }
        }

        [Parameter]
        public RenderFragment SignedIn { get; set; }

        [Parameter]
        public RenderFragment NotSignedIn { get; set; }

        [Inject]
        private IClient Client { get; set; }

        protected override Task OnInitializedAsync()
        {
            Client.SignedInStatusChange += Client_SignedInStatusChange;

            // Subscribing before reading IsSignedIn means a change after this read still reaches
            // the handler.
            _signedInFlag = Client.IsSignedIn;

            return Task.CompletedTask;
        }

        private async Task Client_SignedInStatusChange(MelneviaConnectionStatus arg)
        {
            // The status's IsConnected value is taken as the signed-in state.
            _signedInFlag = arg.IsConnected;
            await InvokeAsync(StateHasChanged);
        }
    }
}
