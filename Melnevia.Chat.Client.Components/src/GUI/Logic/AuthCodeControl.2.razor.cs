/*
 * Completes sign-in with an emailed code. The code comes either from the user or from the URL
 * handler's token event. In the event case it arrives Base64-encoded and is decoded and submitted
 * at once. SignIn sends VerifyToken with Email and Token. An error shows its code and message, and
 * success navigates to a return URL limited to the app's base.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Extensions;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base.Extensions;
using Melnevia.Chat.Client.Logic;
using System.Text;

namespace Melnevia.Chat.Client.Components.GUI.Logic;

public partial class AuthCodeControl : ComponentBase
{
    [Inject] ITranslator<TransC> Translator { get; set; } = null!;
    [Inject] UrlHandlerService UrlHandlerService { get; set; } = null!;
    [Inject] ISessionService MelneviaUserService { get; set; } = null!;
    [Inject] NavigationManager NavigationManager { get; set; } = null!;
    [Inject] IClientTransport Transport { get; set; } = null!;
    [Inject] IClient Client { get; set; } = null!;

    [Parameter] public string ReturnUrl { get; set; }
    public string Token { get; set; } = string.Empty;
    public string ErrorCode { get; set; }
    [Parameter] public string Email { get; set; } = string.Empty;
    public string Error { get; set; }

    private void OnUrlHandlerServiceOnChatAuthTokenReceived(string token)
    {
        // Convert.FromBase64String throws FormatException on input that is not valid Base64.
        var code = Encoding.UTF8.GetString(Convert.FromBase64String(token));

        Token = code;
        // Neither InvokeAsync call is awaited; they dispatch the re-render and the sign-in onto
        // the renderer.
        InvokeAsync(StateHasChanged);
        InvokeAsync(SignIn);
    }

    private async Task SignIn()
    {
        var response = await Client.Request<VerifyTokenResponse>(new VerifyToken() { Email = Email, Code = Token });
        if (response.IsError())
        {
            ErrorCode = response.Code;
            Error = response.Message?.ToString();
            await InvokeAsync(StateHasChanged);
        }
        else
        {
            NavigationManager.NavigateTo(LocalReturnUrl()); 
        }
    }

    /// <summary>
    /// A relative ReturnUrl resolves against BaseUri and is kept. An absolute one pointing
    /// elsewhere fails the prefix test, and the method falls back to "/".
    /// </summary>
    private string LocalReturnUrl()
    {
        if (string.IsNullOrEmpty(ReturnUrl))
            return "/";
        var baseUri = NavigationManager.BaseUri;
        // This Uri.TryCreate overload resolves ReturnUrl relative to the base, so a path such as
        // "rooms" becomes BaseUri plus "rooms".
        if (Uri.TryCreate(new Uri(baseUri), ReturnUrl, out var target)
            && target.AbsoluteUri.StartsWith(baseUri, StringComparison.OrdinalIgnoreCase))
            return target.AbsoluteUri;
        return "/";
    }

    protected override Task OnInitializedAsync()
    {
        UrlHandlerService.ChatAuthTokenReceived += OnUrlHandlerServiceOnChatAuthTokenReceived;
        return Task.CompletedTask;
    }
    private async Task HandleKeyDown(KeyboardEventArgs obj)
    {
        // Pressing Enter submits the code the same way a click would.
        if (obj.Key == "Enter")
            await SignIn();
    }
}
