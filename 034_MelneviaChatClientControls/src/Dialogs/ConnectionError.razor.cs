using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;

namespace Melnevia.Chat.Client.Controls.Dialogs;

/// <summary>
/// Displays a error message when the connection could not established, some application requested a connection (by Connection Parameter). Open signin form on click.
/// </summary>
public partial class ConnectionError
{
    [Inject] private ITranslator<ConnectionError> Translator { get; set; } = null!;
    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    private void Callback()
    {
        // Forcing a full page load rebuilds the app state on the sign-in page instead of only
        // changing the client route.
        NavigationManager.NavigateTo("/signin",true);
    }
}
