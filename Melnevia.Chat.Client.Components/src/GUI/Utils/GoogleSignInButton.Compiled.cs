/*
 * Signs the user in with a Google ID token, then navigates within the app. In the default mode, a
 * script draws Google's button into this instance's div after first render and calls
 * OnGoogleCredentialReceived back through a .NET object reference. In external mode, a plain
 * button opens sign-in through a script with a redirect target, and the token comes back through
 * the UrlHandlerService event. Both paths send the token to the server, store the returned session
 * and navigate. Any failure is shown in _error below the button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Logic;
using Melnevia.Chat.Client.Translators;

namespace Melnevia.Chat.Client.Components.GUI.Utils;

public class GoogleSignInButton : ComponentBase, IDisposable
{
    /// <summary>
    /// Inline logo markup, added raw before the external button's caption.
    /// </summary>
    private const string GoogleLogoMarkup =
        "<span class=\"me-2\"><svg xmlns=\"http://www.w3.org/2000/svg\" width=\"18\" height=\"18\" viewBox=\"0 0 48 48\">"
        + "<path fill=\"#EA4335\" d=\"M24 9.5c3.5 0 6.6 1.2 9.1 3.2l6.8-6.8C35.8 2.5 30.2 0 24 0 14.6 0 6.6 5.4 2.6 13.3l7.9 6.1C12.4 13.2 17.7 9.5 24 9.5z\"></path>\r\n                "
        + "<path fill=\"#4285F4\" d=\"M46.5 24.5c0-1.6-.1-3.1-.4-4.5H24v8.5h12.7c-.6 3-2.3 5.5-4.8 7.2l7.5 5.8c4.4-4.1 7.1-10.1 7.1-17z\"></path>\r\n                "
        + "<path fill=\"#FBBC05\" d=\"M10.5 28.6A14.6 14.6 0 0 1 9.5 24c0-1.6.3-3.1.7-4.6l-7.9-6.1A23.9 23.9 0 0 0 0 24c0 3.9.9 7.5 2.6 10.7l7.9-6.1z\"></path>\r\n                "
        + "<path fill=\"#34A853\" d=\"M24 48c6.2 0 11.4-2 15.2-5.5l-7.5-5.8c-2 1.4-4.6 2.2-7.7 2.2-6.3 0-11.6-3.7-13.5-9l-7.9 6.1C6.6 42.6 14.6 48 24 48z\"></path></svg></span>\r\n        ";

    private DotNetObjectReference<GoogleSignInButton>? _selfRef;
    /// <summary>
    /// The Guid suffix keeps the id unique, so several buttons on one page each get their own
    /// target div.
    /// </summary>
    private readonly string _buttonId = $"google-signin-btn-{Guid.NewGuid():N}";
    private string? _error;
    /// <summary>
    /// The mode actually used for rendering and event subscription. The ExternalMode parameter is
    /// compared against it to detect changes.
    /// </summary>
    private bool _externalMode;

    /// <summary>
    /// The returnUrl query value, used only when the ReturnUrl parameter is blank.
    /// </summary>
    private string? _urlReturnUrl;

    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private IClient Client { get; set; } = default!;
    [Inject] private ISessionService SessionService { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private UrlHandlerService UrlHandlerService { get; set; } = default!;
    [Inject] private IOptions<GoogleSignInOptions> GoogleSignInOptions { get; set; } = default!;
    [Inject] private ITranslator<TransC> Translator { get; set; } = default!;
    [Parameter] public string? ClientId { get; set; }
    [Parameter] public bool ExternalMode { get; set; }
    [Parameter] public string? ExternalRedirectUri { get; set; }
    [Parameter] public string? ReturnUrl { get; set; }

    /// <summary>
    /// Precedence is the ClientId parameter first, which OnInitialized fills from the clientId
    /// query value when blank, then the configured option.
    /// </summary>
    private string ResolvedClientId =>
        string.IsNullOrWhiteSpace(ClientId)
            ? GoogleSignInOptions.Value.ClientId
            : ClientId;

    /// <summary>
    /// Precedence is the parameter, then the redirectUri query value (both set through
    /// OnInitialized), then the configured option, then a fixed fallback address.
    /// </summary>
    private string ResolvedExternalRedirectUri =>
        string.IsNullOrWhiteSpace(ExternalRedirectUri)
            ? GoogleSignInOptions.Value.ExternalRedirectUri ?? "https://melnevia.example/google-callback"
            : ExternalRedirectUri;

    private string? ResolvedReturnUrl =>
        string.IsNullOrWhiteSpace(ReturnUrl)
            ? _urlReturnUrl
            : ReturnUrl;

    protected override void OnInitialized()
    {
        var uri = new Uri(NavigationManager.Uri);
        var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
        _urlReturnUrl = query["returnUrl"];

        if (string.IsNullOrWhiteSpace(ClientId))
            ClientId = query["clientId"];
        if (string.IsNullOrWhiteSpace(ExternalRedirectUri))
            ExternalRedirectUri = query["redirectUri"];

        var currentHost = uri.Host;
        if (!ExternalMode)
        {
            // Unless external mode is requested explicitly, it is switched on only when the page
            // host equals one of two fixed addresses.
            ExternalMode = string.Equals(currentHost, "0.0.0.1", StringComparison.OrdinalIgnoreCase)
                           || string.Equals(currentHost, "0.0.0.0", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Subscribes or unsubscribes only when the mode changes, so parameters sent again never attach
    /// the handler twice.
    /// </summary>
    protected override void OnParametersSet()
    {
        var wasExternal = _externalMode;
        _externalMode = ExternalMode;

        // Subscribe when entering external mode
        if (_externalMode && !wasExternal)
        {
            UrlHandlerService.GoogleIdTokenReceived += OnGoogleIdTokenReceived;
        }
        else if (!_externalMode && wasExternal)
        {
            UrlHandlerService.GoogleIdTokenReceived -= OnGoogleIdTokenReceived;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The script needs the target div in the DOM, hence first render only. External mode has
        // no such div.
        if (!firstRender || _externalMode)
            return;

        if (string.IsNullOrWhiteSpace(ResolvedClientId))
        {
            _error = "Google ClientId is not configured";
            await InvokeAsync(StateHasChanged);
            return;
        }

        // The reference lets the script call OnGoogleCredentialReceived on this instance. Dispose
        // releases it.
        _selfRef = DotNetObjectReference.Create(this);
        try
        {
            await JS.InvokeVoidAsync(
                "melneviaGoogleSignIn.renderButton",
                _buttonId,
                ResolvedClientId,
                _selfRef);
        }
        catch (Exception ex)
        {
            _error = ex.Message;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Clears any earlier error first. The token arrives later through OnGoogleIdTokenReceived, not
    /// from this call.
    /// </summary>
    private async Task StartExternalGoogleSignIn()
    {
        _error = null;

        if (string.IsNullOrWhiteSpace(ResolvedClientId))
        {
            _error = "Google ClientId is not configured";
            await InvokeAsync(StateHasChanged);
            return;
        }

        try
        {
            await JS.InvokeVoidAsync(
                "melneviaGoogleSignIn.openExternalSignIn",
                ResolvedClientId,
                ResolvedExternalRedirectUri);
        }
        catch (Exception ex)
        {
            _error = ex.Message;
            await InvokeAsync(StateHasChanged);
        }
    }

    private void OnGoogleIdTokenReceived(string idToken)
    {
        // The event may fire outside the component's dispatcher, so the work is queued onto it.
        // The task is discarded, and the called method catches its own exceptions.
        _ = InvokeAsync(async () => await OnGoogleCredentialReceived(idToken));
    }

    [JSInvokable]
    public async Task OnGoogleCredentialReceived(string idToken)
    {
        try
        {
            // Paired with EndAction in finally, so the action ends whether sign-in succeeds, fails
            // or throws.
            DialogService.StartAction("GoogleSignIn");

            var response = await Client.Request<VerifyTokenResponse>(
                new GoogleSignInRequest { IdToken = idToken });

            // A null response only sets the inline error. An error response also raises a dialog,
            // keyed by its Code or by GoogleSignInFailed.
            if (response is null || response.IsError())
            {
                if (response is not null)
                    DialogService.Error(Translator, response.Code ?? "GoogleSignInFailed", response?.Message ?? "");
                _error = response?.Message ?? "Google sign-in failed";
                await InvokeAsync(StateHasChanged);
                return;
            }

            await SessionService.SetSession(response);

            // A return URL outside the app falls back to the root. For example, an address on
            // another host resolves outside the base and yields /.
            var target = !string.IsNullOrWhiteSpace(ResolvedReturnUrl) && IsAppUrl(ResolvedReturnUrl!)
                ? ResolvedReturnUrl!
                : "/";

            NavigationManager.NavigateTo(target, forceLoad: false);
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

    /// <summary>
    /// Resolves url against the base address, so relative paths count as in-app. Accepts it only if
    /// the absolute form starts with the base; input that cannot be resolved returns false.
    /// </summary>
    private bool IsAppUrl(string url)
    {
        var baseUri = new Uri(NavigationManager.BaseUri);
        if (!Uri.TryCreate(baseUri, url, out var absolute))
            return false;
        return absolute.AbsoluteUri.StartsWith(baseUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase);
    }

    public void Dispose()
    {
        // Unsubscribes only in external mode, matching the case where OnParametersSet subscribed.
        if (_externalMode)
        {
            UrlHandlerService.GoogleIdTokenReceived -= OnGoogleIdTokenReceived;
        }
        _selfRef?.Dispose();
    }

    /// <summary>
    /// Sequence numbers differ between the branches: 0 to 5 for the external button, 6 to 8 for the
    /// script's div, and 9 to 11 in AddError.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_externalMode)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", "btn btn-outline-light");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartExternalGoogleSignIn));
            builder.AddMarkupContent(4, GoogleLogoMarkup);
            builder.AddContent(5, Translator["signInControlContinueWithGoogle"]);
            builder.CloseElement();
            AddError(builder);
            return;
        }

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "id", _buttonId);
        builder.AddAttribute(8, "class", "d-flex justify-content-center");
        builder.CloseElement();
        AddError(builder);
    }

    private void AddError(RenderTreeBuilder builder)
    {
        // No error element is rendered at all when _error is null or empty.
        if (string.IsNullOrEmpty(_error))
            return;
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "text-danger small mt-2");
        builder.AddContent(11, _error);
        builder.CloseElement();
    }
}
