/*
 * Language picker that starts from the culture manager's current culture and reports each pick
 * through SelectedChanged. When RefreshOnClick is set, it also applies the culture and reloads the
 * page.
 */
using Melnevia.Chat.Abstraction;
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Client.Components;

public partial class Language
{
    [Inject] ITranslator<TransC> Tr { get; set; }
    [Inject] NavigationManager NavigationManager { get; set; }

    [Inject] ICultureManager T { get; set; }
        
    [Parameter] public string Selected { get; set; } = string.Empty;

    [Parameter] public bool RefreshOnClick { get; set; } = false;

    [Parameter] public EventCallback<string> SelectedChanged { get; set; }
        
    protected override Task OnInitializedAsync()
    {
        Selected = T.Current;

        return Task.CompletedTask;
    }

    async Task Callback(string c)
    {
        Selected = c;
        await SelectedChanged.InvokeAsync(c);
        await InvokeAsync(StateHasChanged);

        if (RefreshOnClick)
        {
            T.SetupCulture(c);
            // Passing true forces a full browser load, so the whole app restarts under the new
            // culture.
            NavigationManager.NavigateTo(NavigationManager.Uri, true);
        }
    }
}
