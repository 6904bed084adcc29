/*
 * Handles the settings view's events for the same payload: signing in and out, saving the UI
 * culture, fetching the recovery phrase, showing the key-import request, and running diagnostics.
 * It also keeps a dark-mode flag that is read from and written to the browser through JS interop.
 * Action names come from nameof on ISettingsApp members, so they follow renames of those members.
 * Fields such as recoveryphrase, userName and darkModeEnabled are set by handlers and read when
 * the component renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Base;
using Melnevia.Chat.Base.I18N;
using Melnevia.Chat.Client.Base.Abstractions;
using Melnevia.Chat.Client.Components.Apps.Session;
using Melnevia.Chat.Client.Logic;

namespace Melnevia.Chat.Client.Components.Apps.Settings
{
    public partial class GetSettingsResponseControl : BasePayloadControlThinClient<GetSettingsResponse, SettingsApp>
    {
        private string recoveryphrase = string.Empty;
        private string userName = string.Empty;
        /// <summary>
        /// Starts true and is replaced by the browser's value after the first render; ApplyDarkMode
        /// pushes the flag back to the browser.
        /// </summary>
        private bool darkModeEnabled = true;

        [Inject]
        private IJSRuntime JSRuntime { get; set; } = null!;

        [Inject]
        private ISessionService SessionService { get; set; } = null!;

        [Inject]
        private IClient Client { get; set; } = null!;

        [Inject]
        private IApplicationRunner ApplicationRunner { get; set; } = null!;

        [Inject]
        private ITranslator<TransC> Translator { get; set; } = null!;

        [Inject]
        private ICultureManager T { get; set; } = null!;


        protected override async Task OnInitializedAsync()
        {
            if (Client.IsSignedIn) userName = await GetDisplayName();
        }
        /// <summary>
        /// JS interop is only usable once the component has rendered, so the theme is read on the
        /// first render. StateHasChanged then re-renders with the real value.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                darkModeEnabled = await JSRuntime.InvokeAsync<bool>("melneviaTheme.getDarkMode");
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Sends the current flag without reading anything back, so callers set darkModeEnabled
        /// before calling.
        /// </summary>
        private Task ApplyDarkMode()
            => JSRuntime.InvokeVoidAsync("melneviaTheme.setDarkMode", darkModeEnabled).AsTask();
        private async Task SignIn()
        {
            DialogService.RequestLoginPrompt();
        }
        private async Task Signout()
        {
            await this.SessionService.SetSession(null);
            // The client tells the page (the header, the signed-in parts) from the emptied session.
            await Client.Init();
            await InvokeAsync(StateHasChanged);
        }
        private async Task SaveSettings()
        {
            // The culture is applied locally first, then the payload goes to the Save action.
            this.T.SetupCulture(Payload.Settings.UICulture);
            await RunAction(nameof(ISettingsApp.Save), Payload);
            await InvokeAsync(StateHasChanged);
        }
        private async Task ShowRecoveryPhrase()
        {
            var getIdentityResponse = await RunAction<MelneviaIdentityResponse>(nameof(ISettingsApp.GetIdentity), null);
            // A null response or phrase becomes an empty string, leaving the reveal button in
            // place.
            recoveryphrase = getIdentityResponse?.MnemonicPhrase ?? string.Empty;
            await InvokeAsync(StateHasChanged);
        }
        private async Task<string> GetDisplayName()
        {
            var s = await SessionService.LoadSession();
            // A null Settings gives no email part, the same as an empty LastEmail.
            string? signInEmail = Payload.Settings?.LastEmail;
            var bracketedEmail = string.IsNullOrEmpty(signInEmail) ? "" : " <" + signInEmail + ">";
            var displayNameAndAccount = $"{s.DisplayName}{bracketedEmail} ({s.MelneviaUserId})";
            return displayNameAndAccount;
        }
        private string GetTranslatedLanguage(string culture)
        {
            var c = T.Cultures.FirstOrDefault(x => x.Code == culture);
            return Translator[c.NameKey];
        }
        private async Task ShowImportKey()
        {
            var request = await RunAction<ImportKeyRequest>(nameof(ISettingsApp.ShowImportKey), null);
            await this.ParentFrame.Show(request);
        }
        private async Task ActionCalled((Abstraction.AppsDescription.ApplicationActionDescription Action, IPayload? ReceivedPayload) nfo)
        {
            // The Save action is matched by SettingsApp's full type name, a dot, and the member
            // name.
            if (nfo.Action.Name == typeof(SettingsApp).FullName + '.' + nameof(ISettingsApp.Save)) T.SetupCulture(Payload.Settings.UICulture);
            else if (nfo.ReceivedPayload != null) await ParentFrame.Show(nfo.ReceivedPayload);
        }

        /// <summary>
        /// Stores the diagnostics payload for rendering; the event callback's re-render displays
        /// it.
        /// </summary>
        private async Task Diagnostics() => DiagnosticsData = await ApplicationRunner.RunAction<SettingsApp>(nameof(ISettingsApp.Diagnostics));
        private IPayload? DiagnosticsData { get; set; }
        public override bool HasActions => false;
    }
}
