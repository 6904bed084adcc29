using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Abstraction.Base;

namespace Melnevia.Chat.Client.Controls.Dialogs;

/// <summary>
/// Displays a error message when the connection could not established, some application requested a connection (by Connection Parameter). Open signin form on click.
/// </summary>
public partial class ConnectionError
{
    [Inject] private ITranslator<ConnectionError> Translator { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// The return URL RequestLoginPrompt was given, when it was given one.
    /// </summary>
    [Parameter] public BasePayload<string>? Payload { get; set; }

    private void Callback()
    {
        NavigateToLogin(NavigationManager, Payload?.D);
    }

    /// <summary>
    /// Opens the sign-in page, which goes on to the return URL once signed in.
    /// </summary>
    public static void NavigateToLogin(NavigationManager navigationManager, string? returnUrl)
    {
        var url = string.IsNullOrWhiteSpace(returnUrl) ? "/signin" : "/signin?returnUrl=" + Uri.EscapeDataString(returnUrl);
        // Forcing a full page load rebuilds the app state on the sign-in page instead of only
        // changing the client route.
        navigationManager.NavigateTo(url, true);
    }
}
