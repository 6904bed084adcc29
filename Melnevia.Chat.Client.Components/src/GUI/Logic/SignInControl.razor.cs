/*
 * Collects an email address and starts the sign-in flow. After first render the address is
 * prefilled from the settings app's stored LastEmail. On submit it is saved back to settings and
 * sent as a SignInRequest over a freshly reconnected transport. The reply arrives later through
 * the SignInResponse subscription made at initialization. That handler either shows the error in a
 * dialog or navigates to the relative authcode page, carrying the URL-encoded email and, when set,
 * the return URL as a query parameter. Each submit runs inside a dialog action that is ended on
 * the success, failure and missing-context paths.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Components.Apps.Settings;
using Melnevia.Chat.Client.Components.Logic;
using System.Web;

namespace Melnevia.Chat.Client.Components.GUI.Logic
{
    public partial class SignInControl
    {
        #region Properties

        private string Email { get; set; } = string.Empty;

        public string? Error { get; set; }

        private ElementReference _emailField;
        #endregion

        #region Parameters

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string? ReturnUrl { get; set; }

        #endregion
        #region Services

        [Inject]
        private ITranslator<TransC> Translator { get; set; } = default!;

        [Inject]
        private IApplicationRunner ApplicationRunner { get; set; } = default!;

        [Inject]
        private UrlHandlerService UrlHandlerService { get; set; } = default!;

        [Inject]
        private SettingsService SettingsService { get; set; } = default!;

        [Inject]
        private IDialogService DialogService { get; set; } = default!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        private IClientTransport Transport { get; set; } = default!;

        [Inject]
        private IClient Client { get; set; } = default!;

        #endregion

        protected override async Task OnInitializedAsync()
        {
            // The subscription has to exist before SignIn sends its request, because the reply is
            // handled only through this handler.
            Transport.Subscribe<SignInResponse>(SignInResponseHandler);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // The as cast gives null when the context is not an IThinClientContext; Email then
                // stays empty and no extra render is queued.
                var context = await ApplicationRunner.GetContext<SettingsApp>()
                        as IThinClientContext;

                if (context == null)
                {
                    return;
                }
                var settings = await SettingsService.Get(context);
                Email = settings.LastEmail ?? string.Empty;

                await InvokeAsync(StateHasChanged);
            }

        }

        private async Task SignInResponseHandler(
            string topic, SignInResponse arg, string? token)
        {
            if (arg.IsError())
            {
                DialogService.Error(arg);
            }
            else
            {
				var emailParam = HttpUtility.UrlEncode(Email);
				// Example: Email "first last" with ReturnUrl /chat?room=1 gives
				// authcode/first+last?returnUrl=%2fchat%3froom%3d1; without a ReturnUrl the query
				// string is left off.
				var returnUrlParam = !string.IsNullOrEmpty(ReturnUrl)
					? "?returnUrl=" + HttpUtility.UrlEncode(ReturnUrl)
					: string.Empty;
				NavigationManager.NavigateTo($"authcode/{emailParam}{returnUrlParam}");
			}

            await InvokeAsync(StateHasChanged);
        }

        public async Task SignIn()
        {
            try
            {
                DialogService.StartAction(nameof(SignIn));
                // Disconnecting first makes each attempt start on a new connection, even when one
                // was already open.
                await Transport.Disconnect();
                await Transport.Connect();

                Error = null;

                var contextAccount = await ApplicationRunner.GetContext<SettingsApp>();
                if (contextAccount is not IThinClientContext context)
                {
                    Error = Translator["signInControlSettingsContextUnavailable"];
                    // This early return skips the EndAction at the end of the method, so the
                    // action is ended here instead.
                    DialogService.EndAction();
                    return;
                }

                await SettingsService.Get(context);
                await SettingsService.Update(context, (s) =>
                {
                    s.LastEmail = Email;
                    s.DisplayName = s.DisplayName;

                    return s;
                });

                // The outcome of this request is handled in SignInResponseHandler, not here.
                await Client.Send(new SignInRequest() { Email = Email });
            }
            catch (Exception e)
            {
                DialogService.Error(e);

                // Error holds the full exception text, including its stack trace.
                Error = e.ToString();
            }

            DialogService.EndAction();
        }

        private async Task HandleKeyDown(KeyboardEventArgs obj)
        {
            if (obj.Key == "Enter")
            {
                // A render is queued before SignIn begins its reconnect.
                await InvokeAsync(StateHasChanged);
                await SignIn();
            }
        }
    }
}
