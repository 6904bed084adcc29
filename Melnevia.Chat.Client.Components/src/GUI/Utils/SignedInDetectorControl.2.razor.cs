/*
 * Renders SignedIn or NotSignedIn depending on whether the client is signed in, and switches when
 * the client reports a status change; a null fragment for the current state renders nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Client.Controls;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public class SignedInDetectorControl : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (_signedInFlag)
            {
                builder.AddContent(0, SignedIn);
            }
            else
            {
                builder.AddContent(1, NotSignedIn);
            }
        }

        protected override Task OnInitializedAsync()
        {
            // Because the handler is subscribed before IsSignedIn is read, a change that lands
            // between the two lines still reaches it.
            Client.SignedInStatusChange += Client_SignedInStatusChange;
            _signedInFlag = Client.IsSignedIn;
            return Task.CompletedTask;
        }

        private async Task Client_SignedInStatusChange(MelneviaConnectionStatus arg)
        {
            // The status's IsConnected value is used as the signed-in state, and the re-render is
            // dispatched through InvokeAsync.
            _signedInFlag = arg.IsConnected;
            await InvokeAsync(StateHasChanged);
        }

        [Inject]
        private IClient Client { get; set; } = null!;




        [Parameter]
        public RenderFragment ? SignedIn { get; set; }

        [Parameter]
        public RenderFragment? NotSignedIn { get; set; }

        bool _signedInFlag = false;
    }
}
