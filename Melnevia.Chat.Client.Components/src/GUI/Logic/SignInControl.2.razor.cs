/*
 * Runs the first step of email sign-in. On first render it fills Email from the settings app's
 * LastEmail. SignIn reconnects the transport, stores Email as LastEmail and sends a SignInRequest
 * without waiting for a reply. The SignInResponse arrives through the transport subscription made
 * at initialization. An error goes to the dialog service, and success navigates to the authcode
 * page with the email and an optional returnUrl query.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using static Melnevia.Chat.Abstraction.Extensions.ErrorHelper;
using Melnevia.Chat.Client.Components.GUI.Utils;
using Melnevia.Chat.Client.Components.Logic;
using Melnevia.Chat.Client.Components.Apps.Settings;
using SettingsService = Melnevia.Chat.Client.Components.Logic.SettingsService;
using Melnevia.Chat.Client.Components.Apps.Session;
using System.Web;
using Melnevia.Chat.Abstraction.Client.UI;
using Melnevia.Chat.Client.Components.Apps;

namespace Melnevia.Chat.Client.Components.GUI.Logic;

// ReSharper disable once InconsistentNaming
public partial class SignInControl : ComponentBase
{
    [Inject] ITranslator<TransC> Translator { get; set; } = null!;
    [Inject] IApplicationRunner ApplicationRunner { get; set; } = null!;
    [Inject] UrlHandlerService UrlHandlerService { get; set; } = null!;
    [Inject] SettingsService SettingsService { get; set; } = null!;
    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] NavigationManager NavigationManager { get; set; } = null!;
    [Inject] IClientTransport Transport { get; set; } = null!;
    [Inject] IClient Client { get; set; } = null!;
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string ReturnUrl { get; set; }
    private ElementReference _emailField;

    private string Email { get; set; } = string.Empty;
    public string Error { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // The handler receives topic, payload and token for every SignInResponse the transport
        // delivers.
        Transport.Subscribe<SignInResponse>(SignInResponseHandler);
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // If the settings app's context is not an IThinClientContext, the field stays empty.
            var c = await ApplicationRunner.GetContext<SettingsApp>() as IThinClientContext;
            if (c == null) return;
            var s = await SettingsService.Get(c);
            Email = s.LastEmail ?? string.Empty;

            await InvokeAsync(StateHasChanged);
        }
    }
    private async Task SignInResponseHandler(string topic, SignInResponse arg, string token)
    {
        if (arg.IsError())
        {
            DialogService.Error(arg);
        }
        else
        {
            var encodedQuery = HttpUtility.UrlEncode(Email);
            var returnUrlParam = !string.IsNullOrEmpty(ReturnUrl)
                ? "?returnUrl=" + HttpUtility.UrlEncode(ReturnUrl)
                : string.Empty;
            // The relative route resolves against the app's base URI, giving "authcode/<email>" or
            // "authcode/<email>?returnUrl=<encoded>".
            NavigationManager.NavigateTo($"authcode/{encodedQuery}{returnUrlParam}");
        }

        await InvokeAsync(StateHasChanged);
    }
    public async Task SignIn()
    {
        try
        {
            DialogService.StartAction(nameof(SignIn));
            // Disconnecting and then connecting gives the request a fresh connection.
            await Transport.Disconnect();
            await Transport.Connect();

            // The error is cleared only after reconnecting succeeds; if reconnecting throws, the
            // catch sets a new error.
            Error = null;

            if (await ApplicationRunner.GetContext<SettingsApp>() is not IThinClientContext c)
            {
                Error = Translator["signInControlSettingsContextUnavailable"];
                DialogService.EndAction();
                return;
            }
            var s = await SettingsService.Get(c);
            // The stored LastEmail is what OnAfterRenderAsync reads on a later first render to
            // fill the field.
            await SettingsService.Update(c, a =>
            {
                a.LastEmail = Email;
                a.DisplayName = a.DisplayName;
                return a;
            });
            // Send does not return the response; the outcome reaches SignInResponseHandler.
            await Client.Send(new SignInRequest() { Email = Email});
        }
        catch (Exception ex)
        {
            // The exception goes to the dialog, and its full ToString text is also kept in Error.
            DialogService.Error(ex);
            Error = ex.ToString();
        }

        // EndAction runs after the try and catch, so it also runs after an exception; the early
        // return ends the action itself, pairing every StartAction.
        DialogService.EndAction();
    }

    private async Task HandleKeyDown(KeyboardEventArgs obj)
    {
        if (obj.Key == "Enter")
        {
            await InvokeAsync(StateHasChanged);
            await SignIn();
        }
    }
}
