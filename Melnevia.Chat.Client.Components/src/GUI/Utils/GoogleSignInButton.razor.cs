/*
 * Google sign-in button with two modes. In normal mode, after the first render it asks a
 * JavaScript helper to draw the button into the element with _buttonId, passing a
 * DotNetObjectReference so the script can call OnGoogleCredentialReceived with an ID token. In
 * external mode StartExternalGoogleSignIn opens an outside sign-in page, and the token comes back
 * through UrlHandlerService's GoogleIdTokenReceived event, which is subscribed only while that
 * mode is on. Either way the token is sent to the server, the returned session is stored, and the
 * user is sent to a return URL that must stay under the app's base URI.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Logic;
using Microsoft.Extensions.Options;
using System.Diagnostics;
using System.Web;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public partial class GoogleSignInButton : ComponentBase, IDisposable
    {
        [Parameter]
        public string ClientId { get; set; }

        [Parameter]
        public bool ExternalMode { get; set; }

        [Parameter]
        public string ExternalRedirectUri { get; set; }

        [Parameter]
        public string ReturnUrl { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; }

        [Inject]
        private ITranslator<TransC> Translator { get; set; }

        [Inject]
        private IClient Client { get; set; }

        [Inject]
        private ISessionService SessionService { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private UrlHandlerService UrlHandlerService { get; set; }

        [Inject]
        private IOptions<GoogleSignInOptions> GoogleSignInOptions { get; set; }

        /// <summary>
        /// The random suffix keeps ids distinct when several buttons are on one page.
        /// </summary>
        private string _buttonId = $"google-signin-btn-{Guid.NewGuid():N}";
        /// <summary>
        /// Created only on the first render in normal mode and disposed in Dispose.
        /// </summary>
        private DotNetObjectReference<GoogleSignInButton> _selfRef;
        private string _error;
        /// <summary>
        /// The mode applied in the last OnParametersSet, compared with the new value so the event
        /// is subscribed or unsubscribed once per change.
        /// </summary>
        private bool _externalMode;
        private string _urlReturnUrl;

        /// <summary>
        /// An explicit ClientId wins; a blank or whitespace value falls back to the configured
        /// options.
        /// </summary>
        private string ResolvedClientId => !string.IsNullOrWhiteSpace(ClientId)
            ? ClientId
            : GoogleSignInOptions.Value.ClientId;

        private string ResolvedExternalRedirectUri
        {
            get
            {
                // Order of precedence is the parameter, then the options, then a built-in
                // fallback.
                return string.IsNullOrWhiteSpace(ExternalRedirectUri)
                    ? GoogleSignInOptions.Value.ExternalRedirectUri ?? "https://app.example/google-callback"
                    : ExternalRedirectUri;
            }
        }
        /// <summary>
        /// The ReturnUrl parameter takes priority over the returnUrl query value captured in
        /// OnInitialized.
        /// </summary>
        private string ResolvedReturnUrl => !string.IsNullOrWhiteSpace(ReturnUrl)
            ? ReturnUrl
            : _urlReturnUrl;

        protected override void OnInitialized()
        {
            var uri = new Uri(NavigationManager.Uri);
            var q = HttpUtility.ParseQueryString(uri.Query);
            _urlReturnUrl = q["returnUrl"];
            // Query values only fill parameters left blank; for example, clientId in the query
            // sets ClientId only when none was passed.
            if (string.IsNullOrWhiteSpace(ClientId))
                ClientId = q["clientId"];
            if (string.IsNullOrWhiteSpace(ExternalRedirectUri))
                ExternalRedirectUri = q["redirectUri"];
            var host = uri.Host;
            // External mode turns on automatically for two fixed host values and is never turned
            // off here.
            if (!ExternalMode)
                ExternalMode = string.Equals(host, "0.0.0.1", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(host, "0.0.0.0", StringComparison.OrdinalIgnoreCase);
        }

        protected override void OnParametersSet()
        {
            var prevExternal = _externalMode;
            _externalMode = ExternalMode;
            // Runs after OnInitialized, so a mode taken from the host is applied here; repeated
            // calls with the same mode change nothing.
            if (_externalMode && !prevExternal)
                UrlHandlerService.GoogleIdTokenReceived += OnGoogleIdTokenReceived;
            else if (!_externalMode && prevExternal)
                UrlHandlerService.GoogleIdTokenReceived -= OnGoogleIdTokenReceived;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only the first render in normal mode sets up the script-drawn button.
            if (!firstRender || _externalMode)
                return;

            if (string.IsNullOrWhiteSpace(ResolvedClientId))
            {
                _error = "Google ClientId is not configured";
                await InvokeAsync(StateHasChanged);
                return;
            }

            _selfRef = DotNetObjectReference.Create(this);

            try
            {
                // Script errors are shown as error text instead of propagating out of the render
                // callback.
                await JS.InvokeVoidAsync("melneviaGoogleSignIn.renderButton", _buttonId, ResolvedClientId, _selfRef);
            }
            catch (Exception ex)
            {
                _error = ex.Message;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task StartExternalGoogleSignIn()
        {
            // Clears any previous error so a retry starts clean.
            _error = null;
            if (string.IsNullOrWhiteSpace(ResolvedClientId))
            {
                _error = "Google ClientId is not configured";
                await InvokeAsync(StateHasChanged);
                return;
            }

            try
            {
                await JS.InvokeVoidAsync("melneviaGoogleSignIn.openExternalSignIn", ResolvedClientId, ResolvedExternalRedirectUri);
            }
            catch (Exception ex)
            {
                _error = ex.Message;
                await InvokeAsync(StateHasChanged);
            }
        }

        private void OnGoogleIdTokenReceived(string idToken)
        {
            // Handling is marshalled onto the renderer through InvokeAsync and the task is
            // discarded; exceptions are caught inside OnGoogleCredentialReceived.
            _ = InvokeAsync(async () => await OnGoogleCredentialReceived(idToken));
        }

        /// <summary>
        /// Called from JavaScript through _selfRef in normal mode, and from the URL handler event
        /// in external mode.
        /// </summary>
        [JSInvokable]
        public async Task OnGoogleCredentialReceived(string idToken)
        {
            try
            {
                // Paired with EndAction in the finally block, so the action ends on success, on
                // error and on early return.
                DialogService.StartAction("GoogleSignIn");
                var response = await Client.Request<VerifyTokenResponse>(new GoogleSignInRequest
                {
                    IdToken = idToken
                });

                // A null response only sets the local error text; an error response also shows a
                // dialog using its Code, or GoogleSignInFailed when Code is null.
                if (response == null || response.IsError())
                {
                    if (response != null)
                        DialogService.Error(Translator, response.Code ?? "GoogleSignInFailed", response?.Message ?? "");
                    _error = response?.Message ?? "Google sign-in failed";
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                await SessionService.SetSession(response);
                // A missing return URL, or one outside the base URI, falls back to "/".
                var url = ToLocalUrl(ResolvedReturnUrl) ?? "/";
                Debug.WriteLine("Google sign-in successful, navigating to return URL: " + url);
                // Navigates on the client side without reloading the page.
                NavigationManager.NavigateTo(url, false);
            }
            catch (Exception ex)
            {
                _error = ex.Message;
                await InvokeAsync(StateHasChanged);
            }
            finally
            {
                DialogService.EndAction();
            }
        }

        private string ToLocalUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;
            var baseUri = new Uri(NavigationManager.BaseUri);
            // Relative URLs are resolved against the base URI; an absolute URL keeps its own host.
            if (!Uri.TryCreate(baseUri, url, out var absolute))
                return null;
            // The URL is accepted only when its resolved form starts with the base URI, and the
            // original string is returned, not the resolved one. For example, "chat" resolves
            // under the base and is kept, while an absolute URL on another host is rejected.
            return absolute.AbsoluteUri.StartsWith(baseUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase)
                ? url
                : null;
        }

        public void Dispose()
        {
            // Unsubscribes only when external mode was active, matching the subscription made in
            // OnParametersSet.
            if (_externalMode)
                UrlHandlerService.GoogleIdTokenReceived -= OnGoogleIdTokenReceived;
            _selfRef?.Dispose();
        }
    }
}
