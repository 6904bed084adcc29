/*
 * Shows a sign-in or sign-out control that reflects two things: the transport's connection state
 * and the client's signed-in state. It subscribes to change events from both during initialization
 * and re-renders only when a value actually changes. On first render it loads the web app's
 * session if needed, reads Client.IsSignedIn and clears the in-progress flag. Connect opens the
 * login prompt. Disconnect clears the session before closing the transport.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction.Client;
using Melnevia.Chat.Abstraction.Client.UI;
using Melnevia.Chat.Abstraction.Models;
using Melnevia.Chat.Abstraction.Payloads;
using Melnevia.Chat.Client.Components.Apps.Session;
using Melnevia.Chat.Client.Controls;
using Melnevia.Chat.Client.Logic;
using Session = Melnevia.Chat.Client.Components.Apps.Session;

namespace Melnevia.Chat.Client.Components.GUI.Buttons;

/// <summary>
/// Shows a sign-in button titled with the connection state while not signed in.
/// Can optionally show a sign-out button while signed in.
/// </summary>
public partial class ConnectionButton : ComponentBase
{
    [Parameter] public bool VisiblieIfSignedIn { get; set; } = false;
    [Inject] IInstanceInfo InstanceInfo { get; set; } = null!;
    [Inject] ISessionService SessionService { get; set; } = null!;
    [Inject] IClient Client { get; set; } = null!;
    [Inject] IDialogService DialogService { get; set; } = null!;
    [Inject] IClientTransport Transport { get; set; } = null!;
    /// <summary>
    /// Starts true and is set false only after the first render has loaded the session (when
    /// needed) and read Client.IsSignedIn.
    /// </summary>
    private bool InProgress { get; set; } = true;
    private State State { get; set; }
    private bool SignedIn { get; set; } = false;
    private string DisplayName { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // Subscribe before copying Transport.Status, so a change that arrives afterwards is still
        // compared against State and applied.
        Transport.ConnectionStatusChange += TransportOnConnectionStatusChange;
        State = Transport.Status;
        Client.SignedInStatusChange += ClientOnSignedInStatusChange;
        // SignedIn is still false here unless the sign-in event has already fired, so DisplayName
        // is normally filled by a later status change.
        HandleStatues();
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            //if it is the web app ensure terminal has received its session
            if (InstanceInfo.IsWebServer && SessionService.State()?.MelneviaUserId == null)
            {
                // On the web server, a session without a user id means the terminal has not
                // received its session yet, so it is loaded before the sign-in state is read.
                await SessionService.LoadSession();
            }

            SignedIn = Client.IsSignedIn;
            InProgress = false;

            // InvokeAsync runs StateHasChanged on the renderer's dispatcher.
            await InvokeAsync(StateHasChanged);
        }
    }
    private void HandleStatues()
    {
        // DisplayName is only written while signed in, so after sign-out it keeps the last name.
        if (SignedIn)
        {
            var session = SessionService.State();
            if (session != null)
            {
                DisplayName = session.DisplayName;
            }
        }
    }
    private async Task ClientOnSignedInStatusChange(MelneviaConnectionStatus arg)
    {
        // A repeated event with an unchanged value does nothing, which avoids redundant renders.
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
        // The prompt opens unless the transport is in State.VERBINDET and the client is signed in.
        if (State != State.VERBINDET || !Client.IsSignedIn)
        {
            DialogService.RequestLoginPrompt();
        }
    }
    private async Task Disconnect()
    {
#pragma warning disable CS8625
        await SessionService.SetSession(null);
#pragma warning restore CS8625
        await Transport.Disconnect();
    }
}
