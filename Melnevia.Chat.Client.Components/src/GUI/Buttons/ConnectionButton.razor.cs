/*
 * Button that mirrors the transport's connection state and the client's signed-in status, and
 * re-renders when either one changes. Each event handler updates its cached field only when the
 * new value differs, refreshes the display name, then queues a render through InvokeAsync. On
 * first render it may load the stored session on a web-server instance before reading the
 * signed-in flag. Its actions either raise the login prompt or clear the session and then drop the
 * transport.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Components.Apps.Session;
using Melnevia.Chat.Client.Logic;
using System.Timers;

namespace Melnevia.Chat.Client.Components.GUI.Buttons
{
    public partial class ConnectionButton
	{
		private State State
		{ get; set; }

		private bool SignedIn
		{ get; set; } = false;

		private string? DisplayName
		{ get; set; }

		[Inject]
		private IInstanceInfo InstanceInfo
		{ get; set; } = default!;

		[Inject]
		private ISessionService SessionService
		{ get; set; } = default!;

		[Inject]
		private IClient Client
		{ get; set; } = default!;

		[Inject]
		private IDialogService DialogService
		{ get; set; } = default!;

		[Inject]
		private IClientTransport Transport
		{ get; set; } = default!;

		private bool InProgress { get; set; } = true;

		protected override async Task OnInitializedAsync()
		{
			Transport.ConnectionStatusChange += TransportOnConnectionStatusChange;
			State = Transport.Status;
			Client.SignedInStatusChange += ClientOnSignedInStatusChange;

			// SignedIn is still false at this point, so this call leaves DisplayName unset; the
			// name is filled in only after the signed-in event reports a change.
			HandleStatues();
		}

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (firstRender)
			{
				// The session is loaded only on a web-server instance, and only when the current
				// session state has no user id yet.
				if (InstanceInfo.IsWebServer)
					if (SessionService.State()?.MelneviaUserId == null)
					{
						await SessionService.LoadSession();
					}

				SignedIn = Client.IsSignedIn;
				// InProgress starts true and is cleared only here, once the first-render session
				// check has finished.
				InProgress = false;
				await InvokeAsync(StateHasChanged);
			}
		}

		private void HandleStatues()
		{
			// DisplayName is read only while signed in; after sign-out it keeps its last value.
			if (SignedIn)
			{
				var sessionInformation = SessionService.State();

				DisplayName = sessionInformation.DisplayName;
			}
		}

		private async Task ClientOnSignedInStatusChange(MelneviaConnectionStatus arg)
		{
			if (SignedIn != arg.IsConnected)
			{
				SignedIn = arg.IsConnected;
				HandleStatues();

				await InvokeAsync(StateHasChanged);
			}
		}

		private async Task TransportOnConnectionStatusChange(ConnectionStatus arg)
		{
			if (State != arg.State)
			{
				State = arg.State;
				HandleStatues();

				await InvokeAsync(StateHasChanged);
			}
		}

		private async Task Connect()
		{
			// The login prompt is shown unless the transport state equals State's default value
			// and the client is already signed in.
			if (State != default(State) || !Client.IsSignedIn)
				DialogService.RequestLoginPrompt();
		}

		[Parameter]
		public bool VisiblieIfSignedIn { get; set; }

		private async Task Disconnect()
		{
			// The session is cleared before the transport disconnects.
			await SessionService.SetSession(null);
			await Transport.Disconnect();
		}
	}
}
