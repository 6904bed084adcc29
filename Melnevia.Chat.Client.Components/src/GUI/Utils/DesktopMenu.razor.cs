/*
 * Desktop navigation menu that tracks whether the user is signed in and lists the apps that can be
 * opened. On initialization it reads the client's sign-in flag, subscribes to sign-in status
 * changes and to app installs, and builds the app list from the application manager. Both event
 * handlers update state and re-render through InvokeAsync, so they can be raised outside the
 * render thread. Navigation buttons reload the whole page, apps open in a dialog tied to ChatId,
 * and signing out clears the session and resets the local flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.AppsDescription;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Controls.Dialogs;
using Melnevia.Chat.Client.Logic;

namespace Melnevia.Chat.Client.Components.GUI.Utils
{
    public partial class DesktopMenu : ComponentBase
    {
        /// <summary>
        /// Passed to the application dialog so an opened app is linked to this chat.
        /// </summary>
        [Parameter]
        public string ChatId { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        private bool SignedIn { get; set; }
        private List<KeyValuePair<string, IApp>> Apps { get; set; } = new();

        [Inject]
        private ITranslator<TransC> Translator { get; set; }
        [Inject]
        private ISessionService SessionService { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }
        [Inject]
        private IDialogService DialogService { get; set; }
        [Inject]
        private IClient Client { get; set; }
        [Inject]
        private IApplicationInstaller ApplicationInstaller { get; set; }
        [Inject]
        private IApplicationManager ApplicationManager { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Seeded from the client here; later changes arrive through SignedInStatusChange.
            SignedIn = Client.IsSignedIn;
            Client.SignedInStatusChange += Client_SignedInStatusChange;
            var data = ApplicationManager.GetApplications().ToList();
            // Only non-utility apps are listed, and only those with an action named "MelneviaMain"
            // or an action that takes no arguments.
            Apps = [.. data.Where(app => app.Value.GetActions().Any(a => a.Name=="MelneviaMain" || a.Arguments.Count == 0)).Where(app=>!app.Value.IsUtility)];
            ApplicationInstaller.ApplicationInstalled += ApplicationInstaller_ApplicationInstalled;
        }

        private void ApplicationInstaller_ApplicationInstalled(object? sender, IApp application)
        {
            // Installed apps are appended as they are, keyed by Id, without the action and utility
            // filter used during initialization.
            var item = new KeyValuePair<string, IApp>(application.Id, application);
            Apps.Add(item);
            // Fire-and-forget re-render through InvokeAsync, because the installer event may be
            // raised outside the component's synchronization context.
            InvokeAsync(StateHasChanged);
        }

        private async Task Client_SignedInStatusChange(Abstraction.Models.MelneviaConnectionStatus status)
        {
            // Connection state stands in for sign-in state, so a lost connection also clears
            // SignedIn.
            SignedIn = status.IsConnected;
            await InvokeAsync(StateHasChanged);
        }

        private void GoHome()
        {
            // The true argument forces a full page reload instead of client-side routing; the
            // other navigation methods do the same.
            NavigationManager.NavigateTo("/home", true);
        }

        private void GoChat()
        {
            NavigationManager.NavigateTo("/chat", true);
        }

        private void GoContacts()
        {
            NavigationManager.NavigateTo("/contacts", true);
        }

        private void OpenApp(string appId)
        {
            // No extra argument is passed, so the app opens in a dialog bound only to its id and
            // ChatId.
            DialogService.OpenApplication(appId, null, ChatId);
        }

        private Task SignIn()
        {
            // The login page is told to return to /home after sign-in.
            ConnectionError.NavigateToLogin(NavigationManager, "/home");
            return Task.CompletedTask;
        }

        private async Task SignOut()
        {
            // A null session clears the stored credentials; SignedIn is then set directly rather
            // than waiting for the client's status event.
            await SessionService.SetSession(null);
            SignedIn = false;
            await InvokeAsync(StateHasChanged);
        }
    }
}
