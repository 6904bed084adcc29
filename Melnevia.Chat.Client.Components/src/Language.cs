/*
 * Renders one flag button per culture known to the culture manager, highlighting the one equal to
 * Selected. A click is reported through the two-way SelectedChanged callback. With RefreshOnClick
 * set, the click also makes that culture current and reloads the current URI with forceLoad.
 */
using Microsoft.AspNetCore.Components;
using Melnevia.Chat.Abstraction;
using Melnevia.Chat.Base.I18N;

namespace Melnevia.Chat.Client.Components;

public class Language : ComponentBase
{
    [Inject] ITranslator<TransC> Tr { get; set; } = null!;
    [Inject] NavigationManager NavigationManager { get; set; } = null!;
    [Inject] ICultureManager T { get; set; } = null!;

    [Parameter] public bool RefreshOnClick { get; set; } = false;
    [Parameter] public string Selected { get; set; } = string.Empty;
    [Parameter] public EventCallback<string> SelectedChanged { get; set; }

    protected override Task OnInitializedAsync()
    {
        // Replaces any Selected value passed by the parent with the manager's current culture code
        // when the component starts.
        Selected = T.Current;
        return Task.CompletedTask;
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "btn-group");
        foreach (var c in T.Cultures)
        {
            // Example: with Selected "pl", the culture whose Code is "pl" gets btn-primary and
            // every other culture gets btn-outline-primary.
            string active = c.Code == Selected ? "btn-primary" : "btn-outline-primary";
            string title = Tr[c.NameKey];
            __builder.OpenElement(2, "button");
            __builder.AddAttribute(3, "class", "btn " + active + " p-2");
            // c is a fresh foreach variable each pass, so each button passes its own culture code.
            __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Callback(c.Code)));
            __builder.OpenComponent<Components.FlagIcon>(5);
            __builder.AddComponentParameter(6, "Name", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(c.Flag));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        __builder.CloseElement();
    }

    async Task Callback(string c)
    {
        Selected = c;
        await SelectedChanged.InvokeAsync(c);
        // Re-renders after the parent has been notified, so the highlight moves to the clicked
        // flag.
        await InvokeAsync(() => StateHasChanged());
        if (RefreshOnClick)
        {
            T.SetupCulture(c);
            // forceLoad true makes a full page reload, which discards all component state.
            NavigationManager.NavigateTo(NavigationManager.Uri, true);
        }
    }
}
