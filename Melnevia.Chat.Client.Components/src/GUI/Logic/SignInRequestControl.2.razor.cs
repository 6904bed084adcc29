/*
 * Redirects to /signin about half a second after initialization, through a continuation that is
 * not awaited.
 */
using Microsoft.AspNetCore.Components;

namespace Melnevia.Chat.Client.Components.GUI.Logic;
public partial class SignInRequestControl : ComponentBase
{
    [Inject] NavigationManager NavigationManager { get; set; } = null!;

    protected override void OnInitialized()
    {
        Task.Delay(500).ContinueWith(t =>
        {
            NavigationManager.NavigateTo("/signin");
        });
    }
}
